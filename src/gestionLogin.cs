using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The login form; saveDataFile keeps it for the next start, the password encrypted.
/// </summary>
public class gestionLogin : MonoBehaviour {

	public InputField usuario;
	public InputField password;
	public string ficheroDatos = "login.txt";

	public void saveDataFile()
	{
		SimpleDictionary datos = ScriptableObject.CreateInstance<SimpleDictionary>();
		datos.Set("login", "usuario", usuario.text);
		datos.Set("login", "password", encriptator.EncryptRJ256(password.text));
		datos.Save(Application.persistentDataPath + "/" + ficheroDatos);
	}
}
