/*
 * Plain data record holding a name, address, coordinates, integer distance, image URL, phone and a
 * scene GameObject.
 */
using UnityEngine;

public class cTienda {
	public string nombre;
	public string direccion;
	public float latitud;
	public float longitud;
	public int distancia;
	public string imagen_url;
	public string telefono;
	public GameObject item;
}
