/*
 * Plain data record pairing a title, image URL and link with a scene GameObject.
 */
using UnityEngine;

public class cCatalogo {

	public string titulo;
	public string imagen_url;
	public string link;
	public GameObject item;
}
