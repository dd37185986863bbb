/*
 * Unity UI component for one list entry showing a title and image. A tap forwards its pdfUrl to
 * gestionMenu.instance. A caller can test whether the image lies in a container rect, then load
 * its texture from the cacheData local cache or destroy it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;

public class catalogoPdfItem : MonoBehaviour {

	public Text Titulo;
	public Image Imagen;
	public string imageFilename;
	public string pdfUrl;
	Rect imageRect;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void mostarPdf()
	{
		if(pdfUrl!=null)
			gestionMenu.instance.mostrarPdf(pdfUrl);
	}

	public bool isImageInContainer(Rect containerRect) {
		imageRect = RectUtil.GetScreenRect (Imagen.GetComponent<RectTransform> ());

		// Only the first corner and the opposite corner are tested, so an image overlapping the
		// container with neither corner inside counts as outside.
		return (containerRect.Contains (new Vector2 (imageRect.x,imageRect.y)) || containerRect.Contains (new Vector2 (imageRect.x+ imageRect.width, imageRect.y+imageRect.height)));
	}

	public void loadImage()
	{
		if (cacheData.instance.isFileInLocal (imageFilename))
		{
			cacheData.instance.loadPNG (imageFilename);
			if (cacheData.instance.lastScaledTexture != null)
			{
				Imagen.sprite = Sprite.Create(cacheData.instance.lastScaledTexture, new Rect(0, 0, cacheData.instance.lastScaledTexture.width, cacheData.instance.lastScaledTexture.height), Vector2.zero);
				// The shared field is cleared after use, so a later reader does not pick up this
				// texture.
				cacheData.instance.lastScaledTexture = null;
			}
		}
			
	}

	public void unloadImage()
	{
		if(Imagen.sprite!=null)
		{
			// The texture is destroyed before the sprite because it is reached through
			// Imagen.sprite. Both need an explicit Destroy to free their memory.
			Destroy (Imagen.sprite.texture);
			Destroy (Imagen.sprite);
			Imagen.sprite = null;
		}
	}

}
