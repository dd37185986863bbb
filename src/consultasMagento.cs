/*
 * Connects the app to two HTTP back ends and reports each result through a callback or a log. JSON
 * calls to the app server use blocking HttpWebRequest, while the middleware and PHP retargeting
 * calls use WWW inside coroutines. Login writes the shared statics tokenId and usuarioId, which
 * later requests read, so a successful loginUsuario must come before enviarFormularioUsuario or
 * rutinaEnviarPosicionUsuario. Failures reach callbacks as "-1" strings, and HTTP status codes are
 * taken from the WebException message text. cargarImagenes fills catalog thumbnails from a local
 * cache or by downloading them one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Firebase.Messaging;


/// <summary>
/// Callbacks are kept in the underscore fields until the request ends. If consultaProductos or
/// consultaObjetivo is called again before its coroutine finishes, the field is replaced and both
/// coroutines report to the newer callback.
/// </summary>
public class consultasMagento : MonoBehaviour{

	public static string urlZalmezoLogin 			= string.Empty;
	public static string urlZalmezoPrivacidad 		= string.Empty;
	public static string urlZalmezoNews 				= string.Empty;
	public static string urlZalmezoMagentoBase 		= string.Empty;
	public static string urlVisualSearch 			= string.Empty;

	public static string urlBaseMaps 		= "http://192.168.100.38/visionary/maps";

	/// <summary>
	/// The authenticate, register, users, sendForm and PHP retargeting paths are appended directly
	/// to this value, so it must end with a slash.
	/// </summary>
	public static string urlBase			= "https://app-server.example:8443/";

	/// <summary>
	/// The get-pois, get-poi-detail and send-user-positions paths are appended without a separator,
	/// so the trailing slash is needed.
	/// </summary>
	public static string urlBaseMiddleWare 	= "https://middleware.example/v1/";

	/// <summary>
	/// Sent as the apikey query parameter on each of the three middleware requests.
	/// </summary>
	private string apikeyMiddleWare 			= "YOUR_MIDDLEWARE_API_KEY";

	public static string sesionId 					= string.Empty;
	/// <summary>
	/// Set by recuperarDatosUsuario during login and sent as userid by rutinaEnviarPosicionUsuario.
	/// It stays empty until that lookup succeeds.
	/// </summary>
	public static string usuarioId 					= string.Empty;

	/// <summary>
	/// Holds id_token from a successful login and goes out as the Bearer header in
	/// enviarFormularioUsuario and recuperarDatosUsuario.
	/// </summary>
	public static string tokenId 					= string.Empty;

	public static string emailId 					= string.Empty;

	/// <summary>
	/// Assigned in Awake; if several instances exist, the last one to awaken is the one kept.
	/// </summary>
	public static consultasMagento instance;

	public static string id_categoria_Ofertas2c 	= "7941";
	public static string categoria_Ofertas2c 		= "Ofertas2c";

	public string urlLogOut 						= string.Empty;
	public string urlLogIn 							= string.Empty;


	/// <summary>
	/// Invoked once per login attempt and then set to null on both the success and the failure
	/// path.
	/// </summary>
	private Action<string, string, bool> _onLoginUsuario;
	private Action<string, string, string> _onCrearUsuario;
	/// <summary>
	/// Kept after a successful response and set to null only after a failed one.
	/// </summary>
	private Action<string> _onRealizarConsultaProductos, _onRealizarConsultaObjetivos;
	private Action<int> _onRealizarPreconsultas;

	/// <summary>
	/// usuario and contrasenya are joined with a colon to form the Basic authorization value for
	/// both PHP retargeting requests.
	/// </summary>
	public string usuario 							= "user";
	private string contrasenya 						= "pwd";
	/// <summary>
	/// Joins three values into one form field, e.g. "12", "34" and "home" become "12$$$34$$$home".
	/// </summary>
	private string separador 						= "$$$";

	private bool 	uservalidLogin;

	SimpleDictionary 	d;


	/// <summary>
	/// Appended unchanged as the radius parameter of get-pois.
	/// </summary>
	public 	string radioBusqueda 					= "300";


	/// <summary>
	/// These fields hold the arguments of the last loginUsuario or crearUsuario call, because the
	/// PostForm methods take no parameters and read them from here.
	/// </summary>
	private string 		userLogin 					= string.Empty;
	private string 		userPassword 				= string.Empty;
	private string 		nombreUsuario 				= string.Empty;
	private string 		nombre 						= string.Empty;
	private string 		apellidos 					= string.Empty;


	/// <summary>
	/// Sets the static instance that other components use to reach this object, and creates the
	/// SimpleDictionary held in d.
	/// </summary>
	void Awake()
	{
		instance = this;
		d = ScriptableObject.CreateInstance<SimpleDictionary> ();
	}

	/// <summary>
	/// Removes every character outside 0x20 to 0x7F, so tabs, newlines and non-ASCII letters are
	/// dropped, e.g. "año\n" becomes "ao".
	/// </summary>
	public string StripControlChars(string s)
	{
		return Regex.Replace (s, @"[^\x20-\x7F]", "");
	}

	/// <summary>
	/// The request runs synchronously, so the callback fires before this method returns: (tokenId,
	/// usuarioId, true) on success or ("-1", "-2", false) after any WebException.
	/// </summary>
	public void loginUsuario (string userLogin, string userPassword, bool validLogin, Action<string, string, bool> onLoginUsuario ) {
	
		Debug.Log ("consultas  --> loginUsuario: "+userLogin+" validLogin: "+validLogin);

		this.userLogin = userLogin;
		this.userPassword = userPassword;
		uservalidLogin = validLogin;


		_onLoginUsuario = onLoginUsuario;
		PostForm_LoginUsuario ();
	}

	/// <summary>
	/// userLogin is sent as the email field and nombreUsuario as the login field. The callback
	/// fires synchronously, like the login callback.
	/// </summary>
	public void crearUsuario (string userLogin, string userPassword, 
		string nombreUsuario, string nombre, string apellidos, 
		Action<string, string,string> onCrearUsuario ) {

		Debug.Log ("crearUsuario --> "+userLogin);
		
		this.userLogin = userLogin;
		this.userPassword = userPassword;
		this.nombreUsuario = nombreUsuario;
		this.nombre = nombre;
		this.apellidos = apellidos;
		
		_onCrearUsuario = onCrearUsuario;
		PostForm_CrearUsuario ();
	}

	/// <summary>
	/// Hands off to rutinaConsultaPois, which passes the callback the middleware's response text,
	/// or "-1" on error.
	/// </summary>
	public void consultaProductos( string categoriaId, Action<string> onRealizarConsulta )
	{
		_onRealizarConsultaProductos = onRealizarConsulta;
		StartCoroutine (rutinaConsultaPois());
	}

	/// <summary>
	/// The callback receives the detail text for IdObjetivo, or "-1" if the request fails.
	/// </summary>
	public void consultaObjetivo( string IdObjetivo, Action<string> onRealizarConsulta )
	{
		_onRealizarConsultaObjetivos = onRealizarConsulta;
		StartCoroutine (rutinaConsultaObjetivo(IdObjetivo));
	}

	/// <summary>
	/// The callback goes straight to the coroutine rather than into a field, so overlapping calls
	/// do not replace each other's callback.
	/// </summary>
	public void consultarRetargeting (string customer_id, Action<string> onRealizarConsulta) {
		StartCoroutine (rutinaConsultaProductosRetargeting (customer_id, onRealizarConsulta));
	}

	/// <summary>
	/// rutinaObtenerUrls is not an iterator method, so its body, which reports false, runs during
	/// the StartCoroutine call itself.
	/// </summary>
	public void ObtenerUrls( Action<bool> onObtenerUrls ){
		StartCoroutine ("rutinaObtenerUrls", onObtenerUrls);
	}

	IEnumerator rutinaObtenerUrls( Action<bool> onObtenerUrls ) {
		if (onObtenerUrls != null) {
			onObtenerUrls (false);
		}
		return null;

	}

	/// <summary>
	/// Blocks the calling thread for up to 10 seconds while it posts the credentials to
	/// api/authenticate. On success it stores the token, looks up the user id, then calls back.
	/// </summary>
	private void PostForm_LoginUsuario()
	{
		string url = urlBase + "api/authenticate";
		// This callback applies to every HttpWebRequest in the process, not only to this one.
		ServicePointManager.ServerCertificateValidationCallback = TrustCertificate;
		HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
		request.ContentType = "application/json";
		request.Method = "POST";
		request.Timeout = 10000;

		// MiniJSON.Json.Serialize returns each string quoted and escaped, so a quote inside the
		// password does not break the body.
		string ourPostData = "{\"username\":"+MiniJSON.Json.Serialize(userLogin) + ",\"password\":" + MiniJSON.Json.Serialize(userPassword) + "} ";
		Debug.Log ("ourPostData 2 username: "+userLogin);
		try {
			using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
				sw.Write(ourPostData);

			using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
			{
				using (Stream stream = response.GetResponseStream())
				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					string result = reader.ReadToEnd ();

					var resDic = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;

					string id_token = resDic["id_token"].ToString();


					Debug.Log ("<color=green> id_token received</color>");

					tokenId = id_token;

					MonoBehaviour.print(" Ok !!!, logged in as: " + userLogin );
					uservalidLogin = true;
	
					// Runs before the callback so that the callback gets the id this lookup
					// stores. If the lookup fails, it shows its own dialog and usuarioId keeps its
					// earlier value.
					recuperarDatosUsuario(userLogin, tokenId);


					_onLoginUsuario(tokenId, usuarioId, true);
					_onLoginUsuario = null;


				}
			}

		}
		catch(WebException e)
		{
			// An exception with an inner exception, and separately a trust failure, each get a
			// dialog showing the raw exception before the status handling below.
			if (e != null && e.InnerException != null) {
				// Write details about the inner exception.
				gestionMenu.instance.mostarMensaje ("ERROR Code: "+e, e.Status.ToString (), gestionMenu.instance.CloseErrorDialog);

			}
			if (e.Status == WebExceptionStatus.TrustFailure) {
				// Write details about the exception.
				gestionMenu.instance.mostarMensaje ("ERROR Code: "+e, e.Status.ToString (), gestionMenu.instance.CloseErrorDialog);
			}
			// When no HTTP response arrived (timeout, DNS or TLS failure), resp is null, the read
			// throws, and the empty catch skips the status dialogs. The callback below still
			// fires.
			try{

				var resp = e.Response as HttpWebResponse;


				var respStream = resp.GetResponseStream();
				var reader2 = new StreamReader(respStream, Encoding.UTF8);
				string result2 = reader2.ReadToEnd ();
				resp.Close();

				Debug.Log ("ERROR Message: "+e.Message);

				int posAbreParentesis;
				int posCierraParentesis;
				// The code is the three characters after the first "(" of the message. For "The
				// remote server returned an error: (401) Unauthorized." this gives codigo "401"
				// and descripcion " Unauthorized.", with a leading space.
				posAbreParentesis 	= e.Message.IndexOf("(");
				posCierraParentesis = e.Message.IndexOf(")");

				string codigo 	= e.Message.Substring(posAbreParentesis+1,3);
				string descripcion 		= e.Message.Substring(posCierraParentesis+1,e.Message.Length-(posCierraParentesis+1));




				Debug.Log ("ERROR Code: "+codigo);
				Debug.Log ("ERROR Descrip: "+descripcion);


				if (codigo.Equals("400"))
				{
					Debug.Log ("ERROR DE FORMATO DE DATOS...");
					gestionMenu.instance.mostarMensaje ("ERROR Code: "+codigo, descripcion+"\n"+result2, gestionMenu.instance.CloseErrorDialog);
				}

				if (codigo.Equals("401"))
				{
					Debug.Log ("ERROR DE AUTENTIFICACION...Result: "+result2);

					string errortxt = string.Empty;

					// The leading space matches descripcion as it is cut from the message.
					if( descripcion.Equals(" Unauthorized.")){
						errortxt = languages.getTextByID("Unauthorized");
					}
						

					// Checked after the localized text and overrides it. If neither condition
					// matches, the dialog shows empty text.
					if( result2.Contains("Bad credentials")){ 
						errortxt = "Usuario o contraseña incorrectos"; 
					
					}

						
					gestionMenu.instance.mostarMensaje ("ERROR Code: "+codigo,errortxt, gestionMenu.instance.CloseErrorDialog);

				}

				if (codigo.Equals("500"))
				{
					Debug.Log ("ERROR INTERNO...Result: "+result2);
					gestionMenu.instance.mostarMensaje ("ERROR Code: "+codigo, descripcion+"\n"+result2, gestionMenu.instance.CloseErrorDialog);

				}


			}catch{
				
			}

			// Reached for every WebException, whether or not a dialog was shown above.
			_onLoginUsuario.Invoke("-1", "-2", false);
			_onLoginUsuario = null;
		}

	}

	private static bool TrustCertificate(object sender, X509Certificate x509Certificate, X509Chain x509Chain, SslPolicyErrors sslPolicyErrors)
	{
		// only certificates that pass the platform's chain and host-name validation are accepted
		return sslPolicyErrors == SslPolicyErrors.None;
	}

	/// <summary>
	/// Posts the registration to api/register. No Timeout is set, so HttpWebRequest's default of
	/// 100 seconds applies, and the calling thread blocks meanwhile.
	/// </summary>
	private void PostForm_CrearUsuario()
	{
		string url = urlBase + "api/register";

		 ServicePointManager.ServerCertificateValidationCallback = TrustCertificate;
		HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
		request.ContentType = "application/json";
		request.Method = "POST";

		// langKey is fixed to "en". The other values pass through MiniJSON so that they are
		// escaped.
		string ourPostData = 	"{\"login\":"+MiniJSON.Json.Serialize(nombreUsuario)+",\"fistName\":"+MiniJSON.Json.Serialize(nombre)+",\"lastName\":"+MiniJSON.Json.Serialize(apellidos)+",\"password\":"+MiniJSON.Json.Serialize(userPassword)+",\"email\":"+MiniJSON.Json.Serialize(userLogin)+",\"langKey\":\"en\"} ";

		Debug.Log ("ourPostData 1 login: "+nombreUsuario+" email: "+userLogin);
		try {
			using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
				sw.Write(ourPostData);

			using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
			{
				using (Stream stream = response.GetResponseStream())
				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					string result = reader.ReadToEnd ();

					Debug.Log ("StatusCode: "+response.StatusCode);
					Debug.Log ("StatusDescription: "+response.StatusDescription);

					// The callback gets the lengths rather than the values, e.g. login "ana" and
					// password "secret1" give "3", "7" and "". A confirmation popup follows.
					_onCrearUsuario(nombreUsuario.Length.ToString(), userPassword.Length.ToString(), string.Empty);
					_onCrearUsuario = null;

					gestionMenu.instance.mostarMensaje (languages.getTextByID ("tituloPopUpCrearUsuario"), languages.getTextByID ("mensajePopUpCrearUsuario"), gestionMenu.instance.CloseErrorDialog);


				}
			}

		}
		catch(WebException e)
		{
			// The body is read only when an HTTP response exists; otherwise result2 stays empty in
			// the dialogs.
			var resp = e.Response as HttpWebResponse;

			string result2 = string.Empty;
			if (resp != null) {
				var respStream = resp.GetResponseStream();
				var reader2 = new StreamReader(respStream, Encoding.UTF8);
				result2 = reader2.ReadToEnd ();
				resp.Close();
			}


			Debug.Log ("ERROR Message: "+e.Message);

			int posAbreParentesis;
			int posCierraParentesis;
			posAbreParentesis 	= e.Message.IndexOf("(");
			posCierraParentesis = e.Message.IndexOf(")");

			string codigo 	= e.Message.Substring(posAbreParentesis+1,3);
			string descripcion 		= e.Message.Substring(posCierraParentesis+1,e.Message.Length-(posCierraParentesis+1));




			Debug.Log ("ERROR Code: "+codigo);
			Debug.Log ("ERROR Descrip: "+descripcion);


			if (codigo.Equals("400"))
			{
				Debug.Log ("ERROR DE FORMATO DE DATOS...");

				gestionMenu.instance.mostarMensaje ("ERROR Code: "+codigo, descripcion+"\n"+result2, gestionMenu.instance.CloseErrorDialog);
			}

			if (codigo.Equals("401"))
			{
				Debug.Log ("ERROR DE AUTENTIFICACION...");
				gestionMenu.instance.mostarMensaje ("ERROR Code: "+codigo, descripcion+"\n"+result2, gestionMenu.instance.CloseErrorDialog);

			}

			// Called after any dialog, with "-1", "-6" and the parsed code and description.
			_onCrearUsuario.Invoke( "-1", "-6", "ERROR Code: "+codigo+" Descrip: "+descripcion );


		}
	}


	/// <summary>
	/// Marks the catalog as updating, waits for a GPS fix, then requests points around the current
	/// position within radioBusqueda.
	/// </summary>
	public IEnumerator rutinaConsultaPois()
	{
		gestionCatalogo.instance.actualizandoDatos = true;
		// This wait has no time limit and re-checks every 0.1 seconds.
		while (gps.instance.positionOk==false) { 
			yield return new WaitForSeconds (0.1f);
			MonoBehaviour.print ("WAITING GPS Position...");
		}

		string url = urlBaseMiddleWare+"get-pois?apikey="+ apikeyMiddleWare+ "&location="+gps.instance.getCurrentPos() +"&radius="+radioBusqueda;

		Debug.Log ("<color=orange> urlBaseMiddleWare "+url+"</color>");

		WWW www = new WWW(url);
		// Yielding the WWW object resumes the coroutine only once the request has finished or
		// failed.
		yield return www;

		float timer = 0.0f;
		bool failed = false;
		float timeOut = 2;

		while (www.isDone == false) {
			
			if (timer > timeOut) {
				Debug.LogError("timeout...");
				failed = true; 
				break; 
			} 

			timer += Time.deltaTime;
			yield return null;

		}

		if(failed){
			www.Dispose();
		}

		if (www.error == null) {
			if (_onRealizarConsultaProductos != null) {
				_onRealizarConsultaProductos.Invoke (www.text);
			}
		}
		else {
			_onRealizarConsultaProductos.Invoke( "-1" );
			_onRealizarConsultaProductos = null;
			Debug.LogError (" <color=red> " +www.error+" "+url + "</color>");
		}
	}

	/// <summary>
	/// The coroutine part only waits for GPS. The POST that follows blocks the main thread for up
	/// to 10 seconds.
	/// </summary>
	public IEnumerator rutinaEnviarPosicionUsuario(double velocidad)
	{
		Debug.Log ("rutinaEnviarPosicionUsuario... ");

		while (gps.instance.positionOk==false) { 
			yield return new WaitForSeconds (0.1f);
			MonoBehaviour.print ("WAITING GPS Position...");
		}

		string url = urlBaseMiddleWare+"send-user-positions?apikey="+ apikeyMiddleWare;
		ServicePointManager.ServerCertificateValidationCallback = TrustCertificate;
		HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
		request.ContentType = "application/json";
		request.Method = "POST";
		request.Timeout = 10000;



		// velocidad is converted with the current culture, so 3.5 becomes "3,5" where the decimal
		// separator is a comma. positiontime is UTC with milliseconds and a literal Z.
		string ourPostData = "{\"userid\":\""+usuarioId + "\",\"location\":\"" + gps.instance.getCurrentPos() + 
			"\",\"speed\":\"" + velocidad + 
			"\",\"positiontime\":\"" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") +
			"\"} ";

		try {
			using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
				sw.Write(ourPostData);
			// The response body is ignored; closing it releases the connection.
			request.GetResponse().Close();
		}
		catch(WebException e)
		{
			// Codes are only logged here; no dialog or callback follows.
			if (e.Response != null)
				e.Response.Close();
			Debug.Log ("ERROR Message: "+e.Message);

			int posAbreParentesis;
			int posCierraParentesis;
			posAbreParentesis 	= e.Message.IndexOf("(");
			posCierraParentesis = e.Message.IndexOf(")");

			string codigo 	= e.Message.Substring(posAbreParentesis+1,3);
			string descripcion 		= e.Message.Substring(posCierraParentesis+1,e.Message.Length-(posCierraParentesis+1));




			Debug.Log ("ERROR Code: "+codigo);
			Debug.Log ("ERROR Descrip: "+descripcion);


			if (codigo.Equals("400"))
			{
				Debug.Log ("ERROR DE FORMATO DE DATOS...");
			}

			if (codigo.Equals("401"))
			{
				Debug.Log ("ERROR DE AUTENTIFICACION...");

			}




		}
	}

	/// <summary>
	/// Fetches the detail text for one point by id from the middleware.
	/// </summary>
	IEnumerator rutinaConsultaObjetivo( string id)
	{
		Debug.Log ("rutinaConsultaObjetivo: "+id);

		string url = urlBaseMiddleWare+"get-poi-detail?apikey="+ apikeyMiddleWare+ "&id="+id;
		WWW www = new WWW (url);
		yield return www;


		if (www.error == null) {
			if (_onRealizarConsultaObjetivos != null) {
				_onRealizarConsultaObjetivos.Invoke (www.text);
			}
		}
		else {
			_onRealizarConsultaObjetivos.Invoke( "-1" );
			_onRealizarConsultaObjetivos = null;
			Debug.Log (www.error);
		}
	}

	/// <summary>
	/// Sends a blocking GET for api/users/{username} with the bearer token and stores the returned
	/// id in usuarioId. The email is only logged.
	/// </summary>
	private void  recuperarDatosUsuario (string username, string token)
	{
		Debug.Log ("recuperarDatosUsuario: "+username);

		string url = urlBase + "api/users/"+username;

		ServicePointManager.ServerCertificateValidationCallback = TrustCertificate;
		HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
		request.ContentType = "application/json";
		request.Method = "GET";
		request.Headers["Authorization"] = "Bearer " + token;

		try
		{
			using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
			{
				using (Stream stream = response.GetResponseStream())
				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					string result = reader.ReadToEnd ();

					var resDic = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;

					// ToString turns a numeric JSON id into text, e.g. 42 becomes "42".
					string id_user = resDic["id"].ToString();
					Debug.Log ("<color=green> id_user: " + id_user + "</color>");

					usuarioId = id_user;

					string email_user = resDic["email"].ToString();
					Debug.Log ("<color=green> id_email: " + email_user + "</color>");
				}
			}
		}
		catch (WebException e)
		{
			var resp = e.Response as HttpWebResponse;
			string result2 = string.Empty;
			if (resp != null) {
				var respStream = resp.GetResponseStream();
				var reader2 = new StreamReader(respStream, Encoding.UTF8);
				result2 = reader2.ReadToEnd ();
				resp.Close();
			}

			Debug.Log ("ERROR Message: "+e.Message);

			int posAbreParentesis;
			int posCierraParentesis;
			posAbreParentesis 	= e.Message.IndexOf("(");
			posCierraParentesis = e.Message.IndexOf(")");

			string codigo 	= e.Message.Substring(posAbreParentesis+1,3);
			string descripcion 		= e.Message.Substring(posCierraParentesis+1,e.Message.Length-(posCierraParentesis+1));


			Debug.Log ("ERROR Code: "+codigo);
			Debug.Log ("ERROR Descrip: "+descripcion);

			if (codigo.Equals("400"))
			{
				Debug.Log ("ERROR DE FORMATO DE DATOS...");

			}
			if (codigo.Equals("401"))
			{
				Debug.Log ("ERROR DE AUTENTIFICACION...");
			}

			// Shown for every WebException from this lookup, regardless of the parsed code.
			gestionMenu.instance.mostarMensaje ("ERROR User Code: "+codigo, descripcion+"\n"+result2, gestionMenu.instance.CloseErrorDialog);

		}
	}

	/// <summary>
	/// Posts one retargeting record as the single form field "field", using Basic authorization.
	/// Errors are only logged and no result is returned.
	/// </summary>
	public IEnumerator rutinaMandarRetargeting(string _customer_id, string _product_id, string _origin)
	{
		WWWForm form = new WWWForm ();
		string _field = _customer_id+separador+_product_id+separador+_origin;
		form.AddField ("field", _field);

		// The form's own headers are kept and Authorization is added to them.
		Dictionary<string,string> headers = form.headers;
		byte[] data = form.data;

		string secretKey = usuario+":"+contrasenya;

		// Encoding.ASCII replaces any non-ASCII character in the credentials with "?" before
		// Base64 encoding.
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(secretKey));

		WWW www = new WWW (urlBase+"addRetargeting.php", data, headers);


		yield return www;
		if (www.error != null)
		{
			Debug.LogError(www.error);
		}
	}

	/// <summary>
	/// Posts the user id to getRetargeting.php with the same Basic authorization. The callback gets
	/// the response text, or "-1" on error.
	/// </summary>
	IEnumerator rutinaConsultaProductosRetargeting(string id_usuario, Action<string> onRealizarConsulta)
	{

		WWWForm form = new WWWForm ();
		form.AddField ("field", id_usuario);

		Dictionary<string,string> headers = form.headers;
		byte[] data = form.data;

		string secretKey = usuario+":"+contrasenya;

		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(secretKey));

		WWW www = new WWW (urlBase+"getRetargeting.php", data, headers);

		yield return www;
		if (www.error == null)
		{
			Debug.Log(www.text);

			if (onRealizarConsulta != null) {
				onRealizarConsulta.Invoke (www.text);
			}
		}
		else {
			Debug.Log(www.error);
			onRealizarConsulta.Invoke("-1");
		}
	}


	/// <summary>
	/// Set false before each download and true by the download callback; this is what lets
	/// cargarImagenes wait.
	/// </summary>
	bool continuar;

	public void continuarOK(){
		continuar 	= true;
	}

	/// <summary>
	/// Walks the catalog products in order. Each thumbnail is loaded from cache or downloaded, and
	/// the walk waits frame by frame for each download, so at most one download runs at a time.
	/// </summary>
	public IEnumerator cargarImagenes() {


		foreach (cProducto p in gestionCatalogo.instance.productos) { 


			if (p.url_thumbnail != null) {
				string fileName 			= cacheData.instance.getImageNameByUrl (p.url_thumbnail, 0, 0);
				p.item.GetComponent<catalogoItem>().imageFilename = fileName;

				if (cacheData.instance.isFileInLocal (fileName)) {
					cacheData.instance.loadPNG (fileName);

				} else {
					// Must be reset before the download starts, or a true left from the previous
					// image would end the wait at once.
					continuar  		= false;
					cacheData.instance.downloadImage (p.url_thumbnail, () => {
						continuarOK();
					},0,true);	
					while (!continuar)
						yield return new WaitForEndOfFrame ();
				}

			} else {
				// Products without a thumbnail URL get their image object hidden instead.
				p.item.GetComponent<catalogoItem> ().Imagen.gameObject.SetActive(false);
			}


		}
		yield return new WaitForEndOfFrame();
	}


	/// <summary>
	/// Posts the questionnaire answers to api/sendForm with the current token, blocking the caller.
	/// The result and any errors are only logged.
	/// </summary>
	public void enviarFormularioUsuario(string id_usuario, string rangImprovise, string rangShareInSocialNetworks, string rangUnknownThings, string travelReason, string travelType) {

		Debug.Log ("enviarFormularioUsuario: "+id_usuario);

		string url = urlBase + "api/sendForm";

		ServicePointManager.ServerCertificateValidationCallback = TrustCertificate;
		HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
		request.ContentType = "application/json";
		request.Method = "POST";

		// The category counters are always zero. travelReason becomes a one-element array, e.g.
		// "work" becomes ["work"].
		string ourPostData = "{\"category\":{\"eventos\":0,\"idiomas\":0,\"lugares\":0,\"naturaleza\":0},\"id\":"+MiniJSON.Json.Serialize(id_usuario)+",\"motivation\":{\"rangImprovise\":"+MiniJSON.Json.Serialize(rangImprovise)+",\"rangShareInSocialNetworks\":"+MiniJSON.Json.Serialize(rangShareInSocialNetworks)+",\"rangUnknownThings\":"+MiniJSON.Json.Serialize(rangUnknownThings)+",\"travelReason\":["+MiniJSON.Json.Serialize(travelReason)+"],\"travelType\":"+MiniJSON.Json.Serialize(travelType)+"}} ";

		Debug.Log ("Body:  "+ourPostData);


		// Must be set before GetRequestStream, because HttpWebRequest rejects header changes once
		// writing has begun.
		request.Headers["Authorization"] = "Bearer " + tokenId;
		try {
			using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
				sw.Write(ourPostData);
			
			using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
			{
				using (Stream stream = response.GetResponseStream())
				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					string result = reader.ReadToEnd ();


					Debug.Log ("StatusCode: "+response.StatusCode);
					Debug.Log ("StatusDescription: "+response.StatusDescription);
					Debug.Log ("result: "+result);
				}
			}
		}
		catch(WebException e)
		{
			if (e.Response != null)
				e.Response.Close();
			Debug.Log ("ERROR Message: "+e.Message);

			int posAbreParentesis;
			int posCierraParentesis;
			posAbreParentesis 	= e.Message.IndexOf("(");
			posCierraParentesis = e.Message.IndexOf(")");

			string codigo 	= e.Message.Substring(posAbreParentesis+1,3);
			string descripcion 		= e.Message.Substring(posCierraParentesis+1,e.Message.Length-(posCierraParentesis+1));




			Debug.Log ("ERROR Code: "+codigo);
			Debug.Log ("ERROR Descrip: "+descripcion);


			if (codigo.Equals("400"))
			{
				Debug.Log ("ERROR DE FORMATO DE DATOS...");

			}

			if (codigo.Equals("401"))
			{
				Debug.Log ("ERROR DE AUTENTIFICACION...");

			}


		}
			
	}

}
