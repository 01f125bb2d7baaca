/*
 * Turns touch gestures into edits of a box-shaped selection cursor or into camera moves. A touch
 * raycasts against the cursor layer and records in the shared _flags whether the finger landed on
 * the cursor face pointing straight at the camera (move) or on another face (resize). Each later
 * swipe frame then steps the cursor one unit toward whichever neighbouring world point lies
 * nearest the finger on screen. If the cursor was missed, the swipe orbits the camera around the
 * cursor centre, or pans it once two fingers are seen. State passes between gestures only through
 * _flags, so touch must run before swipe for a drag to act on the cursor.
 */
using Brilafen.Editor;

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SelectTool : AbstractTool
{
    public SelectTool()
    {
    }

    public override void init(FlagInterface flags, Cursor cursor)
    {
        base.init(flags, cursor);
    }

    public override void shake(Gesture gesture)
    {
        base.shake(gesture);
    }

    public override void touch(Gesture gesture)
    {
        Touch touch = Input.GetTouch(0);

        // reset tap flag
        _flags._isSwipeModeTranslate = false;
        _flags._isSwipeFirstDispatch = true;
            
        _flags.isCursorSelectMoveMode = false;
        _flags.isCursorSelectSizeMode = false;
        _flags._isFirstTouchCursor = false;

        Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(touch.position);
        RaycastHit hit = new RaycastHit();

        if (_interface.SelectedTool == EditorTool.SELECT || 
            _interface.SelectedMode == EditorMode.PREFAB)
        {
            // The mask limits the ray to colliders on the "cursor" layer, so scene blocks in front
            // of the cursor do not block the hit.
            int layerMask = 1 << LayerMask.NameToLayer("cursor");

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                _flags.cursorHitPoint = hit.point;
                // determine screenspace plane to move cursor in
                _flags.rotateMirrorStartPos = _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint);
                _flags.lookDir = GameObjectUtils.LookDirection(_bloxCamera.mainCamera.gameObject, false);
                _flags.cursorHitNormal = hit.normal;

                // Move mode needs the hit normal to be exactly opposite the view direction. For
                // example, a camera looking along (0,0,1) that hits the face with normal (0,0,-1)
                // moves the cursor. Any other face, including every face seen from an oblique
                // view, resizes it.
                if(_flags.cursorHitNormal == -_flags.lookDir)
                {
                    // if we are dispatching on the mirrored cursor side
                    _flags.isCursorSelectMoveMode = true;
                   
                }
                else
                {                  
                    // we are dispatching on the re-size handles
                   _flags.isCursorSelectSizeMode = true;
                }

                _flags._isFirstTouchCursor = true;
            }

        }   
    }

    public override void tap(Gesture gesture)
    {
        // Taps are ignored while the cursor is locked. A single tap does nothing, a double tap
        // starts select, and three or more taps start selectAll. Both coroutines are preceded by a
        // loading message.
        if (!cursor.IsLocked)
        {
            if (gesture.tapCount == 2)
            {
                appManager.externalInterface.send("ShowLoading");
                StartCoroutine(select(gesture));
            }
            else if (gesture.tapCount > 2)
            {
                appManager.externalInterface.send("ShowLoading");
                StartCoroutine(selectAll());
            }
        }
    }

    public override void longTap(Gesture gesture)
    {
        base.longTap(gesture);
    }

    public override void swipe(Gesture gesture)
    {
        Touch touch = Input.GetTouch(0);

        // _isSwipeModeTranslate latches. Once two fingers are seen, the camera keeps panning even
        // after one finger lifts, until the next touch resets it.
        if (Input.touchCount == 1 && !_flags._isSwipeModeTranslate)
        {
            if (_flags.isCursorSelectMoveMode)
            {
                checkCursorMove();
            }
            else if (_flags.isCursorSelectSizeMode)
            {
                checkCursorResize();
            }
            else
            {
                // else proceed with normal rotation of camera
                Vector3int currentCenter = cursor.getPosition() + new Vector3int((int)cursor.width, (int)cursor.height, (int)cursor.depth) / 2f;
                Vector3 currentCenterNew = new Vector3(currentCenter.x, currentCenter.y, currentCenter.z);

                // A screen delta (dx,dy) becomes the camera-space axis (-dy,dx,0). A horizontal
                // drag therefore turns around the camera's up axis and a vertical drag around its
                // right axis. The angle grows with swipe length and frame time.
                Vector3 rotateDirection = _bloxCamera.mainCamera.transform.TransformDirection(new Vector3(-touch.deltaPosition.y,
                    touch.deltaPosition.x, 0f));

                _bloxCamera.mainCamera.transform.RotateAround(
                    currentCenterNew,
                    rotateDirection,
                    model.toolsSettings.RotateSpeed * touch.deltaPosition.magnitude * Time.deltaTime);
            }

        }
        else if (Input.touchCount == 2 || _flags._isSwipeModeTranslate == true)
        {
            _flags._isSwipeModeTranslate = true;

            // The pan is negated and scaled by orthographic size. For example, a 20 px delta over
            // 0.02 s at size 10 moves 0.4 units.
            _bloxCamera.mainCamera.transform.Translate(-touch.deltaPosition * Time.deltaTime * (_bloxCamera.OrthographicSize / 10f));
        }
    }

    public override void pinch(Gesture gesture)
    {
        base.pinch(gesture);
    }

    public override void rotate(Gesture gesture)
    {
        base.rotate(gesture);
    }

    public override void release(Gesture gesture)
    {
        base.release(gesture);
    }

    //dictionary has neighbour world point as key and screenspace distance to it as value
    protected Dictionary<Vector3, float> getNeighboursDistances()
    {
        Touch touch = Input.GetTouch(0);

        Dictionary<Vector3, float> distances = new Dictionary<Vector3, float>();
        if (_flags.lookDir != Vector3.right && _flags.lookDir != Vector3.left)
        {
            distances[Vector3.left] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.left));
            distances[Vector3.right] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.right));
        }
        if (_flags.lookDir != Vector3.up && _flags.lookDir != Vector3.down)
        {
            distances[Vector3.up] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.up));
            distances[Vector3.down] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.down));
        }
        if (_flags.lookDir != Vector3.forward && _flags.lookDir != Vector3.back)
        {
            distances[Vector3.forward] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.forward));
            distances[Vector3.back] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.back));
        }
        return distances;
    }

    //dictionary has neighbour world point as key and screenspace distance to it as value
    protected Dictionary<Vector3, float> getNeighboursDistancesResize()
    {
        Touch touch = Input.GetTouch(0);

        Dictionary<Vector3, float> distances = new Dictionary<Vector3, float>();
        if (_flags.cursorHitNormal == Vector3.right || _flags.cursorHitNormal == Vector3.left)
        {
            distances[Vector3.left] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.left));
            distances[Vector3.right] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.right));
        }
        if (_flags.cursorHitNormal == Vector3.up || _flags.cursorHitNormal == Vector3.down)
        {
            distances[Vector3.up] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.up));
            distances[Vector3.down] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.down));
        }
        if (_flags.cursorHitNormal == Vector3.forward || _flags.cursorHitNormal == Vector3.back)
        {
            distances[Vector3.forward] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.forward));
            distances[Vector3.back] = Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint + Vector3.back));
        }

        return distances;
    }

    protected void checkCursorMove()
    {
        Touch touch = Input.GetTouch(0);
        //check for the closest possible neighbour to move to, and go to it
        var neighbourDistances = getNeighboursDistances();
        // The zero offset is a "stay" candidate: if the finger is still nearest the current point,
        // the cursor moves by zero.
        neighbourDistances.Add(Vector3.zero, Vector2.Distance(touch.position,_bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint)));
        float closestPoint = Mathf.Min(new List<float>(neighbourDistances.Values).ToArray());
        // On equal distances, First takes whichever tied entry the dictionary enumerates first.
        var neighbour = neighbourDistances.Where(n => n.Value == closestPoint).First();

        // The hit point advances with the cursor, so the next swipe frame measures from the new
        // spot. For example, if the finger is 10 px from the right neighbour and 30 px from the
        // current point, the cursor steps one unit right.
        _flags.cursorHitPoint += neighbour.Key;
        cursor.moveInDirection(neighbour.Key);
    }

    protected void checkCursorResize()
    {
        Touch touch = Input.GetTouch(0);
        //check for the closest possible neighbour to move to, and go to it
        var neighbourDistances = getNeighboursDistancesResize();
        neighbourDistances.Add(Vector3.zero, Vector2.Distance(touch.position, _bloxCamera.mainCamera.WorldToScreenPoint(_flags.cursorHitPoint)));
        float closestPoint = Mathf.Min(new List<float>(neighbourDistances.Values).ToArray());
        var neighbour = neighbourDistances.Where(n => n.Value == closestPoint).First();


        _flags.cursorHitPoint += neighbour.Key;

        // On a negative-side face the cursor is moved by the step and resized by the negated step.
        // For example, dragging the left face further left calls moveInDirection(left) then
        // changeSize(right).
        if (isReverse() == false)
        {
            cursor.changeSize(neighbour.Key);
        }
        else
        {
            cursor.moveInDirection(neighbour.Key);
            cursor.changeSize(-neighbour.Key);
        }
    }

    /// <summary>
    /// This returns true only for the three negative-axis normals (back, down, left), which are the
    /// faces where checkCursorResize shifts the position as well as the size.
    /// </summary>
    protected bool isReverse()
    {
        if(_flags.cursorHitNormal == Vector3.back || 
            _flags.cursorHitNormal == Vector3.down ||
            _flags.cursorHitNormal == Vector3.left)
        {
            return true;
        }
        return false;
    }
}
