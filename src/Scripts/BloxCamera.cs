/*
 * Drives the scene camera for a voxel model: it pans so a point sits on the view axis, fits the
 * model's bounding box into a target aspect by setting orthographic size or field of view, and
 * tweens back to a stored start pose. Start creates two hidden copies of mainCamera with black and
 * white backgrounds, and captureScreen renders through both to recover per-pixel transparency for
 * a PNG. The OrthographicSize, FieldOfView and isOrthographic setters write to all three cameras,
 * so they need Start to have run first. Animated changes go through iTween, which calls
 * onZoomUpdate by name on each step.
 */
using UnityEngine;

/// <summary>
/// Camera behavior for camera object, primarily for orbiting camera around object
/// </summary>
public class BloxCamera : MonoBehaviour {

    /// <summary>
    /// The visible camera. Its settings are mirrored into the two capture cameras through the
    /// property setters.
    /// </summary>
    public Camera mainCamera;
    /// <summary>
    /// Created in Start and active only while captureScreen renders through it.
    /// </summary>
    private Camera blackCam;
    private Camera whiteCam;

    /// <summary>
    /// Backing values for the properties. The getters return these cached values, not the camera's
    /// live ones, so they read 0 until a setter has run.
    /// </summary>
    private float _orthographicSize;
    private float _fieldOfView;

	/// <summary>
	/// Zero means not yet recorded; centerBlox fills both this and originalFOV on its first call,
	/// and reset zooms back to them.
	/// </summary>
	public float originalOrthographicSize;
    public float originalFOV;
	
    /// <summary>
    /// Recorded in Start. camStartRot is taken from mainCamera's transform, and reset applies it to
    /// this object's transform.
    /// </summary>
    public Vector3 camStartPos;
	public Quaternion camStartRot;
	
	void Update () {
	}
	/// <summary>
	/// Creates blackCam and whiteCam. Anything that touches them, such as the size setters or
	/// captureScreen, fails before this has run.
	/// </summary>
	void Start() {
		
		camStartPos =  transform.position;
		camStartRot =  mainCamera.transform.rotation;

        GameObject blackCamObj = new GameObject("BlackCam");
        blackCam = blackCamObj.AddComponent<Camera>();
        // CopyFrom takes mainCamera's settings as they are at this moment. Later changes reach the
        // copies only through this class's setters.
        blackCam.CopyFrom(mainCamera);
        blackCam.backgroundColor = Color.black;
        blackCamObj.transform.parent = transform;
        blackCam.gameObject.SetActive(false);

        GameObject whiteCamObj = new GameObject("WhiteCam");
        whiteCam = whiteCamObj.AddComponent<Camera>();
        whiteCam.CopyFrom(mainCamera);
        whiteCam.backgroundColor = Color.white;
        whiteCamObj.transform.parent = transform;
        whiteCam.gameObject.SetActive(false);

    }

	public void SavePosition() {
		
	
	}
    
    // makes PNG with transparency
    public byte[] captureScreen(int width, int height) {
        // Renders the view over a black background into a temporary render texture. ReadPixels
        // reads from RenderTexture.active, so that is set before the read and cleared after.
        blackCam.gameObject.SetActive(true);
        RenderTexture blackCamRT = new RenderTexture(width, height, 24);
        blackCam.targetTexture = blackCamRT;
        Texture2D blackCamTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        blackCam.Render();
        RenderTexture.active = blackCamRT;
        blackCamTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);       
        blackCam.targetTexture = null;
        RenderTexture.active = null;
        // Render textures and textures are Unity objects that are not freed on their own, so each
        // call destroys what it created.
        Destroy(blackCamRT);
        blackCam.gameObject.SetActive(false);

        // Same pass again over a white background so the two results can be compared.
        whiteCam.gameObject.SetActive(true);
        RenderTexture whiteCamRT = new RenderTexture(width, height, 24);
        whiteCam.targetTexture = whiteCamRT;
        Texture2D whiteCamTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        whiteCam.Render();
        RenderTexture.active = whiteCamRT;
        whiteCamTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);        
        whiteCam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(whiteCamRT);
        whiteCam.gameObject.SetActive(false);

        // A pixel of alpha a shifts by (1 - a) between the black and white renders, so alpha = 1 -
        // (white.r - black.r). Only the red channel is used. Example: white.r 0.8 and black.r 0.3
        // give 0.5. Background-only pixels (1 and 0) give alpha 0 and become clear, and opaque
        // pixels that match on both give alpha 1.
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                float alpha = whiteCamTex.GetPixel(x, y).r - blackCamTex.GetPixel(x, y).r;
                alpha = 1.0f - alpha;
                Color color;
                if (alpha == 0) {
                    color = Color.clear;
                } else {
                    // Divides the white-background colour by alpha; the alpha component is
                    // overwritten on the next line.
                    color = whiteCamTex.GetPixel(x, y) / alpha;
                }
                color.a = alpha;               
                whiteCamTex.SetPixel(x, y, color);
            }
        }

        byte[] bytes = whiteCamTex.EncodeToPNG();
        Destroy(blackCamTex);
        Destroy(whiteCamTex);

        return bytes;
    }

    /// <summary>
    /// Projects vect onto the line the camera looks along and moves the camera by the perpendicular
    /// offset, so vect lands on the view axis without changing depth. Example: camera at the origin
    /// facing +Z with vect (2,1,5) projects to (0,0,5), and the camera moves by (2,1,0).
    /// </summary>
    public void focusOn( Vector3 vect, bool animated = true ) {

		Vector3 projected = transform.position + transform.forward * Vector3.Dot( transform.forward, vect - transform.position );
		
		Vector3 shiftVector = vect-projected;

        if ( animated ) {
			iTween.MoveTo(gameObject, iTween.Hash("position",transform.position+shiftVector, "time", 0.1, "easetype", iTween.EaseType.linear));
		} else {
			transform.position = transform.position+shiftVector;
		}
    }

    /// <summary>
    /// Animated mode tweens the BloxManager rotation to identity, the zoom from the cached value to
    /// the recorded original, and the camera pose back to its start, all over 0.5 s. The instant
    /// branch restores OrthographicSize but leaves FieldOfView as it is.
    /// </summary>
    public void reset(bool animated = true) {

        BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
		
		if ( animated ) {
			float buildingRect_time = 0.5f;
			string buildingRect_easingFunction = "easeOutExpo";
			iTween.RotateTo(bloxManager.gameObject, iTween.Hash("rotation", Quaternion.identity.eulerAngles, "time", buildingRect_time, "easetype", buildingRect_easingFunction));
			iTween.ValueTo(gameObject, iTween.Hash("from", isOrthographic ? OrthographicSize : FieldOfView, "to", isOrthographic ? originalOrthographicSize : originalFOV,"time",buildingRect_time,"easetype", buildingRect_easingFunction,"onupdatetarget",gameObject,"onupdate","onZoomUpdate"));
			iTween.MoveTo(gameObject, iTween.Hash("position", camStartPos, "time", buildingRect_time, "easetype", buildingRect_easingFunction));
			iTween.RotateTo(gameObject, iTween.Hash("rotation", camStartRot, "time", buildingRect_time, "easetype", buildingRect_easingFunction));
		}  else {
			bloxManager.transform.rotation = Quaternion.identity;	
			OrthographicSize = originalOrthographicSize;
			transform.position = camStartPos;
			transform.rotation = camStartRot;
		}
		
	}

    /// <summary>
    /// width and height give the target aspect the model should fit into, and zoomFactor adds
    /// margin, e.g. 1.1 for 10 percent.
    /// </summary>
    public void centerBlox(bool animated = true, float width = 100, float height = 100, float zoomFactor = 1.1f) {

        if (isOrthographic) {
            centerOrtho(animated, width, height, zoomFactor);
        } else {
            centerPerspective(animated, width, height, zoomFactor);
        }

		// Records the originals after the first centring. In animated orthographic mode the zoom
		// tween has only just started, so the size recorded is the one from before centring.
		if (originalOrthographicSize == 0) {
			originalOrthographicSize = mainCamera.orthographicSize;
            originalFOV = mainCamera.fieldOfView;
		}

	}

    /// <summary>
    /// Recentres on the bounds first without animation, so the screen projections below are
    /// measured from the centred view. The field of view is then set at once whatever the value of
    /// animated.
    /// </summary>
    private void centerPerspective(bool animated, float width, float height, float zoomFactor) {
        BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
        Bounds bounds = bloxManager.getBoundBox();
        focusOn(bounds.center, false);

        Vector3 point_1 = bounds.min;
        Vector3 point_2 = bounds.min + new Vector3(bounds.extents.x * 2, 0, 0);
        Vector3 point_3 = bounds.min + new Vector3(bounds.extents.x * 2, bounds.extents.y * 2, 0);
        Vector3 point_4 = bounds.min + new Vector3(0, bounds.extents.y * 2, 0);
        Vector3 point_5 = bounds.min + new Vector3(0, 0, bounds.extents.z * 2);
        Vector3 point_6 = bounds.min + new Vector3(bounds.extents.x * 2, 0, bounds.extents.z * 2);
        Vector3 point_7 = bounds.min + new Vector3(bounds.extents.x * 2, bounds.extents.y * 2, bounds.extents.z * 2);
        Vector3 point_8 = bounds.min + new Vector3(0, bounds.extents.y * 2, bounds.extents.z * 2);

        // Projects all eight corners of the bounding box to get the box's rectangle on screen.
        Vector2 s_point_1 = mainCamera.WorldToScreenPoint(point_1);
        Vector2 s_point_2 = mainCamera.WorldToScreenPoint(point_2);
        Vector2 s_point_3 = mainCamera.WorldToScreenPoint(point_3);
        Vector2 s_point_4 = mainCamera.WorldToScreenPoint(point_4);
        Vector2 s_point_5 = mainCamera.WorldToScreenPoint(point_5);
        Vector2 s_point_6 = mainCamera.WorldToScreenPoint(point_6);
        Vector2 s_point_7 = mainCamera.WorldToScreenPoint(point_7);
        Vector2 s_point_8 = mainCamera.WorldToScreenPoint(point_8);

        float minx = Mathf.Min(new float[] { s_point_1.x, s_point_2.x, s_point_3.x, s_point_4.x, s_point_5.x, s_point_6.x, s_point_7.x, s_point_8.x });
        float maxx = Mathf.Max(new float[] { s_point_1.x, s_point_2.x, s_point_3.x, s_point_4.x, s_point_5.x, s_point_6.x, s_point_7.x, s_point_8.x });
        float miny = Mathf.Min(new float[] { s_point_1.y, s_point_2.y, s_point_3.y, s_point_4.y, s_point_5.y, s_point_6.y, s_point_7.y, s_point_8.y });
        float maxy = Mathf.Max(new float[] { s_point_1.y, s_point_2.y, s_point_3.y, s_point_4.y, s_point_5.y, s_point_6.y, s_point_7.y, s_point_8.y });
        float screenWidth = maxx - minx;
        float screenHeight = maxy - miny;
        float aspect = screenWidth / screenHeight;
        float targetAspect = width / height;

        Vector3 camSC;
        camSC = mainCamera.WorldToScreenPoint(bounds.center);

        Vector3 pos_1 = mainCamera.ScreenToWorldPoint(new Vector3(camSC.x, camSC.y, mainCamera.farClipPlane));
        Vector3 pos_2;

        // If the target is wider than the box on screen, height is the limit and half the box's
        // screen height is used. Otherwise width is the limit, and half its screen width is
        // converted to a height at the target ratio. Example: target 100x100 with the box at
        // 200x100 pixels takes the else branch, giving an offset of 100 pixels.
        if (targetAspect > aspect) {
            pos_2 = mainCamera.ScreenToWorldPoint(new Vector3(camSC.x, camSC.y + (screenHeight / 2), mainCamera.farClipPlane));
        } else {
            pos_2 = mainCamera.ScreenToWorldPoint(new Vector3(camSC.x, camSC.y + (height / width) * (screenWidth / 2), mainCamera.farClipPlane));
        }

        // Measures that screen offset as a world distance at far-clip depth.
        float ourheight = Vector3.Distance(pos_1, pos_2);
        float ourdistance = Vector3.Distance(this.transform.position, bloxManager.transform.position);
        // Converts the half-height and the camera-to-manager distance into a vertical angle,
        // scaled by zoomFactor and at least 1 degree. Example: ourheight 2 and distance 10 give 2
        // * atan(0.1) = 11.4 degrees, or about 12.6 after multiplying by 1.1.
        FieldOfView = Mathf.Max(2.0f * Mathf.Atan(ourheight * 0.5f / ourdistance) * Mathf.Rad2Deg * zoomFactor, 1.0f);
    }

    /// <summary>
    /// Same fitting as centerPerspective, but the result is an orthographic size, and the camera is
    /// panned only after measuring. Panning across the view just shifts the image in orthographic
    /// mode, so the measured size stays valid.
    /// </summary>
    private void centerOrtho(bool animated, float width, float height, float zoomFactor) {
        BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
        Bounds boundBoxBlox = bloxManager.getBoundBox();

        Vector3 s_bounds_min = boundBoxBlox.min;
        Vector3 s_bounds_minXplusYmin = boundBoxBlox.min + new Vector3(boundBoxBlox.extents.x * 2, 0, 0);
        Vector3 s_bounds_minXplusYplus = boundBoxBlox.min + new Vector3(boundBoxBlox.extents.x * 2, boundBoxBlox.extents.y * 2, 0);
        Vector3 s_bounds_minYplus = boundBoxBlox.min + new Vector3(0, boundBoxBlox.extents.y * 2, 0);
        Vector3 s_bounds_minZplus = boundBoxBlox.min + new Vector3(0, 0, boundBoxBlox.extents.z * 2);
        Vector3 s_bounds_minXplusZplus = boundBoxBlox.min + new Vector3(boundBoxBlox.extents.x * 2, 0, boundBoxBlox.extents.z * 2);
        Vector3 s_bounds_minXplusYplusZplus = boundBoxBlox.min + new Vector3(boundBoxBlox.extents.x * 2, boundBoxBlox.extents.y * 2, boundBoxBlox.extents.z * 2);
        Vector3 s_bounds_minYplusZplus = boundBoxBlox.min + new Vector3(0, boundBoxBlox.extents.y * 2, boundBoxBlox.extents.z * 2);

        Vector2 s_bounds_min_screen = mainCamera.WorldToScreenPoint(s_bounds_min);
        Vector2 s_bounds_minXplusYmin_screen = mainCamera.WorldToScreenPoint(s_bounds_minXplusYmin);
        Vector2 s_bounds_minXplusYplus_screen = mainCamera.WorldToScreenPoint(s_bounds_minXplusYplus);
        Vector2 s_bounds_minYplus_screen = mainCamera.WorldToScreenPoint(s_bounds_minYplus);
        Vector2 s_bounds_minZplus_screen = mainCamera.WorldToScreenPoint(s_bounds_minZplus);
        Vector2 s_bounds_minXplusZplus_screen = mainCamera.WorldToScreenPoint(s_bounds_minXplusZplus);
        Vector2 s_bounds_minXplusYplusZplus_screen = mainCamera.WorldToScreenPoint(s_bounds_minXplusYplusZplus);
        Vector2 s_bounds_minYplusZplus_screen = mainCamera.WorldToScreenPoint(s_bounds_minYplusZplus);

        float minx = Mathf.Min(new float[] { s_bounds_min_screen.x, s_bounds_minXplusYmin_screen.x, s_bounds_minXplusYplus_screen.x, s_bounds_minYplus_screen.x, s_bounds_minZplus_screen.x, s_bounds_minXplusZplus_screen.x, s_bounds_minXplusYplusZplus_screen.x, s_bounds_minYplusZplus_screen.x });
        float maxx = Mathf.Max(new float[] { s_bounds_min_screen.x, s_bounds_minXplusYmin_screen.x, s_bounds_minXplusYplus_screen.x, s_bounds_minYplus_screen.x, s_bounds_minZplus_screen.x, s_bounds_minXplusZplus_screen.x, s_bounds_minXplusYplusZplus_screen.x, s_bounds_minYplusZplus_screen.x });
        float miny = Mathf.Min(new float[] { s_bounds_min_screen.y, s_bounds_minXplusYmin_screen.y, s_bounds_minXplusYplus_screen.y, s_bounds_minYplus_screen.y, s_bounds_minZplus_screen.y, s_bounds_minXplusZplus_screen.y, s_bounds_minXplusYplusZplus_screen.y, s_bounds_minYplusZplus_screen.y });
        float maxy = Mathf.Max(new float[] { s_bounds_min_screen.y, s_bounds_minXplusYmin_screen.y, s_bounds_minXplusYplus_screen.y, s_bounds_minYplus_screen.y, s_bounds_minZplus_screen.y, s_bounds_minXplusZplus_screen.y, s_bounds_minXplusYplusZplus_screen.y, s_bounds_minYplusZplus_screen.y });
        float screenWidth = maxx - minx;
        float screenHeight = maxy - miny;
        float aspect = screenWidth / screenHeight;
        float targetAspect = width / height;

        Vector3 camSC;
        camSC = mainCamera.WorldToScreenPoint(boundBoxBlox.center);

        // In orthographic projection the world distance between two screen points does not depend
        // on depth, so the near clip plane works as well as any other.
        Vector3 s_cameraTarget_1 = mainCamera.ScreenToWorldPoint(new Vector3(camSC.x, camSC.y, mainCamera.nearClipPlane));
        Vector3 s_cameraTarget_2;

        if (targetAspect > aspect) {
            s_cameraTarget_2 = mainCamera.ScreenToWorldPoint(new Vector3(camSC.x, camSC.y + (screenHeight / 2), mainCamera.nearClipPlane));
        } else {
            s_cameraTarget_2 = mainCamera.ScreenToWorldPoint(new Vector3(camSC.x, camSC.y + (height / width) * (screenWidth / 2), mainCamera.nearClipPlane));
        }

        // orthographicSize is half the visible height in world units, and the measured distance is
        // half the box's screen extent, so the box fits. The result is scaled by zoomFactor and
        // never below 2; e.g. 3 becomes 3.3.
        float ourheight = Mathf.Max(Vector3.Distance(s_cameraTarget_1, s_cameraTarget_2) * zoomFactor, 2);

        if (animated) {
            float buildingRect_time = 0.5f;
            string buildingRect_easingFunction = "easeOutExpo";
            iTween.ValueTo(gameObject, iTween.Hash("from", mainCamera.orthographicSize, "to", ourheight, "time", buildingRect_time, "easetype", buildingRect_easingFunction, "onupdatetarget", gameObject, "onupdate", "onZoomUpdate"));
        } else {
            OrthographicSize = ourheight;
        }

        focusOn(boundBoxBlox.center, animated);
    }

    /// <summary>
    /// Receives each tweened value from the iTween ValueTo calls, which find it by its name string,
    /// so renaming it stops the animated zoom. It routes the value to whichever projection is
    /// active.
    /// </summary>
    private void onZoomUpdate(float newValue) {
        if (isOrthographic) {
            OrthographicSize = newValue;
        } else {
            FieldOfView = newValue;
        }
    }
	
	// Public accessors.
    public float OrthographicSize {
        get { return _orthographicSize; }
        set {
            _orthographicSize = value;
            // Kept in step on all three cameras so that captureScreen renders what the user sees.
            mainCamera.orthographicSize  = whiteCam.orthographicSize = blackCam.orthographicSize = _orthographicSize;
        }
    }

    public float FieldOfView {
        get { return _fieldOfView; }
        set {
            _fieldOfView = value;
            mainCamera.fieldOfView = whiteCam.fieldOfView = blackCam.fieldOfView = _fieldOfView;
        }
    }
    public bool isOrthographic {
        get {
            return mainCamera.isOrthoGraphic;
        }
        // Changing projection also recentres the model with animation, using Camera.main's pixel
        // size as the target aspect.
        set {
            mainCamera.isOrthoGraphic = whiteCam.isOrthoGraphic = blackCam.isOrthoGraphic = value;
            centerBlox(true, Camera.main.pixelWidth, Camera.main.pixelHeight);
        }
    }

}
