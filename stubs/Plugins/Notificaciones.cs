// Stand-in for the push-notification plug-ins (ECPNManager, FBCManager, Firebase.Messaging): no
// device is registered; FBCManager keeps and prints the user id it is given.
using UnityEngine;

public class ECPNManager : MonoBehaviour { }

public class FBCManager : MonoBehaviour
{
	public string idUsuario;

	public void setBratetiaID(string id)
	{
		idUsuario = id;
		print("FBCManager.setBratetiaID: " + id);
	}
}

namespace Firebase.Messaging
{
	public class FirebaseMessaging { }
}
