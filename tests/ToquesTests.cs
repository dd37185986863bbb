/*
 * Checks what taps on the list rows open. A news row opens its link. A leaflet opens its PDF in
 * the web view, which is hidden and blanked when the section changes. Filtering places by category
 * and radius rebuilds the list and its count in the title. A place opens its detail sheet with a
 * background image, an analytics event and a retargeting record kept by the server. The sheet can
 * also open by id with categories, schedule and attachments, and an unknown id opens nothing.
 */
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Xunit;

// Jobs 2, 4, 6, 7 and 8: taps on the lists.
public class ToquesTests : Escenario
{
	[Fact]
	public void LeerMasAbreElEnlaceDeLaNoticia()
	{
		Hasta(() => Filas<RssItem>("noticias").Length > 1);
		// "#2" picks the second cloned row; the opened address is read from the log line.
		Teclear("pulsar noticia(Clone)#2 onLeerMas");
		Assert.Contains("Application.OpenURL: " + servidor.baseUrl + "noticias/mercado", log);
	}

	[Fact]
	public void FolletoSeAbreEnElVisorYSeOcultaAlSalirDeLaSeccion()
	{
		Teclear("pulsar menu mostrarSeccion 1");
		Hasta(() => Filas<catalogoPdfItem>("folletos").Any());
		Teclear("pulsar folleto(Clone)#1 mostarPdf");
		var web = En<WebViewObject>("webview");
		// The PDF address is escaped and embedded in the viewer URL, with "Cargando..." as the
		// last toast.
		Assert.Equal("https://docs.google.com/gview?embedded=true&url=" + System.Uri.EscapeDataString(servidor.baseUrl + "pdf/verano.pdf"), web.url);
		Assert.Equal(new[] { 0, 220, 0, 100 }, web.margenes);
		Assert.True(web.visible);
		Assert.Equal("Cargando...", web.toasts.Last());

		// Leaving the section hides the web view and sets it to about:blank.
		Teclear("pulsar menu mostrarSeccion 0");
		Assert.False(web.visible);
		Assert.Equal("about:blank", web.url);
	}

	[Fact]
	public void FiltroPorCategoriaYRadioReconstruyeLaLista()
	{
		Teclear("pulsar menu mostrarSeccion 2");
		Hasta(() => Filas<catalogoItem>("lugares").Length == 3);
		// "Bar El Rincón" was not among the first three rows, so the filter rebuilds the list from
		// a new result. Distances of a kilometre or more show in Km with a comma decimal.
		Teclear("valor filtro_comida true", "valor distancia 5", "pulsar lugares filtrarResultados");
		Hasta(() => Filas<catalogoItem>("lugares").Length == 2);
		Assert.Equal(new[] { "Restaurante La Plaza|251 m", "Bar El Rincón|3,4 Km" },
			Filas<catalogoItem>("lugares").Select(f => f.Titulo.text + "|" + f.Precio.text));
		Assert.Equal("Lugares cercanos (2)", En<Text>("tituloSeccion").text);
	}

	[Fact]
	public void FichaDesdeLaListaConFondoEventoYRetargeting()
	{
		Teclear("pulsar menu mostrarSeccion 2");
		Hasta(() => Filas<catalogoItem>("lugares").Length == 3 && Filas<catalogoItem>("lugares")[1].imagenCargada);
		// Tapping is delayed until the catalogue is no longer updating its data.
		Hasta(() => !gestionCatalogo.instance.actualizandoDatos);
		Teclear("pulsar lugar(Clone)#2 mostarPoducto");
		Assert.True(escena.Buscar("ficha").activeInHierarchy);
		Assert.False(escena.Buscar("lugares").activeInHierarchy);
		Assert.Equal("Restaurante La Plaza", En<Text>("nombreLugar").text);
		Assert.Equal("Cocina de mercado.", En<Text>("descripcionLugar").text);
		Assert.Equal(200, En<Image>("fondo").sprite.rect.width);
		Assert.Contains("event poi/click poi/Restaurante La Plaza", En<GoogleAnalyticsV3>("sistema").hits);
		// The retargeting record reaches the server asynchronously and is read under the server's
		// lock. Its fields are an empty string, the place id and "App_Ofertas".
		Hasta(() => Servidor(s => s.retargeting.Any(r => r[1] == "p2")));
		Assert.Equal(new[] { "", "p2", "App_Ofertas" }, Servidor(s => s.retargeting.Last(r => r[1] == "p2")));
	}

	[Fact]
	public void FichaPorIdConCategoriasHorarioGaleriaYEnlaces()
	{
		Teclear("pulsar lugares cargarObjetivo p1");
		Hasta(() => escena.Buscar("ficha").activeInHierarchy);
		Assert.Equal("Museo de la Villa", En<Text>("nombreLugar").text);
		// Name and category are joined with no separator, followed by padded schedule lines.
		Assert.Equal("MuseoCULTURA\n  \n  \nL-V 10:00-20:00  \nS-D 10:00-14:00", En<Text>("categoriaLugar").text);
		string cache = cacheData.instance.completeCacheDir + "/";
		Hasta(() => File.Exists(cache + "lugar.png") && File.Exists(cache + "noticia2.png"));
		adjunto[] adjuntos = gestionFichaProducto.instance.producto.adjuntos;
		Assert.Equal(new[] { "1", "2", "3", "4" }, adjuntos.Select(a => a.id));
		Assert.Equal(new[] { "file_1", "file_2", "file_3", "file_4" }, adjuntos.Select(a => a.file));
		// The last two attachments carry paths under the server base URL: a web page and a sources
		// entry for p1.
		Assert.Equal(new[] { "web/museo", "fuentes/p1" }, adjuntos.Skip(2).Select(a => a.file_path.Replace(servidor.baseUrl, "")));
	}

	[Fact]
	public void IdDesconocidoNoAbreFichaYDejaElError()
	{
		Teclear("pulsar lugares cargarObjetivo zz");
		// An unknown id shows as a logged 404. The extra 0.2 s gives a late sheet the chance to
		// open before checking that it did not.
		Hasta(() => log.Contains("404 Not Found"));
		escena.Correr(0.2f);
		Assert.False(escena.Buscar("ficha").activeInHierarchy);
	}
}
