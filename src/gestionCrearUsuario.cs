/*
 * Runs the account-creation form. It checks the email syntax and that both password fields match,
 * then sends the request; onValidarCrearUsuario handles the result, for social sign-up as well. On
 * success, it stores the session, saves the login through frameLogin and hides the form. The
 * create button starts disabled each time the form is enabled, and follows the privacy toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class gestionCrearUsuario : MonoBehaviour
{
	public static gestionCrearUsuario instance = null;

	public InputField nombreusuario;
	public InputField nombre;
	public InputField apellidos;

    public InputField usuario;
	public InputField password;
	public InputField password_confirmacion;
	public Button botonCrearCuenta;
	public Toggle togglePrivacidad;

	public Text feedback;
	public gestionLogin frameLogin;
	public Sprite texturaDeBlur;
	public string urlZalmezo = string.Empty;
	public string urlPrivacidad = "http://www.privacy-policy.example/policy.html";

	void Awake()
	{
		instance = this;
	}
	// Use this for initialization
	void Start()
	{
		// The registration page URL is taken from the static login URL when the form starts.
		urlZalmezo =  consultasMagento.urlZalmezoLogin ;
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Resetting here means the create button can only be re-enabled through toggle_privacidad.
	/// </summary>
	void OnEnable()
	{


		analytics.instance.googleAnalytics. LogScreen ("crear usuario");
		feedback.text = string.Empty;
		if (botonCrearCuenta != null)
		{
			botonCrearCuenta.interactable = false;
		}


		togglePrivacidad.isOn = false;
	}

	/// <summary>
	/// Exact, case-sensitive comparison; two empty fields count as a match.
	/// </summary>
	bool checkPasswords()
	{
		return password.text.Equals(password_confirmacion.text);
	}

	public void limpiarCampos()
	{
		usuario.text = string.Empty;
		password.text = string.Empty;
		password_confirmacion.text = string.Empty;
		nombreusuario.text = string.Empty;
		nombre.text = string.Empty;
		apellidos.text = string.Empty;
	}

	public void toggle_privacidad(bool valor)
	{
		if (botonCrearCuenta != null)
		{
			botonCrearCuenta.interactable = valor;
		}
	}

    /// <summary>
    /// Social login calls the service directly, without the email or password checks that
    /// onCrearCuenta makes. The user name and password go into the form, which the login is saved
    /// from.
    /// </summary>
    public void registrarConRedesSociales (string email, string password, string nombreusuario, string nombre, string apellidos)
    { 
        this.nombreusuario.text = nombreusuario;
        this.password.text = password;
        // No loading indicator is shown on this path, although onValidarCrearUsuario hides one
        // anyway.
        consultasMagento.instance.crearUsuario(email, password, nombreusuario, nombre, apellidos, onValidarCrearUsuario);
        
    }

	public void onCrearCuenta()
	{     
		feedback.text = string.Empty;

		// Checks run in order, and only the first failure is shown; no request is sent unless both
		// pass.
		if (!IsEmailSyntaxValid(usuario.text))
		{
			feedback.text = languages.getTextByID(ERROR_CREATE_USER.ERROR_USER_NO_VALIDO.ToString());
		}
		else if (!checkPasswords())
		{     
			feedback.text = languages.getTextByID(ERROR_CREATE_USER.ERROR_PASS_NO_COINCIDE.ToString());
		}
		else
		{    
			gestionLoading.instance.show();          
			consultasMagento.instance.crearUsuario(usuario.text, password.text, nombreusuario.text, nombre.text, apellidos.text, onValidarCrearUsuario);
		}
		// This event is logged on every click, whether or not validation passed. The email is not
		// sent to the analytics service.
		analytics.instance.googleAnalytics.LogEvent(
			new EventHitBuilder()
			.SetEventCategory("crear usuario")
			.SetEventAction("click crear cuenta")
		);
	}

	/// <summary>
	/// usuarioId carries the outcome: -2 means the user exists, -5 a weak password, and -6 shows
	/// the server's own text. Any other integer, including 0, counts as success. A non-numeric id
	/// is only logged, and feedback stays unchanged.
	/// </summary>
	public void onValidarCrearUsuario(string sesionId , string usuarioId, string errorCapturado)
	{
		gestionLoading.instance.hide();
		
		Debug.Log("**********************");
		Debug.Log("sesionId :" + (string.IsNullOrEmpty(sesionId) ? "(vacío)" : "(oculto)"));
		Debug.Log("usuarioId: " + usuarioId);
		Debug.Log("errorCapturado: " + errorCapturado);
		Debug.Log("**********************");

		int userId = 0;
		if (Int32.TryParse(usuarioId, out userId))
		{	
			if (userId == -2)
			{
				feedback.text = languages.getTextByID(ERROR_CREATE_USER.ERROR_USER_EXISTE.ToString());
			}
			else if (userId == -5)
			{		
				feedback.text = languages.getTextByID(ERROR_CREATE_USER.ERROR_PASS_INSUFICIENTE.ToString());
			}
			else if(userId == -6)
			{
				feedback.text = errorCapturado; 
			}
			else
			{
				Debug.Log("OK CrearUsuario");
				feedback.text = string.Empty;
				consultasMagento.sesionId = sesionId;
				consultasMagento.usuarioId = usuarioId;
				// The login form receives nombreusuario, not the email, together with the
				// password, and saveDataFile stores them.
				frameLogin.usuario.text = nombreusuario.text;
				frameLogin.password.text = password.text;
				frameLogin.saveDataFile();
				gameObject.SetActive(false);
			}
		}
		else
		{
			Debug.Log("EROROR CrearUsuario 2");
		}



	}


	public void onVolverLogin()
	{
		analytics.instance.googleAnalytics.LogEvent(
			new EventHitBuilder()
			.SetEventCategory("crear usuario")
			.SetEventAction("click volver login")
		);
		gameObject.SetActive(false);
	}

	public void onCompletarRegistroZalmezo()
	{
		Application.OpenURL(urlZalmezo);
	}

	public void onCompletarVerPolitica()
	{
		analytics.instance.googleAnalytics.LogEvent(
			new EventHitBuilder()
			.SetEventCategory("crear usuario")
			.SetEventAction("click ver política privacidad")
		);

		Application.OpenURL(urlPrivacidad);
	}

	private bool IsEmailSyntaxValid(string emailToValidate)
	{
		return System.Text.RegularExpressions.Regex.IsMatch(emailToValidate,
					  @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
					  @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
					  @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
	}
}
