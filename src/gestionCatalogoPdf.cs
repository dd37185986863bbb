using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Builds the list of current leaflets from the RSS feed and opens each leaflet's PDF in the web
/// view through the Google viewer prefix.
/// </summary>
public class gestionCatalogoPdf : MonoBehaviour
{
	public GameObject prefabItemCatalogoPdf;
	public GameObject contenedor;

	public cWebWiew webview;

	public RectTransform RectTarget;

	private Rect containerRect;

	private bool continuar = false;

	private float currentTime = 0.0f;
	private bool pendiente;
    private string urlPdfGoogle = "https://docs.google.com/gview?embedded=true&url=";
    public string url = "http://www.nu.nl/rss/Algemeen";

    private List<cCatalogo> catalogos = new List<cCatalogo>();

	// umbral para que se carguen las imagenes una vez dejado el scroll
	float umbralTimeReloadImages = 0.25f;


	public void continuarOK(){
		continuar = true;
	}

	// Use this for initialization
	void Start ()
	{
		currentTime = 0.0f;

		containerRect = RectUtil.GetScreenRect(GetComponent<ScrollRect>().viewport);
        url = consultasMagento.urlZalmezoNews;
		StartCoroutine(CargarCatalogos());

	}

	void Update()
	{
		if (pendiente)
			onScrollRectUpdate();
	}

    // Llamado cuando se detecta un cambio de coordenadas del scroll rect
    // Este metodo carga las imagenes de los items visibles en pantalla y descarga el resto
    public void onScrollRectUpdate()
    {
        // Throttles the scroll callback: visibility is re-checked at most once every
        // umbralTimeReloadImages seconds (0.25 s here), so a fast scroll does not load and unload
        // images on every frame. A call within that time is kept pending for Update, so the
        // position where the scroll stops is checked too.
        pendiente = true;
        if((Time.time-currentTime)> umbralTimeReloadImages)
        { 
            pendiente = false;
		    foreach (cCatalogo item in catalogos)
		    {
                if ( item.item.GetComponent<catalogoPdfItem>().isImageInContainer(containerRect) )
					item.item.GetComponent<catalogoPdfItem>().loadImage();
			    else
				    item.item.GetComponent<catalogoPdfItem>().unloadImage();
		    }

            currentTime = Time.time;
        }
    }

    public void onShowCatalogo(string url)
    {
        if(webview!=null)
        {
            webview.RectTarget = RectTarget;
            // The PDF address is escaped, so a link that has its own query string stays whole.
            webview.showWebview(urlPdfGoogle+System.Uri.EscapeDataString(url));
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        if(webview!=null)
        {
            webview.hideWebview();
        }
    }

	public IEnumerator CargarCatalogos()
	{
		WWW www = new WWW(url);
		yield return www;

		if (www.isDone && www.error == null)
		{
            // The colon in the "cmf:pdf" tag is replaced so the element can be found by the plain
            // name "cmf_pdf" without a namespace manager.
            string t = www.text.Replace("cmf:pdf", "cmf_pdf");

            XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
            // With no resolver, the document never fetches external DTDs or entities that the feed
            // refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(t); // load the file.

            XmlNodeList items = xmlDoc.SelectNodes("rss/channel/item");

            // Reloading destroys the previous rows first, so a second call does not leave
            // duplicate entries in the container.
            foreach (cCatalogo item in catalogos)
            {
                if (item.item != null)
                    Destroy(item.item);
            }

            catalogos.Clear();
          
            foreach (XmlNode node in items)
            {
                bool bFolleto = false;
                bool bVigente = false;
                XmlNodeList categorys = node.SelectNodes("category");
                foreach(XmlNode n in categorys)
                {
                        // Only items tagged with both a "Folleto" and a "Vigente" category are
                        // shown. The check is a substring match, so any category text that
                        // contains these words also counts.
                        if (n.InnerText.Contains("Folleto") && !bFolleto)
                        bFolleto = true;
                    if (n.InnerText.Contains("Vigente") && !bVigente)
                        bVigente = true;
                }

                if(bFolleto && bVigente)
                {

                    XmlNode titleNode = node.SelectSingleNode("title");
                    XmlNode imageNode = node.SelectSingleNode("enclosure");
                    XmlNode linkNode =  node.SelectSingleNode("cmf_pdf");

                    cCatalogo catalogo = new cCatalogo();
                    catalogo.titulo = titleNode.InnerText;
                    // Every shown item must have a title and a cmf:pdf node, otherwise this throws
                    // and the coroutine stops partway through the list.
                    catalogo.link = linkNode.InnerText;
                    if (imageNode!=null && imageNode.Attributes["url"]!=null)
                        catalogo.imagen_url = imageNode.Attributes["url"].Value;

                    catalogo.item = GameObject.Instantiate(prefabItemCatalogoPdf);
                    catalogo.item.transform.SetParent(contenedor.transform);
                    catalogo.item.transform.parent = contenedor.transform;
                    catalogo.item.transform.localScale = Vector3.one;
                    catalogo.item.SetActive(true);


                    catalogo.item.GetComponent<catalogoPdfItem>().Titulo.text = catalogo.titulo;
                    catalogo.item.GetComponent<catalogoPdfItem>().pdfUrl = catalogo.link;

                    if (catalogo.imagen_url != null)
                    {
                        string fileName = cacheData.instance.getImageNameByUrl(catalogo.imagen_url, 64);
                        catalogo.item.GetComponent<catalogoPdfItem>().imageFilename = fileName;

                        if (cacheData.instance.isFileInLocal(fileName))
                        {
                            Debug.Log("cache hit " + fileName);
                        }
                        else
                        {
                            // The coroutine waits here until the download callback sets continuar,
                            // so images are fetched one at a time in feed order. If the callback
                            // never fires, loading stops at this item.
                            continuar = false;
                            cacheData.instance.downloadImage(catalogo.imagen_url, () =>
                            {
                                continuarOK();
                                Debug.Log(catalogo.imagen_url + "   Descargada!");
                            }, 64, true);

                            while (!continuar)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                        }

                    }

                    catalogos.Add(catalogo);
                }
            }

			Debug.Log("Complete");
			www.Dispose();

            // The short delay gives the layout time to place the new rows before visibility is
            // checked against the viewport.
            yield return new WaitForSeconds(0.25f);
            onScrollRectUpdate();
		}
	}
}
