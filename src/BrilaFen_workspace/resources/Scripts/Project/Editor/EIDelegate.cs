using UnityEngine;

//Receives the native app's messages: the native side calls ExternalInterfaceDelegate by name, as UnitySendMessage does
public abstract class EIDelegate : MonoBehaviour {

	public abstract void ExternalInterfaceDelegate(string pMessage);
}
