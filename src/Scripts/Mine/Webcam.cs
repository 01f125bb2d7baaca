/*
 * Streams the device camera onto this object's material. When the device is held landscape-right,
 * it turns the object half a turn around Y.
 */
using UnityEngine;

public class Webcam : MonoBehaviour
{
    private WebCamTexture webcamTexture;

    private void Start()
    {
        webcamTexture = new WebCamTexture();
        webcamTexture.requestedFPS = 30;
        // These are requests only; the device may deliver a different size or frame rate.
        webcamTexture.requestedWidth = Screen.width;
        webcamTexture.requestedHeight = Screen.height;

        webcamTexture.anisoLevel = 5;
        webcamTexture.filterMode = FilterMode.Point;

        // Uses the renderer shortcut, so the object needs a Renderer component.
        renderer.material.mainTexture = webcamTexture;

        webcamTexture.Play();
    }

    private void Update()
    {
        // Checked every frame. Any other orientation, including face-up or unknown, resets the
        // rotation to identity.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        }
        else
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
        }
    }
}
