/*
 * Plain data record pairing a title, description, image URL and link with a scene GameObject.
 */
using UnityEngine;

public class cFeed {
	public string titulo;
	public string descripcion;
	public string imagen_url;
	public string link;
	public GameObject item;
}
