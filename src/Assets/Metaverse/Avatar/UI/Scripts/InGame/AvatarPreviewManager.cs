/*
 * Turns touch gestures into camera and model movement for an avatar preview. Start finds the
 * scene's BloxCamera, LBModel and BloxManager, clones the gesture recognizer under this object,
 * and sends its callbacks to onGestureRecognized. One-finger swipes orbit the BloxManager
 * transform around the world origin, and two-finger swipes pan the user object. Rotate gestures
 * spin the model about the camera's forward axis, pinches zoom only when the "target" config value
 * is "ipad", and a single tap resets the camera. A translate flag set by two-finger swipes lasts
 * until a release gesture clears it.
 */
using UnityEngine;

public class AvatarPreviewManager : MonoBehaviour
{
    public GestureRecognizer gestureRecognizer;
    public GameObject user;

    private BloxManager _bloxManager;
    private BloxCamera bloxCamera;
    private bool _isSwipeModeTranslate;
    private LBModel model;
    private Bounds bloxBounds;

    void OnGUI() {
    }

    void Start () {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        _bloxManager = null;

        bloxCamera = FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
        model = FindObjectOfType (typeof(LBModel)) as LBModel;
        _bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
        // The inspector reference is replaced by a clone, so only the clone is parented here and
        // receives the callback.
        gestureRecognizer = Instantiate(gestureRecognizer) as GestureRecognizer;
        gestureRecognizer.transform.parent = transform;
        gestureRecognizer.Delegate = new GestureRecognized(onGestureRecognized);
    }

    private void onGestureRecognized(Gesture gesture)
    {
        Touch touch;
        Touch touch1;
        switch (gesture.type)
        {
            case Gesture.Type.SHAKE:
                break;
            case Gesture.Type.SWIPE:
                touch = Input.GetTouch(0);
                // Once the translate flag is set, later one-finger swipes keep panning instead of
                // orbiting until RELEASE clears it.
                if (Input.touchCount == 1 && !_isSwipeModeTranslate)
                {
                    // The finger delta (x, y) becomes the screen-space axis (-y, x), which is then
                    // taken into world space, so a horizontal drag turns the model about the
                    // camera's up direction.
                    Vector3 axis = bloxCamera.mainCamera.transform.TransformDirection(new Vector3(-touch.deltaPosition.y, touch.deltaPosition.x, 0));
                    _bloxManager.transform.RotateAround(Vector3.zero, axis, -model.toolsSettings.RotateSpeed * touch.deltaPosition.magnitude * Time.deltaTime);   
                }
                else if (Input.touchCount == 2 || _isSwipeModeTranslate)
                {
                    _isSwipeModeTranslate = true;
                    // Pan distance grows with the main camera's orthographic size, so the same
                    // drag moves farther when zoomed out.
                    user.transform.Translate(-touch.deltaPosition * Time.deltaTime * Camera.main.orthographicSize / 10); 
                }
                break;
            case Gesture.Type.TAP:                
                if(gesture.tapCount==1)
                {
                    bloxCamera.reset(true);
                }
                break;
            case Gesture.Type.ROTATE:
                 touch = Input.GetTouch(0);
                 touch1 = Input.GetTouch(1);
                float rotationAngle = TrigoUtils.Angle(touch1.position - touch.position, (touch1.position + touch1.deltaPosition) - (touch.position + touch.deltaPosition));
                _bloxManager.transform.RotateAround(Vector3.zero, Camera.main.transform.TransformDirection(Vector3.forward), rotationAngle * Time.deltaTime * model.toolsSettings.RotateSpeed * 4f);
                break;
            
            case Gesture.Type.PINCH:
            if(Config.getVar("target")=="ipad"){
                touch = Input.GetTouch(0);
                touch1 = Input.GetTouch(1);
                float deltaDistance = Vector2.Distance(touch.deltaPosition, touch1.deltaPosition) * Time.deltaTime;
                int directionX = (gesture.direction == Vector3.back) ? 1 : -1;
                // The delta is clamped to ±150 and then divided by 150, so the factor stays within
                // 1 ± ZoomSpeed; with ZoomSpeed 0.5 and a signed delta of 30, the factor is 1 +
                // 30·0.5/150 = 1.1.
                float zoomAmount = 1.0f+ (Mathf.Clamp(directionX * deltaDistance, -150, 150)* model.toolsSettings.ZoomSpeed / 150);

                if (bloxCamera.isOrthographic)
                {
               
                bloxCamera.OrthographicSize = bloxCamera.OrthographicSize *zoomAmount;
                }
                else
                {
                    bloxCamera.FieldOfView = Mathf.Max(0, bloxCamera.FieldOfView * zoomAmount);
                }
             }
                break;
            case Gesture.Type.RELEASE:
                _isSwipeModeTranslate = false;
                break;
        }
    }
}
