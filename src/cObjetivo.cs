/*
 * Plain data record describing an item with text fields, image addresses, a category, attachments,
 * coordinates and a product URL, all filled by one constructor.
 */
using UnityEngine;

public class cObjetivo {
	
	public string id;
	public string type;
	public string title;
	public string content;
	public string thumbnail;
	public string image;
	public string category;
	public string category_desc;
	public adjunto[] adjuntos;
	public float latitud;
	public float longitud;

	//scrap data
	public string urlProducto;

	/// <summary>
	/// latitud and longitud default to 0, so callers that omit coordinates get the point (0,0). The
	/// adjuntos array is stored by reference, not copied.
	/// </summary>
	public cObjetivo(string id, string type, string title, 
			  string content, string thumbnail, string image, 
			  string category, string category_desc, adjunto[] adjuntos,
			  string urlProducto,
			  float latitud = 0, float longitud = 0) {
		this.id = id;
		this.type = type;
		this.title = title;
		this.content = content;
		this.thumbnail = thumbnail;
		this.image = image;
		this.category = category;
		this.category_desc = category_desc;
		this.adjuntos = adjuntos;
		this.latitud = latitud;
		this.longitud = longitud;
		this.urlProducto = urlProducto;
	}
}
