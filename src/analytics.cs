using UnityEngine;

public class analytics : MonoBehaviour
{
    public static analytics instance;
    public GoogleAnalyticsV3 googleAnalytics;
	// Use this for initialization
	void Start ()
    {
        // GoogleAnalyticsV3 must be on this object. The session runs from Start until application
        // quit.
        googleAnalytics = gameObject.GetComponent<GoogleAnalyticsV3>();
        googleAnalytics.StartSession();
    }

    void Awake()
    {
        instance=this;

    }

	// Update is called once per frame
	void Update () {
	
	}

    void OnApplicationQuit()
    {
        googleAnalytics.StopSession();
    }

}
