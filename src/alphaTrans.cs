using UnityEngine;
using UnityEngine.UI;

public class alphaTrans : MonoBehaviour {

	public bool brillar=true;
	public float duration = .25f;
	public float scale=.7f;

	private Image imagen;
	// Use this for initialization
	void Start () {
		imagen=GetComponent<Image>();
	}

	// Update is called once per frame
	void Update ()
	{
		if (brillar && imagen != null)
		{	
			// Alpha ramps from 0 to scale and back every 2 × duration seconds. With the defaults
			// it peaks at 0.7 every 0.5 s.
			float t = Mathf.PingPong(Time.time, duration) / duration;
			imagen.color = new Color(imagen.color.r, imagen.color.g, imagen.color.b, t * scale);
		}
	}
}
