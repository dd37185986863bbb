using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While loading, frameBloqeo covers the screen so that no tap gets through.
/// </summary>
public class gestionLoading : MonoBehaviour {

	public static gestionLoading instance;
	public Image frameBloqeo;

	void Awake()
	{
		instance = this;
	}

	public void show()
	{
		frameBloqeo.enabled = true;
	}

	public void hide()
	{
		frameBloqeo.enabled = false;
	}
}
