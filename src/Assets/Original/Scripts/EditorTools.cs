/*
 * Holds tool tuning values; the ZoomSpeed and RotateSpeed properties return the stored speeds
 * scaled by sensitivity.
 */
using UnityEngine;

[System.Serializable]
public class EditorTools
{
	public EditorTools()
	{
	}
}
[System.Serializable]
public class ToolsSettings
{
	
	public float sensitivity;
	public float minZoom;
	public float maxZoom;
	public float zoomSpeed;
	public float rotateSpeed;
	
	public ToolsSettings()
	{
	}
	
	/// <summary>
	/// For example, zoomSpeed 4 with sensitivity 0.5 gives 2.
	/// </summary>
	public float ZoomSpeed {
		get {
			return zoomSpeed * sensitivity;
		}
	}
	
	public float RotateSpeed {
		get {
			return rotateSpeed * sensitivity;
		}
	}
}
