/*
 * Backs one news item: title, description, link and a cached image whose sprite is built only
 * while the image is on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class RssItem : MonoBehaviour {

	public Text Titulo;
	public Text Descripcion;
	public Image Imagen;
	public string link;
	public string imageFilename;
    private Rect imageRect;

	void Start ()
    {

    }
	
	void Update ()
    {

    }

    public void onLeerMas()
    {
        // The link opens only when it is not empty.
        if(link.Length>0)
        Application.OpenURL(link);
    }

    public bool isImageInContainer(Rect containerRect)
    {
        imageRect = RectUtil.GetScreenRect(Imagen.GetComponent<RectTransform>());

        // Only the top-left and bottom-right corners are tested, so the image counts as inside if
        // either corner lies in the container; an image that spans the container with both corners
        // outside counts as outside.
        return containerRect.Contains(new Vector2(imageRect.x, imageRect.y))
            || containerRect.Contains(new Vector2(imageRect.x+imageRect.width, imageRect.y+imageRect.height));
    }

    public void loadImage()
    {
        // An existing sprite is kept, so repeated passes do not reload the file.
        if (Imagen.sprite == null)
        {
            if (cacheData.instance.isFileInLocal(imageFilename))
            {
                // loadPNG leaves its result in lastScaledTexture, which is cleared right after use
                // so that a later call does not pick up this texture again.
                cacheData.instance.loadPNG(imageFilename);
                if(cacheData.instance.lastScaledTexture != null)
                {
                    Imagen.sprite = Sprite.Create(cacheData.instance.lastScaledTexture, new Rect(0, 0, cacheData.instance.lastScaledTexture.width, cacheData.instance.lastScaledTexture.height), Vector2.zero);
                    cacheData.instance.lastScaledTexture = null;
                }
            }
        }
    }

    public void unloadImage()
    {
        if (Imagen.sprite != null)
        {
            // The sprite object is destroyed, not just unlinked, so hidden items do not keep it in
            // memory.
            Destroy(Imagen.sprite);
            Imagen.sprite = null;
        }
    }
}
