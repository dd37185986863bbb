/*
 * Checks service components of the scene. It covers the web view's address, margins, visibility,
 * toasts and video id, and the download cache with its file naming, loading, saving, failed
 * downloads and clearing. It also checks the age-based cache cleanup at startup, passing a user id
 * for device registration, the analytics session's start and end, and the stripping of characters
 * outside 0x20 to 0x7F.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Jobs 17 to 20 and 30: web view, image and file cache, device registration, analytics, and
// StripControlChars.
public class ServiciosTests : Escenario
{
	[Fact]
	public void VisorWebRecibeDireccionMargenesVisibilidadToastsYVideo()
	{
		var web = En<WebViewObject>("webview");
		Teclear("pulsar webview showWebview example.org");
		Assert.Equal("http://example.org", web.url);
		Assert.Equal(new[] { 0, 220, 0, 100 }, web.margenes);
		Assert.True(web.visible);
		// Once the visor rect covers 1080 by 1920, updating the web view sets every margin to 0.
		escena.Buscar("visor").GetComponent<RectTransform>().rect = new Rect(0, 0, 1080, 1920);
		Teclear("pulsar webview updateWebview", "pulsar webview showToast hola");
		Assert.Equal(new[] { 0, 0, 0, 0 }, web.margenes);
		Assert.Equal("hola", web.toasts[web.toasts.Count - 1]);
		// The video id comes from the "v" parameter even when it is not the first one in the
		// query.
		Teclear("pulsar webview abrirUtube https://www.youtube.com/watch?feature=x&v=abc123");
		Assert.Equal("abc123", En<YoutubeVideo>("webview").videoId);
		Teclear("pulsar webview hideWebview");
		Assert.False(web.visible);
	}

	[Fact]
	public void CacheDescargaGuardaCargaYBorra()
	{
		cacheData cache = cacheData.instance;
		string img = servidor.baseUrl + "img/museo.png";
		bool listo = false;
		// Size 0 stores the image unscaled under its name without the query string, so the 64 path
		// is empty until that size is downloaded.
		cache.downloadImage(img + "?v=2", () => listo = true, 0, true);
		Hasta(() => listo);
		Assert.Equal(cache.completeCacheDir + "/museo.png", cache.getLocalPath(img));
		Assert.Equal(string.Empty, cache.getLocalPath(img, 64));
		Assert.Equal("64_0_museo.png", cache.getImageNameByUrl(img + "?v=2", 64));
		Assert.Equal(120, cache.loadPNG("museo.png").width);

		listo = false;
		cache.downloadFile(servidor.baseUrl + "feed.xml", () => listo = true);
		Hasta(() => listo);
		Assert.Contains("<rss", File.ReadAllText(cache.completeCacheDir + "/feed.xml"));

		// The last scaled texture here is 200 high, and the saved copy must decode back to that
		// height.
		cache.savePng(cache.lastScaledTexture, "copia.png");
		var copia = new Texture2D(2, 2);
		Assert.True(copia.LoadImage(File.ReadAllBytes(cache.completeCacheDir + "/copia.png")));
		Assert.Equal(200, copia.height);

		listo = false;
		// A download of a missing image still runs its callback, which is what lets the wait end.
		cache.downloadImage(servidor.baseUrl + "img/no-existe.png", () => listo = true, 64, true);
		Hasta(() => listo);

		cache.clearAllCache();
		Assert.Empty(Directory.GetFiles(cache.completeCacheDir));
	}

	[Fact]
	public void AlArrancarLaCacheBorraLoNoUsadoEnCacheByDias()
	{
		string dir = cacheData.instance.completeCacheDir + "/";
		File.WriteAllText(dir + "viejo.png", "v");
		File.WriteAllText(dir + "nuevo.png", "n");
		// A file four days old is deleted while one two days old stays, so the day limit falls
		// between them.
		File.SetLastAccessTime(dir + "viejo.png", DateTime.Now.AddDays(-4));
		File.SetLastAccessTime(dir + "nuevo.png", DateTime.Now.AddDays(-2));
		// A new cache component runs its startup cleanup on the next frame.
		new GameObject("otraCache").AddComponent<cacheData>();
		escena.Correr(0);
		Assert.False(File.Exists(dir + "viejo.png"));
		Assert.True(File.Exists(dir + "nuevo.png"));
	}

	[Fact]
	public void RegistrarDispositivoPasaElIdAFBCManager()
	{
		Teclear("pulsar sistema registarDispositivoUsuario 42");
		Assert.Equal("42", En<FBCManager>("sistema").idUsuario);
	}

	[Fact]
	public void SesionDeAnaliticaEmpiezaAlArrancarYTerminaAlSalir()
	{
		Assert.True(En<GoogleAnalyticsV3>("sistema").sesionIniciada);
		Motor.Salir();
		Assert.False(En<GoogleAnalyticsV3>("sistema").sesionIniciada);
	}

	[Fact]
	public void StripControlCharsDejaSoloDe0x20a0x7F()
	{
		Assert.Equal("ab c~", consultasMagento.instance.StripControlChars("a\tb\n c\u00e9~\u0001"));
	}
}
