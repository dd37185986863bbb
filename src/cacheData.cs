/*
 * Keeps a folder of downloaded files under the app's persistent data path and fetches images and
 * other files from URLs into it. Coroutines do the network work and report back through callbacks
 * or flags. Image downloads queue behind the shared descargando flag and may first ask the server
 * for a resized copy. descargarFicheros chains file downloads one after another through
 * continuarFile. Awake publishes the instance, and Start must run before the cache path is used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;


public class cacheData : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, which runs before any Start in the scene, so other scripts can reach it from
	/// their own Start.
	/// </summary>
	public static cacheData instance;
	public string completeCacheDir;
	/// <summary>
	/// Holds the most recent texture from loadPNG or an image download, and becomes null after a
	/// failed download.
	/// </summary>
	public Texture2D lastScaledTexture;
	public bool descargando;
	private bool continuarFile;
	private bool descargandoFile;
	/// <summary>
	/// Callback for the file download in progress; it is cleared after it runs.
	/// </summary>
	private Action onFinalizarFile;
	public string cacheDir = "cache";
	/// <summary>
	/// Age limit in days for clearCache, measured from each file's last access time.
	/// </summary>
	public int cacheByDays = 3;
	private string usuario = "<usuario>";
	private string contrasenya = "<contrasenya>";
	public string urlBase = "http://203.0.113.10:8080/catalogo/";

	/// <summary>
	/// Builds the cache path, creates the folder if it is missing and prunes stale files; every
	/// method that touches the cache relies on this having run.
	/// </summary>
	void Start ()
	{
		completeCacheDir = Application.persistentDataPath + "/" + cacheDir;
		if (!Directory.Exists (completeCacheDir)) {
			Directory.CreateDirectory (completeCacheDir);
		}
		clearCache ();
	}

	void Awake ()
	{
		instance = this;
	}

	private void clearCache ()
	{
		DirectoryInfo dir = new DirectoryInfo (completeCacheDir);
		foreach (FileInfo fichero in dir.GetFiles ()) {
			DateTime ultimoAcceso = fichero.LastAccessTime;
			// With cacheByDays 3, a file last accessed four days ago is deleted and one accessed
			// yesterday stays.
			if (ultimoAcceso < DateTime.Now - new TimeSpan (cacheByDays, 0, 0, 0)) {
				fichero.Delete ();
			}
		}
	}

	public void clearAllCache ()
	{
		DirectoryInfo dir = new DirectoryInfo (completeCacheDir);
		foreach (FileInfo fichero in dir.GetFiles ()) {
			Debug.Log ("Deleted " + fichero.FullName);
			fichero.Delete ();
		}
	}

	public string getCompleteCacheDir ()
	{
		return completeCacheDir;
	}

	public string getImageNameByUrl (string url, int width = 0, int height = 0)
	{
		string[] partes = url.Split ('?');
		url = partes [0];
		if (width == 0 && height == 0) {
			return Path.GetFileName (url);
		}
		return width.ToString () + "_" + height.ToString () + "_" + Path.GetFileName (url);
	}

	public bool isFileInLocal (string file)
	{
		if (File.Exists (completeCacheDir + "/" + file)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the full path only when the derived name exists in the cache, otherwise an empty
	/// string.
	/// </summary>
	public string getLocalPath (string url, int width = 0, int height = 0)
	{
		string nombre = getImageNameByUrl (url, width, height);
		if (isFileInLocal (nombre)) {
			return completeCacheDir + "/" + nombre;
		}
		return string.Empty;
	}

	/// <summary>
	/// When the file is absent, no new texture is made and the field's current value is returned,
	/// which may be an earlier texture or null.
	/// </summary>
	public Texture2D loadPNG (string file)
	{
		if (File.Exists (completeCacheDir + "/" + file)) {
			byte[] fileData = File.ReadAllBytes (completeCacheDir + "/" + file);
			lastScaledTexture = new Texture2D (2, 2, TextureFormat.DXT5, false);
			lastScaledTexture.LoadImage (fileData);
		}
		return lastScaledTexture;
	}

	public void savePng (Texture2D tex, string file)
	{
		byte[] bytes = tex.EncodeToPNG ();
		File.WriteAllBytes (completeCacheDir + "/" + file, bytes);
	}

	public void saveFile (byte[] bytes, string file)
	{
		File.WriteAllBytes (completeCacheDir + "/" + file, bytes);
	}

	/// <summary>
	/// Always returns false. Completion is signalled only through onFinalizar, which runs whether
	/// or not the download succeeded.
	/// </summary>
	public bool downloadImage (string url, Action onFinalizar = null, int preferredWidth = 0, bool guardar = true)
	{
		StartCoroutine (rutina_download_image (url, guardar, preferredWidth, onFinalizar));
		return false;
	}

	private IEnumerator rutina_download_image (string url, bool guardar, int preferredWidth, Action onFinalizar)
	{
		// One download at a time: a request made while another runs waits for it to end.
		while (descargando) {
			yield return new WaitForEndOfFrame ();
		}
		descargando = true;
		bool continuar = false;
		string url_resized = url;
		// A positive preferredWidth first asks the server for a resized copy and waits until its
		// callback supplies the URL to fetch.
		if (preferredWidth > 0) {
			getUrlImageSize (url, preferredWidth, 0, (string _url_resized) => {
				continuar = true;
				url_resized = _url_resized;
				Debug.Log ("Remote resized " + url_resized);
			});
			while (!continuar) {
				yield return new WaitForEndOfFrame ();
			}
		}

		WWW imageURLWWW = new WWW (url_resized);

		yield return imageURLWWW;

		lastScaledTexture = imageURLWWW.error == null ? imageURLWWW.texture : null;
		if (lastScaledTexture != null) {
			if (guardar) {
				// Saved under the name derived from the URL actually fetched, with no size prefix.
				saveFile (imageURLWWW.bytes, getImageNameByUrl (url_resized));
			}
		}
		imageURLWWW.Dispose ();
		// The flag is cleared before the callback, so a callback that starts another image
		// download does not wait on this one.
		descargando = false;
		if (onFinalizar != null) {
			onFinalizar ();
		}
	}

	/// <summary>
	/// Ignored while another file download is running; like downloadImage it always returns false.
	/// </summary>
	public bool downloadFile (string url, Action onFinalizarFile = null, bool guardar = true)
	{
		if (!descargandoFile) {
			this.onFinalizarFile = onFinalizarFile;
			Debug.Log ("downloadFICHERO --> url: " + url);
			StartCoroutine (rutina_download_file (url, guardar));
		}
		return false;
	}

	private IEnumerator rutina_download_file (string url, bool guardar)
	{
		WWW fileURLWWW = new WWW (url);

		descargandoFile = true;
		yield return fileURLWWW;

		// A failed request saves nothing but still runs the callback.
		if (fileURLWWW.error == null && guardar) {
			saveFile (fileURLWWW.bytes, getImageNameByUrl (url));
		}
		fileURLWWW.Dispose ();
		descargandoFile = false;
		if (onFinalizarFile != null) {
			onFinalizarFile ();
			onFinalizarFile = null;
		}
	}

	public void getUrlImageSize (string url, int width, int height, Action<string> onGetUrlImageSize)
	{
		StartCoroutine (rutinaGetUrlImageSize (url, width, height, onGetUrlImageSize));
	}

	/// <summary>
	/// Posts the source URL and target size to resize_img.php with HTTP Basic authentication built
	/// from usuario and contrasenya. A successful reply is read as a path relative to urlBase.
	/// </summary>
	private IEnumerator rutinaGetUrlImageSize (string url, int width, int height, Action<string> onGetUrlImageSize)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("source_img", url);
		form.AddField ("width", width);
		form.AddField ("height", height);
		Dictionary<string, string> headers = form.headers;
		byte[] data = form.data;
		string secretKey = usuario + ":" + contrasenya;
		headers ["Authorization"] = "Basic " + Convert.ToBase64String (Encoding.ASCII.GetBytes (secretKey));
		WWW www = new WWW (urlBase + "resize_img.php", data, headers);
		yield return www;
		if (www.error != null) {
			Debug.Log (www.error);
			// Without the resized copy the original image is downloaded.
			if (onGetUrlImageSize != null) {
				onGetUrlImageSize (url);
			}
		} else {
			string respuesta = www.text;
			if (onGetUrlImageSize != null) {
				onGetUrlImageSize (urlBase + respuesta);
			}
		}
	}

	public void descargarListaFicheros (string[] ficheros)
	{
		StartCoroutine (descargarFicheros (ficheros));
	}

	public void continuarOKF ()
	{
		continuarFile = true;
	}

	/// <summary>
	/// Downloads each URL in order and skips those whose derived name is already cached. It waits
	/// for each download's callback, through continuarOKF, before starting the next. Resetting
	/// descargandoFile lets downloadFile start even if the flag was left set.
	/// </summary>
	public IEnumerator descargarFicheros (string[] pathFicheros)
	{
		for (int i = 0; i < pathFicheros.Length; i++) {
			string pathFile = pathFicheros [i];
			string fileName = getImageNameByUrl (pathFile);
			Debug.Log ("descargarFicheros fileName: " + fileName);
			if (isFileInLocal (fileName)) {
				continue;
			}
			descargandoFile = false;
			continuarFile = false;
			downloadFile (pathFile, () => {
				continuarOKF ();
				Debug.Log (pathFile + "   Descargadoooo!");
			}, true);
			while (!continuarFile) {
				yield return new WaitForEndOfFrame ();
			}
		}
		yield return null;
	}
}
