/*
 * Tests the account panel, sign-up, login and the consultasMagento calls against the stub server.
 * Most steps are typed as text commands through Teclear, such as "pulsar menu mostrarSeccion 4".
 * Results are read back from scene controls found by name, the login file under
 * persistentDataPath, the recorded analytics hits, the printed log and the lists the server keeps.
 * Work that ends in the background is awaited with Hasta on a condition before asserting.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 9 to 16: the account panel, login and the app-server calls.
public class CuentaTests : Escenario
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own login: "u" and the
	/// first 8 hex digits of a fresh GUID. The stub server refuses a login or email it already
	/// holds.
	/// </summary>
	readonly string login = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
	readonly consultasMagento consultas = consultasMagento.instance;

	/// <summary>
	/// The confirmation is passed apart from the password so a test can make them differ.
	/// </summary>
	void AbrirPanel(string email, string clave, string confirmacion)
	{
		Teclear("pulsar menu mostrarSeccion 4", "valor privacidad true", "valor nombreUsuario " + login,
			"valor email " + email, "valor contrasena " + clave, "valor confirmacion " + confirmacion);
	}

	/// <summary>
	/// Registers directly, bypassing the panel, and ignores the callback. Later logins use
	/// "cla\"ve1", so the passwords must match.
	/// </summary>
	void Registrar()
	{
		consultas.crearUsuario(login + "@example.com", "cla\"ve1", login, "Ana", "Ruiz", (a, b, c) => { });
	}

	[Fact]
	public void CrearCuentaRegistraGuardaElLoginYCierraElPanel()
	{
		Teclear("pulsar menu mostrarSeccion 4");
		Assert.False(En<Button>("botonCrearCuenta").interactable);
		AbrirPanel(login + "@example.com", "cla\"ve1", "cla\"ve1");
		Assert.True(En<Button>("botonCrearCuenta").interactable);
		Teclear("pulsar crearUsuario onCrearCuenta");
		Assert.False(escena.Buscar("crearUsuario").activeSelf);
		Assert.Equal("Cuenta creada", En<Text>("tituloDialogo").text);
		// The file must hold three lines: the marker "login", the user, and the encrypted
		// password. This only works if EncryptRJ256 gives the same output for the same input.
		Assert.Equal(new[] { "login", "usuario=" + login, "password=" + encriptator.EncryptRJ256("cla\"ve1") },
			File.ReadAllLines(Application.persistentDataPath + "/login.txt"));
		Assert.Equal(new[] { "screen crear usuario", "event crear usuario/click crear cuenta/" }, En<GoogleAnalyticsV3>("sistema").hits);
	}

	[Fact]
	public void CrearCuentaRechazaEmailMaloClavesDistintasYLoginOcupado()
	{
		AbrirPanel("no-es-un-email", "clave1", "clave1");
		Teclear("pulsar crearUsuario onCrearCuenta");
		Assert.Equal("El email no es válido", En<Text>("feedback").text);
		AbrirPanel(login + "@example.com", "clave1", "clave2");
		Teclear("pulsar crearUsuario onCrearCuenta");
		Assert.Equal("Las contraseñas no coinciden", En<Text>("feedback").text);

		// The login is now taken, so a new email with the same login still gets 400 from the stub
		// server. The panel stays open, and the server's body is shown in the dialog.
		Registrar();
		AbrirPanel("otro" + login + "@example.com", "clave1", "clave1");
		Teclear("pulsar crearUsuario onCrearCuenta");
		Assert.True(escena.Buscar("crearUsuario").activeSelf);
		Assert.Equal("ERROR Code: 400 Descrip:  Bad Request.", En<Text>("feedback").text);
		Assert.Contains("already used", En<Text>("textoDialogo").text);
	}

	[Fact]
	public void RedesSocialesSinComprobacionesVolverPoliticaYCompletar()
	{
		Teclear("pulsar menu mostrarSeccion 4");
		escena.Correr(0);
		// The email has no "@" and is accepted all the same.
		En<gestionCrearUsuario>("crearUsuario").registrarConRedesSociales("sin-arroba", "1", login, "Ana", "Ruiz");
		Assert.Contains("OK CrearUsuario", log);
		Assert.Equal(new[] { "login", "usuario=" + login, "password=" + encriptator.EncryptRJ256("1") },
			File.ReadAllLines(Application.persistentDataPath + "/login.txt"));
		Teclear("pulsar menu mostrarSeccion 4", "pulsar crearUsuario onCompletarVerPolitica", "pulsar crearUsuario onCompletarRegistroZalmezo",
			"pulsar crearUsuario onVolverLogin");
		// OpenURL in the stub only prints the address, so the log is searched.
		Assert.Contains("Application.OpenURL: http://www.privacy-policy.example/policy.html", log);
		Assert.Contains("Application.OpenURL: " + servidor.baseUrl + "login", log);
		Assert.False(escena.Buscar("crearUsuario").activeSelf);
		// Only event hits are compared; the screen hits are filtered out.
		Assert.Equal(new[] { "event crear usuario/click ver política privacidad/", "event crear usuario/click volver login/" },
			En<GoogleAnalyticsV3>("sistema").hits.Where(h => h.StartsWith("event")));
	}

	[Fact]
	public void LoginGuardaTokenEIdYConClaveMalaDevuelveMenosUno()
	{
		Registrar();
		string[] respuesta = null;
		consultas.loginUsuario(login, "mala", false, (t, id, ok) => respuesta = new[] { t, id, ok.ToString() });
		// A wrong password makes the server answer 401 "Bad credentials". The callback then gets
		// "-1", "-2" and false.
		Assert.Equal(new[] { "-1", "-2", "False" }, respuesta);
		Assert.Equal("ERROR Code: 401", En<Text>("tituloDialogo").text);
		Assert.Equal("Usuario o contraseña incorrectos", En<Text>("textoDialogo").text);

		consultas.loginUsuario(login, "cla\"ve1", false, (t, id, ok) => respuesta = new[] { t, id, ok.ToString() });
		Assert.Equal(new[] { consultasMagento.tokenId, consultasMagento.usuarioId, "True" }, respuesta);
		// The stub server issues Guid.ToString("N") as the token, which has 32 hex digits.
		Assert.Equal(32, consultasMagento.tokenId.Length);
		// The server numbers users from Count + 1, so any id starts at 1.
		Assert.True(int.Parse(consultasMagento.usuarioId) > 0);
	}

	[Fact]
	public void PosicionDelUsuarioLlegaAlServidor()
	{
		Teclear("pulsar sistema rutinaEnviarPosicionUsuario 7.25");
		// The position is sent in the background, so the test waits until the server holds one
		// carrying the typed speed.
		Hasta(() => Servidor(s => s.posiciones.Any(p => p.Contains("\"speed\":\"7.25\""))));
		string posicion = Servidor(s => s.posiciones.Last(p => p.Contains("\"speed\":\"7.25\"")));
		Assert.Contains("\"location\":\"40.4168,-3.7038\"", posicion);
		// Only the UTC date part of positiontime is checked.
		Assert.Contains("\"positiontime\":\"" + DateTime.UtcNow.ToString("yyyy-MM-dd"), posicion);
	}

	[Fact]
	public void FormularioLlegaConElTokenYSinLoginDa401()
	{
		consultas.enviarFormularioUsuario("sin-login", "1", "2", "3", "ocio", "solo");
		// With no token, the server answers 401 for every path under api/.
		Assert.Contains("ERROR Code: 401", log);
		Registrar();
		consultas.loginUsuario(login, "cla\"ve1", false, (t, id, ok) => { });
		consultas.enviarFormularioUsuario(consultasMagento.usuarioId, "1", "2", "3", "ocio", "solo");
		// The first score arrives as rangImprovise, and the reason arrives as a one-element
		// travelReason array.
		Assert.Contains("\"rangImprovise\":\"1\"", Servidor(s => s.formularios.Last()));
		Assert.Contains("\"travelReason\":[\"ocio\"]", Servidor(s => s.formularios.Last()));
		// The server printing this login shows the token was mapped back to the user who logged
		// in.
		Assert.Contains("formulario de " + login, log);
	}

	[Fact]
	public void RetargetingDevuelveLosRegistrosDelClienteOMenosUno()
	{
		consultas.StartCoroutine(consultas.rutinaMandarRetargeting(login, "p3", "App_Ofertas"));
		Hasta(() => Servidor(s => s.retargeting.Any(r => r[0] == login)));
		string respuesta = null;
		consultas.consultarRetargeting(login, r => respuesta = r);
		Hasta(() => respuesta != null);
		// JObject.ToString indents its output, which puts a space after each colon, so the match
		// includes it.
		Assert.Contains("\"product_id\": \"p3\"", respuesta);

		respuesta = null;
		// Nothing listens on port 1, so the request fails and the callback gets "-1".
		consultasMagento.urlBase = "http://127.0.0.1:1/";
		consultas.consultarRetargeting(login, r => respuesta = r);
		Hasta(() => respuesta != null);
		Assert.Equal("-1", respuesta);
	}

	[Fact]
	public void CargarImagenesDejaCadaMiniaturaEnLaCache()
	{
		Teclear("pulsar menu mostrarSeccion 2");
		// Waits for all three rows and for the update to end, so clearing the cache cannot race
		// the first image load.
		Hasta(() => Filas<catalogoItem>("lugares").Length == 3 && !gestionCatalogo.instance.actualizandoDatos);
		cacheData.instance.clearAllCache();
		Teclear("pulsar sistema cargarImagenes");
		string cache = cacheData.instance.completeCacheDir + "/";
		Hasta(() => new[] { "museo.png", "lugar.png", "logo.png" }.All(f => File.Exists(cache + f)));
		Assert.Equal(new[] { "museo.png", "lugar.png", "logo.png" }, Filas<catalogoItem>("lugares").Select(f => f.imageFilename));
	}

	[Fact]
	public void ObtenerUrlsDevuelveFalse()
	{
		bool? respuesta = null;
		consultas.ObtenerUrls(r => respuesta = r);
		// Assert.False fails on null, so this passes only if the callback already ran, with false,
		// before ObtenerUrls returned.
		Assert.False(respuesta);
	}
}
