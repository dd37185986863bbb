/*
 * Builds a scrolling list of nearby places from a JSON query response, and opens a detail view for
 * a single place. actualizarListaCatalogo sends the list query, and onRecibirListaCatalogo parses
 * each place. It skips ids already listed, applies the category filter, then clones and fills the
 * row prefab; delayScrollRectUpdate later loads the images and hides the loading indicator.
 * productos is the shared state: it owns the row objects and keeps them across responses until
 * limpiarListaCatalogo clears it. onScrollRectUpdate loads images for visible rows and unloads the
 * rest, and a stop in vertical scrolling then triggers Resources.UnloadUnusedAssets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System;

public class gestionCatalogo : MonoBehaviour
{

	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one reached statically;
	/// filtrarResultados also goes through it.
	/// </summary>
	public static gestionCatalogo instance = null;


	public Image Imagen;
	public GameObject prefabItemCatalogo;
    /// <summary>
    /// Screen rect of the viewport, captured once in Start and used by every visibility test in
    /// onScrollRectUpdate.
    /// </summary>
    private Rect containerRect;
    public ScrollRect containerScrollRect;
	/// <summary>
	/// Each entry owns the row GameObject in its item field. Entries persist across responses and
	/// are unique by product_id, because onRecibirListaCatalogo skips ids already present.
	/// </summary>
	public List<cProducto> productos = new List<cProducto>();
	private float currentTime = 0.0f;
	private bool continuar = false;
	public Sprite spriteNoDisponible;
	float umbralTimeReloadImages = 1.15f;
	/// <summary>
	/// onRecibirListaCatalogo sets this to false at the end of every response, on both the error
	/// and success branches.
	/// </summary>
	public bool actualizandoDatos = false;
	/// <summary>
	/// Holds different counts depending on the writer: the number of POIs in the last response
	/// (including duplicates and filtered-out ones), 0 on an error text, or productos.Count after
	/// onScrollRectUpdate.
	/// </summary>
	public int countProductos = 0;
	public GameObject filtros;
	public Text distanceFiltro;
	public GameObject toogleFiltro;
	/// <summary>
	/// An empty list means every place is shown; filtrarResultados refills it from the toggles that
	/// are switched on.
	/// </summary>
	public List<string> filtroCategorias;
	public RectTransform Contenedor;
	
	void Awake()
	{
		instance = this;
	}
	// Use this for initialization
	void Start () 
	{
		currentTime = 0.0f;
		// The inspector value of containerScrollRect is replaced here by the ScrollRect on this
		// object. Start runs before the first LateUpdate, which reads it.
		containerRect = RectUtil.GetScreenRect(GetComponent<ScrollRect>().viewport);
		containerScrollRect = GetComponent<ScrollRect>();
	}

	private void OnEnable()
	{
		// The query is sent only while the list is empty, so re-enabling the panel keeps the rows
		// it already has.
		if(gameObject.activeInHierarchy)
		if(this.productos.Count==0)
		{
            actualizarListaCatalogo();
		}
	}

	private void OnDisable()
	{	
	}
	
	// Update is called once per frame
	void LateUpdate()
    {
		// Unloading waits until vertical velocity is exactly zero and onScrollRectUpdate has
		// flagged a change.
		if(containerScrollRect.velocity.y == 0 && tengoQueVaciarmemoria)
        {

           StartCoroutine(rutinaVaciarMemoria());
			
        }
	}

    bool tengoQueVaciarmemoria = false;

    /// <summary>
    /// The flag is cleared before the wait, so LateUpdate starts one coroutine per flagged update
    /// rather than one per frame. After 2 seconds, UnloadUnusedAssets can free textures released by
    /// unloadImage.
    /// </summary>
    private IEnumerator rutinaVaciarMemoria()
    {
		//mientras me siga moviendo descargar memoria no porque la memoria se reoordena
        tengoQueVaciarmemoria = false;
		// espero 2 segundos antes de vaciar la memoria
        yield return new WaitForSeconds(2.0f);
       
        Resources.UnloadUnusedAssets();
        StopCoroutine(rutinaVaciarMemoria());
    }


    /// <summary>
    /// Runs unthrottled: every call walks all rows, loads each visible image that is not yet
    /// loaded, unloads each row outside containerRect, and flags memory for release.
    /// </summary>
    public void onScrollRectUpdate()
    {
        {
            foreach (cProducto item in productos)
            {
                if (item.item.GetComponent<catalogoItem>().isImageInContainer(containerRect) )
                {

                    if(!item.item.GetComponent<catalogoItem>().imagenCargada)
                        item.item.GetComponent<catalogoItem>().loadImage();
                }
                else
                {
                        item.item.GetComponent<catalogoItem>().unloadImage();
                }
            }
            currentTime = Time.time;
            this.countProductos = productos.Count;

            tengoQueVaciarmemoria = true;
        }
    }



	/// <summary>
	/// Rows are destroyed before the list is cleared, because productos holds the only references
	/// to them here. Clearing also lets ids returned again by the next query pass the duplicate
	/// check.
	/// </summary>
	private void limpiarListaCatalogo()
	{
		foreach (cProducto itemProducto in productos)
		{
			if (itemProducto.item!=null)
				Destroy(itemProducto.item);
		}
		productos.Clear();
	}

    /// <summary>
    /// The query runs only when id_categoria_Ofertas2c is non-empty, although the value sent is
    /// categoria_Ofertas2c. The loading indicator shown here is hidden in onRecibirListaCatalogo or
    /// in delayScrollRectUpdate.
    /// </summary>
    public void actualizarListaCatalogo()
    {
        if (consultasMagento.id_categoria_Ofertas2c.Length > 0)
        {
            gestionLoading.instance.show();
            cWebWiew.instance.webViewObject.Toast(languages.getTextByID("searchingNearPlaces"));
            consultasMagento.instance.consultaProductos(consultasMagento.categoria_Ofertas2c, onRecibirListaCatalogo);
        }
        else Debug.Log(ERROR_CATALOGO.ERROR_INICIO_SESION_APP.ToString());
    }


	/// <summary>
	/// The response is handled by onRecibirDatosDelObjetivo.
	/// </summary>
	public void cargarObjetivo(string idObj)
	{
		consultasMagento.instance.consultaObjetivo(idObj, onRecibirDatosDelObjetivo);
	}
	
	public void onRecibirListaCatalogo(string respuesta)
	{
        // Responses shorter than 5 characters are treated as error codes. A number maps to
        // ERROR_CATALOGO and is shown as an error, and anything else is shown as "no results".
        if (respuesta.Length < 5)
        {
            gestionLoading.instance.hide();
            int errorID = 0;
            // A numeric code is only logged by name; the dialog always shows the generic
            // unknown-error text, whatever the code.
            if (int.TryParse(respuesta, out errorID))
            {
                Debug.Log(((ERROR_CATALOGO)errorID).ToString());
                gestionMenu.instance.mostarMensaje(languages.getTextByID("noResults"),
                    languages.getTextByID(ERROR_CATALOGO.ERROR_DESCONOCIDOS_OBTENIENDO_PRODUCTOS.ToString()), gestionMenu.instance.CloseErrorDialog);
            }
            else
            {
				gestionMenu.instance.mostarMensaje(languages.getTextByID("noResults"), 
					languages.getTextByID("noResultsInfo"), gestionMenu.instance.CloseErrorDialog);

				Debug.Log(ERROR_CATALOGO.ERROR_DESCONOCIDOS_OBTENIENDO_PRODUCTOS.ToString());
				Debug.Log("respuesta: "+respuesta);
				countProductos = 0;
				gestionMenu.instance.tituloSeccion.text = languages.getTextByID("nearPlaces") +" (" + countProductos + ")";
            }
        }
        else
        {
			// The response is a JSON array, and each element is read as a dictionary keyed by
			// field name.
			List<object> listaPOIs = MiniJSON.Json.Deserialize(respuesta) as List<object>;

			foreach (object elementoPOI in listaPOIs)
			{
			    IDictionary POI = elementoPOI as IDictionary;

				string product_id = POI["_id"].ToString();

				// A place already in productos, from this or an earlier response, is skipped
				// entirely.
				if (productos.Find(delegate(cProducto existente)
               				 { return existente.product_id == product_id; }) != null)
				{
					continue;
				}

				// url_image_741x354, lista_thumbnails and adjuntos stay null for list rows and are
				// passed to cProducto as null.
				string url_image = null;
                    string url_image_741x354 = null;
                    string[] lista_thumbnails = null;
                    string source_url = null;
                    string dataText = null;
                    adjunto[] adjuntos = null;

				// Fuentes
				IDictionary fuente = POI["sources"] as IDictionary;
				// Key and Value are read by reflection, so this works whether the enumerator
				// yields DictionaryEntry or KeyValuePair. When there are several sources, the logo
				// of the last one wins.
				foreach (object item in fuente)
				{
					Type itemType = item.GetType();
					PropertyInfo piKey = itemType.GetProperty("Key");
					PropertyInfo piValue = itemType.GetProperty("Value");

					object itemKey = piKey.GetValue(item, null);
					object itemValue = piValue.GetValue(item, null);

					Dictionary<string, object> datosFuente = itemValue as Dictionary<string, object>;
					object oLogo = datosFuente["source_logo"];
					url_image = oLogo.ToString();
				}

				//Description
				string short_description = string.Empty;
				if (POI.Contains("description"))
					short_description = POI["description"].ToString();

				// The first entry of images replaces the source logo; an empty images list keeps
				// the logo.
				List<object> imagenes = (List<object>)POI["images"];
				if (imagenes!=null)
				{
					foreach (var img in imagenes)
					{
						url_image = img.ToString();
						break;
					}
				}

				float lat = 0.0f;
				float lon = 0.0f;

				// A value that fails to parse leaves 0.
				float.TryParse(POI["lat"].ToString(), out lat);
				float.TryParse(POI["long"].ToString(), out lon);

				source_url = POI["source_url"] as String;


				// Categorias
				string categorias = string.Empty;

				// The four tags are joined with no separator, and each known word is then replaced
				// by a single character. For example, tourism "hotel" plus amenity "restaurant"
				// gives "hotelrestaurant", which becomes two characters.
				if (POI.Contains("tourism"))
					categorias += POI["tourism"];

				if (POI.Contains("amenity"))
					categorias += POI["amenity"];
				
				if (POI.Contains("leisure"))
					categorias += POI["leisure"];
				
				if (POI.Contains("historic"))
					categorias += POI["historic"];

				categorias = categorias.Replace("hostel", '\uf236'.ToString());
				categorias = categorias.Replace("hotel", '\uf0fd'.ToString());
				categorias = categorias.Replace("restaurant", '\uf0f5'.ToString());
				categorias = categorias.Replace("place_of_worship", '\uf0c0'.ToString());
				categorias = categorias.Replace("bicycle_parking", '\uf206'.ToString());
				categorias = categorias.Replace("bank", '\uf155'.ToString()); //cajero
				categorias = categorias.Replace("monument", '\uf19c'.ToString());
				categorias = categorias.Replace("museum", '\uf19c'.ToString());
				categorias = categorias.Replace("attraction", '\uf19c'.ToString());
				categorias = categorias.Replace("attraction", '\uf03e'.ToString());
				categorias = categorias.Replace("archaeological_site", '\uf091'.ToString()); //trofeo
				categorias = categorias.Replace("bar", '\uf000'.ToString());
				categorias = categorias.Replace("pharmacy", '\uf0f1'.ToString());
				categorias = categorias.Replace("waste_basket", '\uf014'.ToString());

				// Every category whose value is "1" adds its key and a space;
				// {"food":"1","shop":"0"} gives "food ". dataText starts null, and concatenation
				// treats null as empty.
				IDictionary cat = POI["categories"] as IDictionary;
				foreach (object itemKvp in cat)
				{
					Type itemType = itemKvp.GetType();
					PropertyInfo piKey = itemType.GetProperty("Key");
					PropertyInfo piValue = itemType.GetProperty("Value");

					object itemKey = piKey.GetValue(itemKvp, null);
					object itemValue = piValue.GetValue(itemKvp, null);

					if (itemValue.ToString().Equals("1") )
					{
                            dataText = dataText + itemKey.ToString() + " ";
					}

				}

				// With no filter, every place is shown. With a filter, a place is shown when any
				// filter id occurs as a substring of dataText, so a place with no flagged category
				// is hidden.
				bool bMostrar = false;

				if (filtroCategorias.Count==0)
				{
					bMostrar = true;
				}
                else if(!string.IsNullOrEmpty(dataText))
				{
					foreach (string f in filtroCategorias)
					{
						if (dataText.Contains(f))
							bMostrar = true;
					}
				}

				if (bMostrar)
				{

					// The category string is passed both as the page argument and as the
					// categories argument.
					cProducto producto = new cProducto(
						product_id,
						POI["source_id"] as String,		// sku
						POI["name"] as String,	// nombre
						short_description,
						POI["description"] as String,	//descripcion
						categorias,		// url page	-> category
						categorias, 	//categorias
						url_image,	// url_thumbnail
						url_image_741x354,	// url_image
						lista_thumbnails,	// url_list_thumbnail
						source_url,	// url_full
						dataText,
						adjuntos,	// adjuntos
						lat,
						lon);

					// The clone goes under the template's own parent. Scale is reset because
					// SetParent keeps world scale by default, and the clone is activated
					// explicitly.
					producto.item = Instantiate(prefabItemCatalogo);
					producto.item.transform.SetParent(prefabItemCatalogo.transform.parent);
					producto.item.transform.localScale = Vector3.one;
					producto.item.SetActive(true);

					producto.item.GetComponent<catalogoItem>().Titulo.text = producto.name;
					producto.item.GetComponent<catalogoItem>().Descripcion.text = producto.short_description;
					
					// Longitude is passed before latitude, both for the place and for the device.
					double d = gestionGoogleMap.instance.CalcDistance(lon, lat, gps.instance.getCurrentLon(), gps.instance.getCurrentLat());
					string unidad = "Km";

					// The distance is formatted from the digits of its string form, and the
					// decimal part is cut off, not rounded. For example, 3.47 gives "3,4 Km".
					// Under 1 it is shown in whole metres: 0.25 gives "250 m". This relies on '.'
					// being the decimal separator.
					string[] distanceTokens = d.ToString().Split('.');
					string parteEntera = distanceTokens[0];

					string parteDecimal = string.Empty;
					if(distanceTokens.Length>1)
						parteDecimal = "," + distanceTokens[1].Substring(0, 1);

					string textoDistancia = parteEntera + parteDecimal + " " + unidad;
					if (parteEntera.Equals("0"))
					{
						unidad = "m";
						textoDistancia = ((int)(d * 1000)) + " " + unidad;
					}

					producto.item.GetComponent<catalogoItem>().Precio.text = textoDistancia;
					producto.item.GetComponent<catalogoItem>().iconoCat.SetText(producto.category);
					producto.item.GetComponent<catalogoItem>().producto = producto;

					// Only the cache file name is stored here; images are loaded later by
					// delayScrollRectUpdate or onScrollRectUpdate.
					if (producto.url_thumbnail != null)
					{
						// get image filename
						string fileName = cacheData.instance.getImageNameByUrl(producto.url_thumbnail);
						producto.item.GetComponent<catalogoItem>().imageFilename = fileName;
					}

					productos.Add(producto);
				}
			}

			// The count includes rows kept from earlier responses, so the no-results dialog
			// appears only when nothing at all is listed.
			if (productos.Count==0)
			{
				gestionMenu.instance.mostarMensaje(languages.getTextByID("noResults"), 
					languages.getTextByID("noResultsInfo"), gestionMenu.instance.CloseErrorDialog);
			}
			else
			{
				gestionMenu.instance.tituloSeccion.text = languages.getTextByID("nearPlaces") +" (" + productos.Count + ")";
			}

			countProductos = listaPOIs.Count;


			// The loading indicator stays up until this coroutine ends.
			StartCoroutine(delayScrollRectUpdate());
        }
		actualizandoDatos = false;
	}

	/// <summary>
	/// After 1.2 seconds, the container is stretched along the top edge five times, with
	/// offsetMax.y going from 0 to 4, 5 ms apart. Then every row's image is loaded, whether visible
	/// or not.
	/// </summary>
	private IEnumerator delayScrollRectUpdate()
	{
		yield return new WaitForSeconds(1.2f);

		for (int i = 0; i < 5; i++)
		{
			Vector2 anchorTop = new Vector2(0f, 1f);
			Contenedor.anchorMax = Vector2.one;
			Contenedor.anchorMin = anchorTop;
			Contenedor.offsetMax = new Vector2(0f, i);
			Contenedor.offsetMin = Vector2.zero;
			yield return new WaitForSeconds(0.005f);
		}


		foreach (cProducto item in productos)
		{
			if (!item.item.GetComponent<catalogoItem>().imagenCargada)
				item.item.GetComponent<catalogoItem>().loadImage();
		}
		gestionLoading.instance.hide();

	}


	public void onRecibirDatosDelObjetivo(string respuesta)
	{
		cObjetivo objetivoEncontrado = null;
		Debug.Log("onRecibirDatosDelObjetivo(POI)...");
		// A short response is only logged here: the loading indicator and the section are left as
		// they are.
		if (respuesta.Length<5)
		{	
			int errorID = 0;
			if (Int32.TryParse(respuesta, out errorID) )
			{
				Debug.Log(((ERROR_CATALOGO)errorID).ToString());
			}
			else
			{
				Debug.Log(ERROR_CATALOGO.ERROR_DESCONOCIDOS_OBTENIENDO_PRODUCTOS.ToString());
			}



		}
		else 
		{
            // A single JSON object, unlike the array of the list response.
            IDictionary POI = MiniJSON.Json.Deserialize(respuesta) as IDictionary;

            string product_id = POI["_id"].ToString();
            string POI_type = POI["type"] as String;
            string title = POI["name"] as String;
            string content = string.Empty;
            if (POI.Contains("description"))
                content = POI["description"].ToString();


            string thumbnail = POI["thumbnail"] as String;
            string image = POI["image"] as String;
            string category = POI["cat"] as String;
            string urlObjetivo = POI["url"] as String;
			string source_url = POI["source_url"] as String;

			List<object> types = (List<object>)POI["types"];		

			string categorias = string.Empty;

			if (POI.Contains("tourism"))
				categorias += POI["tourism"];

			if (POI.Contains("amenity"))
				categorias += POI["amenity"];

			if(POI.Contains("leisure"))
				categorias += POI["leisure"];

			if (POI.Contains("historic"))
				categorias += POI["historic"];

			categorias = categorias.Replace("hostel", '\uf236'.ToString());
			categorias = categorias.Replace("hotel", '\uf0fd'.ToString());
			categorias = categorias.Replace("restaurant", '\uf0f5'.ToString());
			categorias = categorias.Replace("place_of_worship", '\uf0c0'.ToString());
			categorias = categorias.Replace("bicycle_parking", '\uf206'.ToString());
			categorias = categorias.Replace("bank", '\uf155'.ToString()); //cajero
			categorias = categorias.Replace("monument", '\uf19c'.ToString());
			categorias = categorias.Replace("museum", '\uf19c'.ToString());
			categorias = categorias.Replace("attraction", '\uf19c'.ToString());
			categorias = categorias.Replace("attraction", '\uf03e'.ToString());
			categorias = categorias.Replace("archaeological_site", '\uf091'.ToString()); //trofeo
			categorias = categorias.Replace("bar", '\uf000'.ToString());
			categorias = categorias.Replace("pharmacy", '\uf0f1'.ToString());
			categorias = categorias.Replace("waste_basket", '\uf014'.ToString());
				
                // Here categories is a list, and only its first dictionary is read. Each key with
                // value "1" is appended in upper case with a newline, so cat "X" with {"food":"1"}
                // gives "XFOOD\n".
                List<object> listaCategorias = (List<object>)POI["categories"];
                IDictionary categors = listaCategorias[0] as IDictionary;

                foreach (object itemKvp in categors)
                {
                    Type itemType = itemKvp.GetType();
                    PropertyInfo piKey = itemType.GetProperty("Key");
                    PropertyInfo piValue = itemType.GetProperty("Value");

                    object itemKey = piKey.GetValue(itemKvp, null);
                    object itemValue = piValue.GetValue(itemKvp, null);

                    if (itemValue.ToString().Equals("1"))
                    {
                            category = category + itemKey.ToString().ToUpper() + "\n";
                    }

            }


            // A non-empty list adds "  \n", and each entry adds another "  \n" before it while
            // category is non-empty. So "FOOD\n" with ["Mo 9-5"] becomes "FOOD\n  \n  \nMo 9-5".
            // An exception in this block leaves category with whatever was appended before it.
            if (POI.Contains("openinghours"))
				{
					try
					{

						List<object> openinghours = (List<object>)POI["openinghours"];

						if (openinghours.Count>0)
							category += "  \n";

					foreach ( var horario in openinghours)
					{
                        if (!string.IsNullOrEmpty(category))
                            category += "  \n";


                        category += horario.ToString();
					}


					}
					catch
					{
					}
				}

            float latitud = 0.0f;
            float longitud = 0.0f;

            float.TryParse(POI["lat"].ToString(), out latitud);
            float.TryParse(POI["long"].ToString(), out longitud);

			List<adjunto> arrayadjuntos = new List<adjunto>();

			List<object> imagenes = (List<object>)POI["images"];
			int cont = 0;	
			// The first image is skipped, and the rest become attachments with ids counting from
			// 1: three images give ids "1" and "2", with cont ending at 3.
			foreach ( var img in imagenes)
			{
				if (cont>0)
				{
					adjunto adj = new adjunto();
					adj.id = cont.ToString();
					adj.title = string.Empty;
					adj.file = "file_"+cont.ToString();
					adj.file_path = img.ToString();
					adj.mime_type = "image/jpeg";
					arrayadjuntos.Add(adj);
				}

				cont++;
			}

			// Link attachments continue the same numbering with an empty mime_type. With three
			// images and both URLs, the ids are 1, 2, 3 and 4.
			if(!string.IsNullOrEmpty(urlObjetivo))
			{
				adjunto adj = new adjunto();
				adj.id = cont.ToString();
				adj.title = languages.getTextByID("webSite") + " " + title;
				adj.file = "file_"+cont.ToString();
				adj.file_path = urlObjetivo;
				adj.mime_type = string.Empty;
				arrayadjuntos.Add(adj);
				cont++;
			}

			if(!string.IsNullOrEmpty(source_url))
			{
				adjunto adj = new adjunto();
				adj.id = cont.ToString();
				adj.title = languages.getTextByID("Site") + " " + title;
				adj.file = "file_"+cont.ToString();
				adj.file_path = source_url;
				adj.mime_type = string.Empty;
				arrayadjuntos.Add(adj);
			}

            // categorias, the character string, and category, the readable text with hours, go in
            // as separate arguments.
            objetivoEncontrado = new cObjetivo(product_id, POI_type, title, content, thumbnail, image, categorias, category, arrayadjuntos.ToArray(), urlObjetivo, latitud, longitud);


			gestionMenu.instance.mostrarSeccion(7);
			cargarObjetivoFicha(objetivoEncontrado);

		}
	}


	/// <summary>
	/// Only attachments whose mime_type contains "image" become the image list, so the website and
	/// source links, whose mime_type is empty, are left out.
	/// </summary>
	public void cargarObjetivoFicha(cObjetivo objetivoEncontrado)
    {
        List<string> imagesFullList = new List<string>();
        foreach (adjunto adj in objetivoEncontrado.adjuntos)
        {
            if (adj.mime_type.Contains("image"))
            {
                imagesFullList.Add(adj.file_path);
            }
        }
        string[] imagesFull = imagesFullList.ToArray();

        cProducto productoEncontrado = new cProducto(
            objetivoEncontrado.id,
            "sku",
            objetivoEncontrado.title,
            objetivoEncontrado.content,
            "description",
            objetivoEncontrado.category_desc,
            objetivoEncontrado.category,
            "url_thumbnail",
            objetivoEncontrado.image,
            imagesFull,
            objetivoEncontrado.urlProducto,
            string.Empty,
            objetivoEncontrado.adjuntos,
            objetivoEncontrado.latitud,
            objetivoEncontrado.longitud);

		// The images are requested before the product data is loaded into the detail view.
		gestionFichaProducto.instance.soloDownloadImages(imagesFull);
		gestionFichaProducto.instance.cargarDatosProducto(productoEncontrado);

	}

    /// <summary>
    /// Shows or hides the filter panel and clears the current rows, so the new results are not
    /// skipped as duplicates. It then rebuilds the filter from the toggles that are on, and starts
    /// a new query.
    /// </summary>
    public void filtrarResultados()
    {
        gestionMenu.instance.botonLupa.GetComponent<Image>().color = new Color32(255, 255, 255, 225);
        instance.filtros.SetActive(!instance.filtros.activeInHierarchy);
        limpiarListaCatalogo();
        filtroCategorias.Clear();

        foreach (Transform item in  toogleFiltro.transform)
        {
            if(item.GetComponent<Toggle>().isOn)
            {
                // This id is later matched as a substring of each place's dataText.
                filtroCategorias.Add(item.gameObject.GetComponentInChildren<languageText>()._id);
            }

        }

        // The typed distance gets three zeros appended, so "5" becomes "5000".
        consultasMagento.instance.radioBusqueda = distanceFiltro.text + "000";
        StartCoroutine(consultasMagento.instance.rutinaConsultaPois());

    }
}
