using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Shows one section at a time (7 is the place card), the message dialog, leaflets and the place
/// card.
/// </summary>
public class gestionMenu : MonoBehaviour {

	public static gestionMenu instance;
	public Text tituloSeccion;
	public GameObject botonLupa;
	public GameObject[] secciones;
	public GameObject dialogo;
	public Text tituloDialogo;
	public Text textoDialogo;
	public gestionCatalogoPdf catalogoPdf;
	private Action accionDialogo;

	void Awake()
	{
		instance = this;
	}

	public void mostrarSeccion(int n)
	{
		for (int i = 0; i < secciones.Length; i++)
		{
			if (secciones[i] != null)
				secciones[i].SetActive(i == n);
		}
	}

	public void mostarMensaje(string titulo, string texto, Action accion)
	{
		tituloDialogo.text = titulo;
		textoDialogo.text = texto;
		accionDialogo = accion;
		dialogo.SetActive(true);
	}

	/// <summary>
	/// The dialog's button: runs the action the message was shown with.
	/// </summary>
	public void onAceptarMensaje()
	{
		if (accionDialogo != null)
			accionDialogo();
	}

	public void CloseErrorDialog()
	{
		dialogo.SetActive(false);
	}

	public void mostrarPdf(string url)
	{
		catalogoPdf.onShowCatalogo(url);
	}

	/// <summary>
	/// Opens the place card with the product and records the visit for retargeting under the
	/// logged-in user.
	/// </summary>
	public void mostarFichaProducto(cProducto producto, ORIGIN_RETARGETING origen, Action onVolver)
	{
		mostrarSeccion(7);
		gestionFichaProducto.instance.cargarDatosProducto(producto);
		consultasMagento.instance.StartCoroutine(consultasMagento.instance.rutinaMandarRetargeting(consultasMagento.usuarioId, producto.product_id, origen.ToString()));
	}
}
