/*
 * Drives one entry of the product catalogue list and opens the product sheet when the entry is
 * tapped. It shows the product's image, loading it from the shared cache folder or downloading it
 * there first. Loading and downloading run as coroutines on this object and meet through the
 * continuar flag, which the download routine sets when it ends. isImageInContainer tests whether
 * the entry overlaps an enlarged copy of a given screen rectangle.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using System;
using TMPro;


public class catalogoItem : MonoBehaviour
{
	public Text Titulo;
	public Text Descripcion;
	public Text Precio;
	public TextMeshProUGUI iconoCat;
	public Image Imagen;
	public cProducto producto;
	public string imageFilename;
	private Rect imageRect;
	public Rect imageRectContainer;
	public GameObject imageContainer;
	public bool imagenCargada = false;
	bool continuar;
	Texture2D lastScaledTexture;
	public bool descargando;

	/// <summary>
	/// Logs the tap, then acts only when the list is not scrolling vertically and not refreshing
	/// data. The sheet background is the image currently shown in this entry.
	/// </summary>
	public void mostarPoducto ()
	{
		analytics.instance.googleAnalytics.LogEvent (new EventHitBuilder().SetEventCategory("poi").SetEventAction("click poi").SetEventLabel(producto.name));
		if (gestionCatalogo.instance.containerScrollRect.velocity.y == 0 && !gestionCatalogo.instance.actualizandoDatos) {
			cWebWiew.instance.webViewObject.Toast (producto.name);
			gestionLoading.instance.frameBloqeo.enabled = true;
			gestionLoading.instance.frameBloqeo.color = new Color (0.8f, 0.8f, 0.8f, 0.5f);
			Texture2D texF = textureFromSprite (Imagen.GetComponent<Image> ().sprite);

			gestionMenu.instance.mostarFichaProducto (producto, ORIGIN_RETARGETING.App_Ofertas, null);
			gestionFichaProducto.instance.cambiarBackgroudFicha (texF);

		}
	}

	/// <summary>
	/// Moves the given rectangle's origin to (-150, -150) and grows its height by 250, keeping its
	/// width. It then returns true when either corner of the entry container, (x, y) or the
	/// opposite one, falls inside. For a 1080 by 1920 rectangle, the test area runs from x -150 to
	/// 930 and from y -150 to 2020.
	/// </summary>
	public bool isImageInContainer (Rect containerRect)
	{
		imageRect = RectUtil.GetScreenRect (Imagen.GetComponent<RectTransform> ());
		imageRectContainer = RectUtil.GetScreenRect (imageContainer.GetComponent<RectTransform> ());

		containerRect.y = -150;
		containerRect.x = -150;
		containerRect.height += 250;
		return containerRect.Contains (new Vector2 (imageRectContainer.x, imageRectContainer.y)) || containerRect.Contains (new Vector2 (imageRectContainer.x + imageRectContainer.width, imageRectContainer.y + imageRectContainer.height));

	}

	public void loadImage ()
	{
		StartCoroutine (rutinaloadImage ());
	}

	public void soloDownloadImage (string path)
	{
		StartCoroutine (rutinaSoloDownloadImage (path));

	}

	public void continuarOK ()
	{
		continuar = true;
	}

	/// <summary>
	/// Reads imageFilename from the cache if present; otherwise it downloads url_thumbnail and then
	/// reads imageFilename. That name must therefore match the one cacheData derives from
	/// url_thumbnail.
	/// </summary>
	private IEnumerator rutinaloadImage ()
	{
		if (cacheData.instance.isFileInLocal (imageFilename)) {
			lastScaledTexture = loadPNG (imageFilename);
			if (lastScaledTexture != null) {
				// The sprite covers the whole texture with its pivot at the bottom-left, so
				// textureFromSprite returns that texture as it is.
				this.Imagen.sprite = Sprite.Create (lastScaledTexture, new Rect (0, 0, lastScaledTexture.width, lastScaledTexture.height), Vector2.zero);
				lastScaledTexture = null;
				// Only taller-than-wide images turn on AspectRatioSetter; nothing here turns it
				// off.
				if (this.Imagen.sprite.rect.height > this.Imagen.sprite.rect.width) {
					this.Imagen.GetComponent<AspectRatioSetter> ().enabled = true;
				}
				this.imagenCargada = true;
			}
		} else {
			continuar = false;
			downloadImage (producto.url_thumbnail);
			while (!continuar) {
				yield return new WaitForEndOfFrame ();
			}
			lastScaledTexture = loadPNG (imageFilename);
			if (lastScaledTexture != null) {
				this.Imagen.sprite = Sprite.Create (lastScaledTexture, new Rect (0, 0, lastScaledTexture.width, lastScaledTexture.height), Vector2.zero);
				lastScaledTexture = null;

				if (this.Imagen.sprite.rect.height > this.Imagen.sprite.rect.width) {
					this.Imagen.GetComponent<AspectRatioSetter> ().enabled = true;
				}
				this.imagenCargada = true;
			}

		}
		yield return null;
	}

	/// <summary>
	/// Only fills the cache; nothing is shown.
	/// </summary>
	private IEnumerator rutinaSoloDownloadImage (string path)
	{
		if (cacheData.instance.isFileInLocal (cacheData.instance.getImageNameByUrl (path))) {

		} else {
			continuar = false;
			downloadImage (path);
			while (!continuar) {
				yield return new WaitForEndOfFrame ();
			}
		}
		yield return null;
	}



	public void unloadImage ()
	{
		StartCoroutine (rutinaunloadImage ());
	}

	private IEnumerator rutinaunloadImage ()
	{
		if (this.Imagen.sprite != null && imagenCargada) {
		}
		yield return null;
	}

	/// <summary>
	/// When the sprite covers only part of its texture, that region is copied into a new texture;
	/// otherwise the sprite's own texture is returned rather than a copy.
	/// </summary>
	public static Texture2D textureFromSprite (Sprite sprite)
	{
		if (sprite.rect.width != sprite.texture.width) {
			Texture2D newTexture = new Texture2D ((int)sprite.rect.width, (int)sprite.rect.height);
			Color[] newColors = sprite.texture.GetPixels ((int)sprite.textureRect.x, 
				                    (int)sprite.textureRect.y, 
				                    (int)sprite.textureRect.width, 
				                    (int)sprite.textureRect.height);
			newTexture.SetPixels (newColors);
			newTexture.Apply ();
			return newTexture;
		} else
			return sprite.texture;
	}

	/// <summary>
	/// Does nothing while this entry already has a download running; always returns false.
	/// </summary>
	public bool downloadImage (string url)
	{
		if (!descargando) {
			StartCoroutine (rutina_download_image (url, true, 0));

		}
		return false;
	}

	private IEnumerator rutina_download_image (string url, bool guardar, int preferredWidth)
	{
		WWW imageURLWWW = new WWW (url);
		
		descargando = true;
		yield return imageURLWWW;
		
		if (imageURLWWW.error == null) {
			if (imageURLWWW.texture != null) {
				
				if (guardar)
					cacheData.instance.saveFile (imageURLWWW.bytes, cacheData.instance.getImageNameByUrl (url));
			}
		}
		imageURLWWW.Dispose ();
		descargando = false;
		// Also called on failure, so a waiting rutinaloadImage resumes and then finds no file.
		continuarOK ();
	}

	/// <summary>
	/// Same as cacheData.loadPNG but keeps the texture in this entry's field. A missing file
	/// returns whatever the field holds, which rutinaloadImage leaves null after each use.
	/// </summary>
	public Texture2D loadPNG (string file)
	{
		
		if (File.Exists (cacheData.instance.completeCacheDir + "/" + file)) {
			byte[] fileData = File.ReadAllBytes (cacheData.instance.completeCacheDir + "/" + file);
			lastScaledTexture = new Texture2D (2, 2, TextureFormat.DXT5, false);
			lastScaledTexture.LoadImage (fileData);
		}
		return lastScaledTexture;
	}
	
}
