/*
 * Drives a preview of a loaded blox model from touch gestures. Start finds the camera, the model
 * and the BloxManager in the scene, registers for the load-complete callback and creates a gesture
 * recognizer whose callback handles each gesture type. Loading recenters the model. One-finger
 * swipes and two-finger rotations turn the BloxManager around the world origin, two-finger swipes
 * move the user object, and pinches change the camera zoom.
 */
using System;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;


public class PreviewManager : MonoBehaviour
{

    public GestureRecognizer gestureRecognizer;
    public GameObject user;

    private BloxManager _bloxManager;
    private BloxCamera bloxCamera;
    /// <summary>
    /// Set once a swipe uses two fingers and kept until RELEASE, so lifting one finger mid-drag
    /// keeps panning instead of switching to rotation.
    /// </summary>
    private bool _isSwipeModeTranslate;
    private LBModel model;
    private Bounds bloxBounds;

    private void OnGUI()
    {
    }

    private void Start()
    {
        Screen.orientation = ScreenOrientation.Portrait;

        // get bloxCamera
        bloxCamera = FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
        model = FindObjectOfType(typeof(LBModel)) as LBModel;
        _bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;

        // register to the load complete event
        _bloxManager.bloxLoadedDelegate = new BloxLoaded(onBloxLoaded);


        // Create the GestureRecognizer
        gestureRecognizer =
            Instantiate(gestureRecognizer) as GestureRecognizer;
        // From here on the field points at the instance cloned from the assigned prefab, not at
        // the prefab itself.
        gestureRecognizer.transform.parent = transform;
        gestureRecognizer.Delegate = new GestureRecognized(onGestureRecognized);
    }

    /// <summary>
    /// Shifts the renderer so the model's bound-box centre sits at the manager's origin. The offset
    /// is divided by the manager's x scale because localPosition lies in the manager's scaled
    /// space. Nothing happens while no Renderer exists yet.
    /// </summary>
    public void onBloxLoaded()
    {
        if (_bloxManager.bloxRenderer.GetComponentsInChildren(typeof (Renderer)).Length > 0)
        {
            _bloxManager.bloxRenderer.transform.localPosition = ((-_bloxManager.getBoundBox().center)/_bloxManager.transform.localScale.x) ;
        }
    }

    private void onGestureRecognized(Gesture gesture)
    {
        switch (gesture.type)
        {
            case Gesture.Type.SHAKE:
                break;
            case Gesture.Type.SWIPE:

                var finger1 = Input.GetTouch(0);

                if (Input.touchCount == 1 && !_isSwipeModeTranslate)
                {
                    // The axis (-dy, dx, 0) is perpendicular to the finger's drag and is carried
                    // from camera space to world space, so the model turns in the drag direction;
                    // the turning speed grows with the drag length.
                    var yAxis = bloxCamera.mainCamera.transform.TransformDirection((new Vector3(-finger1.deltaPosition.y, finger1.deltaPosition.x, 0)));
                    _bloxManager.transform.RotateAround(Vector3.zero, yAxis, -model.toolsSettings.RotateSpeed * finger1.deltaPosition.magnitude * Time.deltaTime);
                }
                else if (Input.touchCount == 2 || _isSwipeModeTranslate)
                {
                    _isSwipeModeTranslate = true;

                    // The pan distance scales with the main camera's orthographic size, so the
                    // same drag moves the view further when zoomed out.
                    user.transform.Translate(-(finger1.deltaPosition * Time.deltaTime * Camera.main.orthographicSize));
                }


                break;
            case Gesture.Type.TAP:

                break;
            case Gesture.Type.ROTATE:
                finger1 = Input.GetTouch(0);
                var finger2 = Input.GetTouch(1);

                // The angle between the finger-to-finger vector before and after this frame's
                // movement.
                var angle = TrigoUtils.Angle(finger2.position - finger1.position,
                                             finger2.position + finger2.deltaPosition -
                                             (finger1.position + finger1.deltaPosition));

                _bloxManager.transform.RotateAround(Vector3.zero,
                                                   Camera.main.transform.TransformDirection(Vector3.forward),
                                                   angle*Time.deltaTime*model.toolsSettings.RotateSpeed*4);
                break;
            case Gesture.Type.PINCH:

                finger1 = Input.GetTouch(0);
                finger2 = Input.GetTouch(1);

                // The zoom amount comes from how far apart the two fingers' frame deltas are. A
                // gesture direction of back gives +1, which enlarges the size or field of view;
                // any other direction gives -1.
                var distance = Vector2.Distance(finger1.deltaPosition, finger2.deltaPosition)*Time.deltaTime;
                var sign = (gesture.direction == Vector3.back) ? 1 : -1;

                // The clamped amount maps to a factor between 1 - ZoomSpeed and 1 + ZoomSpeed:
                // with ZoomSpeed 0.5, a value of 150 gives 1.5 and a value of -75 gives 0.75.
                var clampOffset = 1 + (Mathf.Clamp((sign*distance), -150, 150)*model.toolsSettings.ZoomSpeed/150);
                if (bloxCamera.isOrthographic)
                {
                    // Only minZoom bounds the result; there is no upper limit here.
                    bloxCamera.OrthographicSize = (bloxCamera.OrthographicSize*clampOffset < model.toolsSettings.minZoom)
                                                      ? model.toolsSettings.minZoom
                                                      : bloxCamera.OrthographicSize*clampOffset;
                }
                else
                {
                    // The field of view uses the same minZoom floor and is also kept from going
                    // below zero.
                    bloxCamera.FieldOfView = Mathf.Max(0f, bloxCamera.FieldOfView*clampOffset < model.toolsSettings.minZoom ? model.toolsSettings.minZoom : bloxCamera.FieldOfView*clampOffset);
                }

                break;
            case Gesture.Type.RELEASE:
                _isSwipeModeTranslate = false;
                break;
            default:
                break;
        }
    }
}
