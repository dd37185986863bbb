using UnityEngine;
using System.Globalization;

/// <summary>
/// The device position from the location service; positionOk is true once the service runs.
/// </summary>
public class gps : MonoBehaviour {

	public static gps instance;
	public bool positionOk = false;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		Input.location.Start();
	}

	void Update()
	{
		positionOk = Input.location.status == LocationServiceStatus.Running;
	}

	public float getCurrentLat()
	{
		return Input.location.lastData.latitude;
	}

	public float getCurrentLon()
	{
		return Input.location.lastData.longitude;
	}

	/// <summary>
	/// "lat,lon", the middleware's location parameter.
	/// </summary>
	public string getCurrentPos()
	{
		return getCurrentLat().ToString(CultureInfo.InvariantCulture) + "," + getCurrentLon().ToString(CultureInfo.InvariantCulture);
	}
}
