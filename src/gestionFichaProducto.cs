using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The place card: name, description and category text over a background image.
/// </summary>
public class gestionFichaProducto : MonoBehaviour {

	public static gestionFichaProducto instance;
	public Text nombre;
	public Text descripcion;
	public Text categoria;
	public Image fondo;
	public cProducto producto;

	void Awake()
	{
		instance = this;
	}

	public void cargarDatosProducto(cProducto producto)
	{
		this.producto = producto;
		nombre.text = producto.name;
		descripcion.text = producto.short_description;
		categoria.text = producto.category;
	}

	/// <summary>
	/// Brings the gallery images into the cache without showing them.
	/// </summary>
	public void soloDownloadImages(string[] urls)
	{
		cacheData.instance.descargarListaFicheros(urls);
	}

	public void cambiarBackgroudFicha(Texture2D textura)
	{
		fondo.sprite = Sprite.Create(textura, new Rect(0, 0, textura.width, textura.height), Vector2.zero);
	}
}
