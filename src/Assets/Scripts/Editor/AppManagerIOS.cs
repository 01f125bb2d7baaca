using UnityEngine;

//Controller base for the iOS app: holds the link to the native side, and keeps the app's object across the scenes
public class AppManagerIOS : MonoBehaviour
{
	public ExternalInterface externalInterface;

	public virtual void Start ()
	{
		DontDestroyOnLoad (gameObject);
	}
}
