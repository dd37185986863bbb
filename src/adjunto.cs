/// <summary>
/// Attachment of a point of interest: a gallery image or a web link.
/// </summary>
public class adjunto {
	public string id;
	public string title;
	public string file;
	public string file_path;
	public string mime_type;
}
