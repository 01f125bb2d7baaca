using UnityEngine;

//Link to the native app: each message sent goes to the delegate that the native side set
public class ExternalInterface : MonoBehaviour
{
	public ExternalInterfaceDelegate Delegate;

	public void send (string pMessage)
	{
		if (Delegate != null) {
			Delegate (pMessage);
		}
	}
}
