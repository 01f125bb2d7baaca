using UnityEngine;
	
//Controller for the app, should adapt to all phone or click wise
public class LBAppManager : AppManagerIOS
{
	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		Application.targetFrameRate = 30;
	}

}
