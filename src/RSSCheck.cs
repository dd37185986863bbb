/*
 * Downloads an RSS feed and turns each item that has no category containing Folleto or Vigente
 * into a copy of prefabNews under contenedor. Missing enclosure images are fetched one at a time.
 * Afterwards, sprites are kept only for items whose image is inside the scroll viewport. Start
 * measures the viewport and starts News. Scroll events call onScrollRectUpdate, and Update keeps
 * retrying it while a call is pending. The feeds list links both paths and is rebuilt on every
 * News run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System;
using UnityEngine.UI;


public class RSSCheck : MonoBehaviour
{
    public GameObject prefabNews;
    public GameObject contenedor;
    public cacheData cache;

    public string url = "http://www.nu.nl/rss/Algemeen";
    public int maxFeeds = 12;
    /// <summary>
    /// Each entry pairs the parsed text with its spawned item; onScrollRectUpdate walks this list.
    /// </summary>
    private List<cFeed> feeds = new List<cFeed>();

    /// <summary>
    /// Cleared by News before each download and set by the download callback through continuarOK;
    /// News waits on it.
    /// </summary>
    private bool continuar = false;

    public void continuarOK()
    {
        continuar = true;
    }

    /// <summary>
    /// Measured once in Start, in the same top-left screen space that RssItem.isImageInContainer
    /// uses for images.
    /// </summary>
    private Rect containerRect;
    /// <summary>
    /// Minimum number of seconds between two visibility passes.
    /// </summary>
    private float umbralTimeReloadImages = 0.25f;
    private float currentTime;
    /// <summary>
    /// True while a visibility pass has been asked for but not yet run.
    /// </summary>
    private bool pendiente;
    // Use this for initialization
    void Start()
    {
        currentTime = Time.time;
        containerRect = RectUtil.GetScreenRect(gameObject.GetComponent<ScrollRect>().viewport);

        // The inspector value of url is replaced by the address in consultasMagento before the
        // download starts.
        url = consultasMagento.urlZalmezoNews;
        StartCoroutine(News());

    }

    void Update()
    {
        if (pendiente)
            onScrollRectUpdate();
    }

    /// <summary>
    /// Builds sprites for items whose image touches the viewport and destroys the sprites of the
    /// others, so only visible items hold sprites. A call that arrives within the threshold is
    /// kept pending, and Update runs it once the threshold has passed.
    /// </summary>
    public void onScrollRectUpdate()
    {
        pendiente = true;
        // With currentTime 1.00, a scroll at 1.10 only sets pendiente; Update keeps calling until
        // Time.time passes 1.25, then the pass runs and clears the flag.
        if (Time.time - currentTime > umbralTimeReloadImages)
        {
            pendiente = false;
            foreach (cFeed c in feeds) 
            {
                if (c.item.GetComponent<RssItem>().isImageInContainer(containerRect))
                {
                    c.item.GetComponent<RssItem>().loadImage();
                }
                else
                {
                    c.item.GetComponent<RssItem>().unloadImage();
                }
            }
            currentTime = Time.time;
        }
    }

    public IEnumerator News()
    {
        WWW www = new WWW(url);
        yield return www;


        if (www.isDone)
        {
            // XPath given a prefixed name without a namespace manager throws, so the prefix is
            // rewritten into a plain element name before parsing.
            string data = www.text.Replace("cmf:description", "cmf_description");

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, parsing does not fetch external resources such as DTDs.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.LoadXml(data);
                Debug.Log(data);
            }
            catch (Exception err)
            {
                // After a parse failure the loading indicator is hidden and xmlDoc stays empty, so
                // no items are found; the existing items are still destroyed below.
                gestionLoading.instance.hide();
                Debug.Log(err.ToString());
            }

            XmlNodeList nodes = xmlDoc.SelectNodes("rss/channel/item");

            // borrar elementos que existien
            foreach (cFeed f in feeds)
            {
                if (f.item != null)
                {
                    Destroy(f.item);
                }
            }
            feeds.Clear();

            foreach (XmlNode node in nodes)
            {
                bool bFolleto = false;
                bool bVigente = false;
                // One category whose text contains either word is enough to exclude the item; the
                // !b checks only skip setting a flag again.
                XmlNodeList categorys = node.SelectNodes("category");
                foreach(XmlNode category in categorys)
                {
                    if(category.InnerText.Contains("Folleto") && !bFolleto)
                    {
                        bFolleto = true;
                    }
                    if (category.InnerText.Contains("Vigente") && !bVigente)
                    {
                        bVigente = true;
                    }
                 }

                if (!bFolleto && !bVigente)
                {
                    XmlNode titleNode = node.SelectSingleNode("title");
                    XmlNode imageNode = node.SelectSingleNode("enclosure");
                    XmlNode descriptionNodeCmf = node.SelectSingleNode("cmf_description");
                    XmlNode linkNode = node.SelectSingleNode("link");

                    cFeed currentFeed = new cFeed();
                    // A missing title or cmf_description child leaves that text empty.
                    currentFeed.titulo = titleNode != null ? titleNode.InnerText : string.Empty;
                    currentFeed.descripcion = descriptionNodeCmf != null ? HtmlToPlainText(descriptionNodeCmf.InnerText) : string.Empty;
                    currentFeed.link = linkNode != null ? linkNode.InnerText : string.Empty;

                    // Without an enclosure url attribute, imagen_url stays null and the item's
                    // Imagen is hidden below.
                    if (imageNode != null && imageNode.Attributes["url"] != null)
                    {
                        currentFeed.imagen_url = imageNode.Attributes["url"].Value;
                    }

                    currentFeed.item = Instantiate(prefabNews);
                    currentFeed.item.transform.SetParent(contenedor.transform);
                    currentFeed.item.transform.localScale = Vector3.one;
                    currentFeed.item.SetActive(true);

                    currentFeed.item.GetComponent<RssItem>().Titulo.text = currentFeed.titulo;

                    currentFeed.item.GetComponent<RssItem>().Descripcion.text = currentFeed.descripcion;
                    currentFeed.item.GetComponent<RssItem>().link = currentFeed.link;

                    if (currentFeed.imagen_url != null)
                    {
                        // The cache turns the URL into a file name, which is stored on the item so
                        // that loadImage can later read the file by that name.
                        string fileName = cache.getImageNameByUrl(currentFeed.imagen_url, 200, 0);
                        currentFeed.item.GetComponent<RssItem>().imageFilename = fileName;

                        if (cache.isFileInLocal(fileName))
                        {
                            Debug.Log("cache hit " + fileName);
                        }
                        else
                        {
                            // Downloads run one after another: the flag is cleared, the callback
                            // sets it again, and the coroutine yields each frame until then, so
                            // the next item is not built before this download ends; if the
                            // callback never runs, News stays in this loop.
                            continuar = false;
                            cache.downloadImage(currentFeed.imagen_url, () => {
                                continuarOK();
                                Debug.Log(currentFeed.imagen_url + "   Descargada!");
                            }, 200, true);
                            while(!continuar)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                        }                                              
                    }
                    else
                    {
                        currentFeed.item.GetComponent<RssItem>().Imagen.gameObject.SetActive(false);
                    }

                    feeds.Add(currentFeed);

                    // The count is checked after adding, so at most maxFeeds items are listed.
                    if (feeds.Count >= maxFeeds)
                        break;
                    
                }
            }
            Debug.Log("Complete");
            www.Dispose();
            // After the wait, a visibility pass runs; if the last pass was under 0.25 s ago it
            // only marks itself pending, and Update finishes it.
            yield return new WaitForSeconds(0.25f);

            onScrollRectUpdate();
        }

    }

    /// <summary>
    /// For example, "&lt;p&gt;Hi&lt;br/&gt;there&lt;/p&gt;" becomes "Hi\nthere": the br tag turns
    /// into a newline and the p tags are stripped.
    /// </summary>
    private static string HtmlToPlainText(string html)
    {
        Regex tagWhiteSpace = new Regex(@"<(br|BR)\s{0,1}\/{0,1}>", RegexOptions.Multiline);
        Regex stripFormatting = new Regex(@"<[^>]*(>|$)", RegexOptions.Multiline);
        Regex lineBreak = new Regex(@"(>|$)(\W|\n|\r)+<", RegexOptions.Multiline);
        string text = html;
        // URL escapes are decoded first, so the regexes below also see tags that were
        // percent-encoded.
        text = WWW.UnEscapeURL(text);
        //Remove tag whitespace/line breaks
        text = lineBreak.Replace(text, "><");
        //Replace <br /> with line breaks
        text = tagWhiteSpace.Replace(text, "\n");
        //Strip formatting
        text = stripFormatting.Replace(text, string.Empty);
        return text;
    }
}
