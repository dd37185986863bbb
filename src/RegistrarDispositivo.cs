/*
 * Keeps a static instance and forwards a user id to the FBCManager for device registration.
 */
using UnityEngine;

public class RegistrarDispositivo : MonoBehaviour {

    public ECPNManager ecpnManager;
    public FBCManager fcbManager;
    public static RegistrarDispositivo instance;

    [SerializeField]
    private string regID=string.Empty;

    void Awake()
    {
        instance=this;
    }
	void Start ()
    {

    }
	
    public void registarDispositivoUsuario(string idBratetia)
    {
        fcbManager.setBratetiaID(idBratetia);
    }


}
