/*
 * Drives a fresh scene through its news, leaflet and nearby-place sections and checks the rows
 * each list builds. It covers their texts, the images put into them and their sizes, and the
 * cached file names. It also covers the cap on news items, dropping and restoring leaflet images
 * as they scroll out of and back into view, and distance labels. The last tests check the loading
 * indicator and the dialogs shown on a failed request or an empty result. Tests advance frames
 * with Hasta until the asynchronous downloads have landed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1, 3 and 5: the news, leaflet and nearby place lists, and the rules they rest on.
public class ListasTests : Escenario
{
	[Fact]
	public void NoticiasSinFolletosConTextoPlanoEImagenRedimensionada()
	{
		// The sprite of the first row arrives after the rows exist, so waiting on the row count
		// alone would race the image download.
		Hasta(() => log.Contains("Complete") && Filas<RssItem>("noticias").Length == 4 && Filas<RssItem>("noticias")[0].Imagen.sprite != null);
		RssItem[] filas = Filas<RssItem>("noticias");
		Assert.Equal(new[] { "Nueva ruta por el centro", "Abre el mercado de abastos", "Concierto en la plaza", "Horario de verano de los museos" },
			filas.Select(f => f.Titulo.text));
		// The feed description is expected as plain text with its line break kept and any markup
		// removed.
		Assert.Equal("Una ruta a pie\npor las plazas del centro.", filas[0].Descripcion.text);
		Assert.Equal(200, filas[0].Imagen.sprite.rect.width);
		// The third news item has no image, so its image object is hidden rather than left empty.
		Assert.False(filas[2].Imagen.gameObject.activeSelf);
		// Cached scaled images are named width_height_file: here 200 wide and 0 for the height.
		Assert.True(File.Exists(cacheData.instance.completeCacheDir + "/200_0_noticia1.png"));
	}

	[Fact]
	public void NoticiasNoPasanDeMaxFeeds()
	{
		// Set before the feed completes, so the first build already stops at two rows.
		En<RSSCheck>("noticias").maxFeeds = 2;
		Hasta(() => log.Contains("Complete"));
		Assert.Equal(2, Filas<RssItem>("noticias").Length);
	}

	[Fact]
	public void FolletosSoloVigentesConPdfEImagenDe64()
	{
		Teclear("pulsar menu mostrarSeccion 1");
		// Waits for the 64-wide resized image, not just the first rows.
		Hasta(() => Filas<catalogoPdfItem>("folletos").Any(f => f.Imagen.sprite.rect.width == 64));
		catalogoPdfItem[] filas = Filas<catalogoPdfItem>("folletos");
		// Only the two current leaflets that have a PDF are listed.
		Assert.Equal(new[] { "Folleto de verano", "Folleto de fiestas" }, filas.Select(f => f.Titulo.text));
		Assert.Equal(servidor.baseUrl + "pdf/verano.pdf", filas[0].pdfUrl);
		Assert.Equal("64_0_folleto.png", filas[0].imageFilename);
		Assert.Equal(64, filas[0].Imagen.sprite.rect.width);

		// Scrolled out, then back in within the threshold: the stop is checked once it has passed.
		RectTransform marco = filas[0].Imagen.GetComponent<RectTransform>();
		// Moving the frame far outside the view and letting 0.3 s pass before the scroll update
		// makes the row drop its sprite. Moving it back and waiting again restores it.
		marco.rect = new Rect(0, -5000, 100, 100);
		escena.Correr(0.3f);
		Teclear("pulsar folletos onScrollRectUpdate");
		Assert.Null(filas[0].Imagen.sprite);
		marco.rect = new Rect(0, 0, 100, 100);
		Teclear("pulsar folletos onScrollRectUpdate");
		escena.Correr(0.3f);
		Assert.NotNull(filas[0].Imagen.sprite);
	}

	[Fact]
	public void LugaresCercanosConDistanciaEnMetrosIconosEImagen()
	{
		Teclear("pulsar menu mostrarSeccion 2");
		Hasta(() => Filas<catalogoItem>("lugares").Length == 3 && Filas<catalogoItem>("lugares").All(f => f.imagenCargada));
		catalogoItem[] filas = Filas<catalogoItem>("lugares");
		Assert.Equal(new[] { "Museo de la Villa", "Restaurante La Plaza", "Farmacia Central" }, filas.Select(f => f.Titulo.text));
		// Distances under a kilometre are shown in whole metres with " m".
		Assert.Equal(new[] { "150 m", "251 m", "280 m" }, filas.Select(f => f.Precio.text));
		Assert.Equal("\uf19c", filas[0].iconoCat.text);
		Assert.Equal("Lugares cercanos (3)", En<Text>("tituloSeccion").text);
		// The first place keeps its 120 by 200 source size with the aspect setter on, while the
		// second row has the setter off.
		Assert.Equal(new[] { 120f, 200 }, new[] { filas[0].Imagen.sprite.rect.width, filas[0].Imagen.sprite.rect.height });
		Assert.True(filas[0].Imagen.GetComponent<AspectRatioSetter>().enabled);
		Assert.False(filas[1].Imagen.GetComponent<AspectRatioSetter>().enabled);
	}

	[Fact]
	public void FalloDelServidorDeLugaresQuitaLaCargaYAvisa()
	{
		// Points the middleware at port 1 on loopback so the places request fails. The loading
		// image must be on at once and off once the dialog shows.
		consultasMagento.urlBaseMiddleWare = "http://127.0.0.1:1/";
		Teclear("pulsar menu mostrarSeccion 2");
		Assert.True(En<Image>("loading").enabled);
		Hasta(() => escena.Buscar("dialogo").activeSelf);
		Assert.Equal("No se han podido obtener los lugares cercanos. Inténtalo de nuevo.", En<Text>("textoDialogo").text);
		Assert.False(En<Image>("loading").enabled);
	}

	[Fact]
	public void SinLugaresEnElRadioSaleElDialogoSinResultados()
	{
		Teclear("pulsar menu mostrarSeccion 2");
		Hasta(() => Filas<catalogoItem>("lugares").Length == 3);
		// A radius of 0 leaves no place, so the list is emptied and the "Sin resultados" dialog
		// appears.
		Teclear("valor distancia 0", "pulsar lugares filtrarResultados");
		Hasta(() => escena.Buscar("dialogo").activeSelf);
		Assert.Equal("Sin resultados", En<Text>("tituloDialogo").text);
		Assert.Empty(Filas<catalogoItem>("lugares"));
	}
}
