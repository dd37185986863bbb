// The example that does Unity's part: builds the scene as a Unity scene would hold it (every script
// on its GameObject, each field wired, list rows as inactive templates), runs the frames and turns
// typed lines into taps. The tests build the same scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Construir resets the engine, points the static addresses of consultasMagento at the given server
/// and wires the whole tree under an inactive root, so Awake and OnEnable run only when the root is
/// activated at the end, with every field already set. The instance keeps just that root. Buscar
/// finds objects under it by name, and Ejecutar turns a typed line into SendMessage, Valor, Correr
/// or Pantalla, where Pintar walks only the active part of the tree. Construir must run first,
/// because it clears the scripts and coroutines that Motor keeps in static lists for the whole
/// process.
/// </summary>
public class Escena
{
	public GameObject raiz;

	/// <summary>
	/// Builds the scene with every address pointed at baseUrl and the device among the server's
	/// places, then activates it (Awake and OnEnable).
	/// </summary>
	public static Escena Construir(string baseUrl)
	{
		// Drops the scripts and coroutines of any scene built earlier, so their Update and
		// coroutines stop running alongside the new scene.
		Motor.Reiniciar();
		// Numbers are parsed and printed with '.' whatever the machine's locale, so
		// gps.getCurrentPos gives "40.4168,-3.7038" and Pintar writes alpha as "1.00", not "1,00".
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		// Each build gets its own empty data folder, so a login.txt saved by
		// gestionLogin.saveDataFile in one run is not seen by the next.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "escena-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		// The location service reports this fixed position, which gps.getCurrentLat and
		// getCurrentLon hand on to the scripts.
		Input.location = new LocationService { lastData = new LocationInfo { latitude = 40.4168f, longitude = -3.7038f } };
		consultasMagento.urlBase = consultasMagento.urlBaseMiddleWare = baseUrl;
		consultasMagento.urlZalmezoNews = baseUrl + "feed.xml";
		consultasMagento.urlZalmezoLogin = baseUrl + "login";
		// Starts with no token and no user id, so the retargeting call in
		// gestionMenu.mostarFichaProducto sends an empty user until a login sets one.
		consultasMagento.tokenId = consultasMagento.usuarioId = string.Empty;
		// One 1x1 sprite serves every image that needs one, so Pintar shows those images as
		// "sprite 1x1".
		Sprite blanco = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

		// The root starts inactive, so Motor.Refrescar, which runs on each AddComponent and
		// SetParent, wakes no script while its fields are still null.
		var app = new GameObject("App", false);
		GameObject sistema = Nuevo("sistema", app);
		sistema.AddComponent<consultasMagento>();
		cacheData cache = sistema.AddComponent<cacheData>();
		cache.urlBase = baseUrl;
		sistema.AddComponent<gps>();
		sistema.AddComponent<gestionGoogleMap>();
		sistema.AddComponent<InputHelper>();
		sistema.AddComponent<GoogleAnalyticsV3>();
		sistema.AddComponent<analytics>();
		RegistrarDispositivo registro = sistema.AddComponent<RegistrarDispositivo>();
		// The device registration keeps both push managers on the same object as itself.
		registro.ecpnManager = sistema.AddComponent<ECPNManager>();
		registro.fcbManager = sistema.AddComponent<FBCManager>();

		cWebWiew webview = Nuevo("webview", app).AddComponent<cWebWiew>();
		webview.webViewObject = webview.gameObject.AddComponent<WebViewObject>();
		gestionLoading loading = Nuevo("loading", app).AddComponent<gestionLoading>();
		loading.frameBloqeo = loading.gameObject.AddComponent<Image>();
		// The blocking frame stays hidden, and so out of Pintar's output, until
		// gestionLoading.show enables it.
		loading.frameBloqeo.enabled = false;

		gestionMenu menu = Nuevo("menu", app).AddComponent<gestionMenu>();
		menu.tituloSeccion = Texto("tituloSeccion", menu.gameObject);
		menu.botonLupa = Nuevo("lupa", menu.gameObject);
		menu.botonLupa.AddComponent<Image>();
		// The dialog hangs from the root rather than the menu and stays hidden until
		// gestionMenu.mostarMensaje activates it.
		menu.dialogo = Nuevo("dialogo", app, false);
		menu.tituloDialogo = Texto("tituloDialogo", menu.dialogo);
		menu.textoDialogo = Texto("textoDialogo", menu.dialogo);
		// The eight slots are filled below as indexes 0 to 7, and mostrarSeccion activates only
		// the one equal to its argument.
		menu.secciones = new GameObject[8];

		// Sections, one shown at a time (gestionMenu.mostrarSeccion); the news at start.
		// 0: the news list; rows start with no sprite, so that RssItem.loadImage sets one.
		GameObject noticias = menu.secciones[0] = Nuevo("noticias", app);
		// Lista also adds a full-screen "vista" child as the scroll's viewport.
		ScrollRect scrollNoticias = Lista<ScrollRect>(noticias);
		RSSCheck rss = noticias.AddComponent<RSSCheck>();
		rss.cache = cache;
		rss.contenedor = Nuevo("contenido", noticias);
		// The row is an inactive template: it is neither drawn nor woken, and its clones are named
		// "noticia(Clone)".
		RssItem noticia = Nuevo("noticia", rss.contenedor, false).AddComponent<RssItem>();
		noticia.Titulo = Texto("titulo", noticia.gameObject);
		noticia.Descripcion = Texto("descripcion", noticia.gameObject);
		noticia.Imagen = Nuevo("imagen", noticia.gameObject).AddComponent<Image>();
		rss.prefabNews = noticia.gameObject;
		scrollNoticias.onValueChanged.AddListener(v => rss.onScrollRectUpdate());

		// 1: the current leaflets; the web view covers visor.
		GameObject folletos = menu.secciones[1] = Nuevo("folletos", app, false);
		ScrollRect scrollFolletos = Lista<ScrollRect>(folletos);
		gestionCatalogoPdf pdf = menu.catalogoPdf = folletos.AddComponent<gestionCatalogoPdf>();
		pdf.webview = webview;
		// The leaflet manager and the web view share one target rect.
		pdf.RectTarget = webview.RectTarget = Nuevo("visor", folletos).GetComponent<RectTransform>();
		// With the default (0, 0) origins of folletos and App, GetWorldCorners puts visor's
		// corners at (0, 100) and (1080, 1700).
		pdf.RectTarget.rect = new Rect(0, 100, 1080, 1600);
		pdf.contenedor = Nuevo("contenido", folletos);
		catalogoPdfItem folleto = Nuevo("folleto", pdf.contenedor, false).AddComponent<catalogoPdfItem>();
		folleto.Titulo = Texto("titulo", folleto.gameObject);
		folleto.Imagen = Imagen("imagen", folleto.gameObject, blanco);
		pdf.prefabItemCatalogoPdf = folleto.gameObject;
		scrollFolletos.onValueChanged.AddListener(v => pdf.onScrollRectUpdate());

		// 2: the nearby places, with their filters.
		GameObject lugares = menu.secciones[2] = Nuevo("lugares", app, false);
		ScrollRectMod scrollLugares = Lista<ScrollRectMod>(lugares);
		lugares.AddComponent<AdviceManager>();
		gestionCatalogo catalogo = lugares.AddComponent<gestionCatalogo>();
		catalogo.Imagen = Imagen("imagen", lugares, blanco);
		catalogo.spriteNoDisponible = blanco;
		catalogo.filtroCategorias = new List<string>();
		catalogo.filtros = Nuevo("filtros", lugares, false);
		// The distance filter starts with the text "1".
		catalogo.distanceFiltro = Texto("distancia", catalogo.filtros, "1");
		catalogo.toogleFiltro = Nuevo("categorias", lugares);
		// Each category gets a toggle whose label carries the category in languageText._id; the
		// label text is the raw id, e.g. "ocio".
		foreach (string categoria in new[] { "cultura", "ocio", "comida", "salud" })
		{
			GameObject filtro = Nuevo("filtro_" + categoria, catalogo.toogleFiltro);
			filtro.AddComponent<Toggle>();
			Texto("etiqueta", filtro, categoria).gameObject.AddComponent<languageText>()._id = categoria;
		}
		catalogo.Contenedor = Nuevo("contenido", lugares).GetComponent<RectTransform>();
		catalogoItem lugar = Nuevo("lugar", catalogo.Contenedor.gameObject, false).AddComponent<catalogoItem>();
		lugar.Titulo = Texto("titulo", lugar.gameObject);
		lugar.Descripcion = Texto("descripcion", lugar.gameObject);
		lugar.Precio = Texto("distancia", lugar.gameObject);
		lugar.iconoCat = Nuevo("iconos", lugar.gameObject).AddComponent<TextMeshProUGUI>();
		lugar.imageContainer = Nuevo("marcoImagen", lugar.gameObject);
		lugar.Imagen = Imagen("imagen", lugar.imageContainer, blanco);
		// Starts disabled.
		lugar.Imagen.gameObject.AddComponent<AspectRatioSetter>().enabled = false;
		catalogo.prefabItemCatalogo = lugar.gameObject;
		scrollLugares.onValueChanged.AddListener(v => catalogo.onScrollRectUpdate());

		// 3 and 4: login and account creation.
		gestionLogin login = (menu.secciones[3] = Nuevo("login", app, false)).AddComponent<gestionLogin>();
		login.usuario = Campo("loginUsuario", login.gameObject);
		login.password = Campo("loginPassword", login.gameObject);
		gestionCrearUsuario crear = (menu.secciones[4] = Nuevo("crearUsuario", app, false)).AddComponent<gestionCrearUsuario>();
		crear.nombreusuario = Campo("nombreUsuario", crear.gameObject);
		crear.nombre = Campo("nombre", crear.gameObject);
		crear.apellidos = Campo("apellidos", crear.gameObject);
		crear.usuario = Campo("email", crear.gameObject);
		crear.password = Campo("contrasena", crear.gameObject);
		crear.password_confirmacion = Campo("confirmacion", crear.gameObject);
		crear.botonCrearCuenta = Nuevo("botonCrearCuenta", crear.gameObject).AddComponent<Button>();
		crear.togglePrivacidad = Nuevo("privacidad", crear.gameObject).AddComponent<Toggle>();
		// Setting the privacy toggle, for example "valor privacidad true", raises onValueChanged
		// and so calls toggle_privacidad.
		crear.togglePrivacidad.onValueChanged.AddListener(crear.toggle_privacidad);
		crear.feedback = Texto("feedback", crear.gameObject);
		crear.frameLogin = login;
		crear.texturaDeBlur = blanco;

		// 5: the widgets.
		GameObject widgets = menu.secciones[5] = Nuevo("widgets", app, false);
		SliderValueChange etiqueta = Texto("valorDeslizador", widgets).gameObject.AddComponent<SliderValueChange>();
		etiqueta.mainSlider = Nuevo("deslizador", widgets).AddComponent<Slider>();
		etiqueta.multiplicador = 100;
		Imagen("progreso", widgets, null).gameObject.AddComponent<ProgressBar>();
		RPB cargador = Nuevo("cargador", widgets).AddComponent<RPB>();
		cargador.LoadingBar = Imagen("barra", cargador.gameObject, null).transform;
		cargador.Center = Nuevo("centro", cargador.gameObject).transform;
		cargador.TextIndicator = Texto("indicador", cargador.gameObject).transform;
		cargador.TextLoading = Texto("textoCargando", cargador.gameObject, "Cargando...").transform;
		// speed is private, so it is set by reflection to 25; if RPB has no such field, GetField
		// returns null and this line throws.
		typeof(RPB).GetField("speed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cargador, 25f);
		Imagen("destello", widgets, blanco).gameObject.AddComponent<alphaTrans>();
		// The component itself is not kept; Lista only gives the carousel a scroll of this type
		// with its full-screen viewport.
		Lista<PreventClickDrag>(Nuevo("carrusel", widgets));

		// 6: a framed area whose margins RectUtil logs while it is shown; 7: the place card.
		GameObject marco = menu.secciones[6] = Nuevo("marco", app, false);
		// Gives marco a fixed rect, (40, 300) sized 1000x1200.
		marco.GetComponent<RectTransform>().rect = new Rect(40, 300, 1000, 1200);
		marco.AddComponent<RectUtil>();
		gestionFichaProducto ficha = (menu.secciones[7] = Nuevo("ficha", app, false)).AddComponent<gestionFichaProducto>();
		ficha.fondo = Imagen("fondo", ficha.gameObject, blanco);
		ficha.nombre = Texto("nombreLugar", ficha.gameObject);
		ficha.descripcion = Texto("descripcionLugar", ficha.gameObject);
		ficha.categoria = Texto("categoriaLugar", ficha.gameObject);

		// Wakes every script under the root at once: Motor.Refrescar runs Awake on each, then
		// OnEnable on those whose object is active, which is only the news section among the
		// eight.
		app.SetActive(true);
		return new Escena { raiz = app };
	}

	/// <summary>
	/// SetParent refreshes the child at once, so a child made under an inactive parent, or made
	/// inactive itself, is not woken yet.
	/// </summary>
	static GameObject Nuevo(string nombre, GameObject padre, bool activo = true)
	{
		var go = new GameObject(nombre, activo);
		go.transform.SetParent(padre.transform);
		return go;
	}

	static Text Texto(string nombre, GameObject padre, string texto = "")
	{
		Text t = Nuevo(nombre, padre).AddComponent<Text>();
		t.text = texto;
		return t;
	}

	static Image Imagen(string nombre, GameObject padre, Sprite sprite)
	{
		Image i = Nuevo(nombre, padre).AddComponent<Image>();
		i.sprite = sprite;
		return i;
	}

	static InputField Campo(string nombre, GameObject padre)
	{
		return Nuevo(nombre, padre).AddComponent<InputField>();
	}

	/// <summary>A scroll list whose viewport is the whole screen.</summary>
	static T Lista<T>(GameObject go) where T : ScrollRect, new()
	{
		T scroll = go.AddComponent<T>();
		scroll.viewport = Nuevo("vista", go).GetComponent<RectTransform>();
		// The viewport covers the whole screen, from (0, 0) to (Screen.width, Screen.height).
		scroll.viewport.rect = new Rect(0, 0, Screen.width, Screen.height);
		return scroll;
	}

	/// <summary>The object of that name, name#n for the n-th in the scene's order.</summary>
	public GameObject Buscar(string nombre)
	{
		// "lugar#2" splits into "lugar" and "2" and gives the second object named "lugar" in
		// depth-first order, parents before children. A plain name gives the first; a non-number
		// after '#' makes int.Parse throw, and too few matches give null.
		string[] partes = nombre.Split('#');
		int n = partes.Length > 1 ? int.Parse(partes[1]) : 1;
		// Inactive objects are searched too, so hidden sections and row templates can be found.
		return raiz.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)
			.Where(g => g.name == partes[0]).Skip(n - 1).FirstOrDefault();
	}

	public void Correr(float segundos)
	{
		// The do-while always runs at least one frame, so Correr(0) is exactly one frame; the 10
		// ms pause between frames lets the clock move.
		float hasta = Time.time + segundos;
		do
		{
			Motor.Fotograma();
			Thread.Sleep(10);
		}
		while (Time.time < hasta);
	}

	/// <summary>Carries out one typed line; false on salir.</summary>
	public bool Ejecutar(string linea)
	{
		// Splitting into at most four parts keeps the rest of the line whole as the argument:
		// "pulsar lupa metodo a b" sends "a b".
		string[] p = linea.Trim().Split(new[] { ' ' }, 4);
		// Only pulsar and valor report a missing object; the other commands ignore their second
		// word.
		GameObject go = p.Length > 1 ? Buscar(p[1]) : null;
		if (p.Length > 1 && go == null && (p[0] == "pulsar" || p[0] == "valor"))
			Console.WriteLine("no object " + p[1]);
		else if (p[0] == "pulsar" && p.Length > 2)
			go.SendMessage(p[2], p.Length > 3 ? p[3] : null);
		else if (p[0] == "valor" && p.Length > 2)
			Valor(go, linea.Trim().Split(new[] { ' ' }, 3)[2]);
		else if (p[0] == "esperar" && p.Length > 1)
			Correr(float.Parse(p[1], CultureInfo.InvariantCulture));
		else if (p[0] == "pantalla")
			Console.Write(Pantalla());
		else if (p[0] == "salir")
			return false;
		else if (p[0].Length > 0)
			Console.WriteLine("pulsar <object> <method> [arg] | valor <object> <value> | esperar <seconds> | pantalla | salir");
		// A blank line, or "pulsar" with an object but no method, falls through here; a blank line
		// prints nothing.
		return true;
	}

	/// <summary>Typing or moving a control; Toggle and Slider raise onValueChanged.</summary>
	static void Valor(GameObject go, string valor)
	{
		// The first matching control wins, checked in this order; an object with none of the four
		// is left unchanged. bool.Parse accepts "true" or "False" in any case and throws on
		// anything else.
		if (go.GetComponent<InputField>() != null)
			go.GetComponent<InputField>().text = valor;
		else if (go.GetComponent<Toggle>() != null)
			go.GetComponent<Toggle>().isOn = bool.Parse(valor);
		else if (go.GetComponent<Slider>() != null)
			go.GetComponent<Slider>().value = float.Parse(valor, CultureInfo.InvariantCulture);
		else if (go.GetComponent<Text>() != null)
			go.GetComponent<Text>().text = valor;
	}

	/// <summary>Each active object, indented, with its texts, toggle state, image fill and sprite size.</summary>
	public string Pantalla()
	{
		var sb = new StringBuilder();
		Pintar(raiz, 0, sb);
		return sb.ToString();
	}

	static void Pintar(GameObject go, int nivel, StringBuilder sb)
	{
		// An inactive object is skipped with its whole subtree, as in the scene.
		if (!go.activeInHierarchy)
			return;
		// Each level indents by two spaces, then the object's name, followed by one part per
		// recognised component in the order they were added.
		var partes = new List<string> { new string(' ', nivel * 2) + go.name };
		foreach (Component c in go.GetComponents<Component>())
		{
			// Newlines in Text are written as \n so that each object stays on one line; TMP text
			// is printed unescaped.
			if (c is Text t)
				partes.Add("\"" + t.text.Replace("\n", "\\n") + "\"");
			else if (c is TMP_Text tmp)
				partes.Add("\"" + tmp.text + "\"");
			else if (c is InputField f)
				partes.Add("[" + f.text + "]");
			else if (c is Toggle tg)
				partes.Add(tg.isOn ? "(on)" : "(off)");
			else if (c is Slider s)
				partes.Add("value " + s.value);
			else if (c is Button b && !b.interactable)
				partes.Add("(disabled)");
			else if (c is Image i && i.enabled)
				partes.Add("image fill " + i.fillAmount + " alpha " + i.color.a.ToString("0.00")
					+ (i.sprite != null ? " sprite " + i.sprite.rect.width + "x" + i.sprite.rect.height : ""));
		}
		sb.AppendLine(string.Join(" ", partes));
		foreach (Transform h in go.transform)
			Pintar(h.gameObject, nivel + 1, sb);
	}
}
