/*
 * Removes voxels and moves the editor camera in response to touch gestures. The touch handler
 * resets shared swipe and cursor flags and turns on grid mode when the touch ray strikes the grid
 * layer. A single tap removes the voxel under the cursor or grid, or moves the cursor onto a chunk
 * voxel. A swipe then either erases voxels along the grid, orbits the camera around the cursor, or
 * pans it. State passes between handlers only through `_flags`: touch re-arms
 * `_isSwipeFirstDispatch`, and longTap sets `_isLongTap`, which disables swipe handling.
 */
using Brilafen.Editor;
using System;
using UnityEngine;

public class PenRemoveTool : AbstractTool
{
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
        _flags._isSwipeModeTranslate = false;
        _flags._isSwipeFirstDispatch = true;
        _flags.isCursorSelectMoveMode = false;
        _flags.isCursorSelectSizeMode = false;
        _flags._isFirstTouchCursor = false;
        Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(touch.position);
        RaycastHit rayHit = new RaycastHit();
        // Converts the layer index into a bit mask, so that layer 8 becomes 256 and the raycast
        // tests only grid colliders.
        int gridLayer = 1 << LayerMask.NameToLayer("grid");
        if (Physics.Raycast(ray, out rayHit, float.PositiveInfinity, gridLayer))
        {
            // Grid mode decides whether a later single-finger swipe erases voxels or orbits the
            // camera.
            _flags._isGridMode = true;
        }
    }

    /// <summary>
    /// Orders hits nearest first, because `RaycastAll` does not guarantee any order.
    /// </summary>
    private static Comparison<RaycastHit> com =
    delegate (RaycastHit hit1, RaycastHit hit2)
    {
        return hit1.distance.CompareTo(hit2.distance);
    };
    public override void tap(Gesture gesture)
    {
        Touch touch = gesture.touch.Value;
        if (gesture.tapCount == 1)
        {
            Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(touch.position);
            RaycastHit[] hits = Physics.RaycastAll(ray);
            Array.Sort(hits, com);
            GameObject cursorVoxel = null;
            RaycastHit cursorHit = new RaycastHit();
            GameObject gridVoxel = null;
            RaycastHit gridHit = new RaycastHit();
            GameObject chunkVoxel = null;
            RaycastHit chunkHit = new RaycastHit();
            // Cursor and grid matches are overwritten on each later hit, so they end up holding
            // the farthest match; the `!chunkVoxel` test keeps the nearest chunk hit.
            foreach (RaycastHit hit in hits)
            {
                if (hit.transform.gameObject.layer == LayerMask.NameToLayer("cursor"))
                {
                    cursorVoxel = hit.transform.gameObject;
                    cursorHit = hit;
                }
                if (hit.transform.gameObject.layer == LayerMask.NameToLayer("grid"))
                {
                    gridVoxel = hit.transform.gameObject;
                    gridHit = hit;
                }
                if (!chunkVoxel && hit.transform.gameObject.layer == LayerMask.NameToLayer("chunk"))
                {
                    chunkVoxel = hit.transform.gameObject;
                    chunkHit = hit;
                }
            }

            BloxManager blox = (BloxManager)FindObjectOfType(typeof(BloxManager));
            // The cursor takes priority over the grid, and the grid over a chunk.
            if (cursorVoxel != null)
            {
                // Stepping half a normal back from the surface point puts it inside the struck
                // cell rather than on its face; a hit at (3, 2, 5) with normal (0, 1, 0) becomes
                // (3, 1.5, 5).
                _selectedVoxel = (cursorHit.point - (cursorHit.normal / 2)).ToGrid();
                blox.RemoveVoxel(_selectedVoxel, true, false);
            }
            else if (gridVoxel != null)
            {
                _selectedVoxel = (gridHit.point - (gridHit.normal / 2)).ToGrid();
                blox.RemoveVoxel(_selectedVoxel, true, false);
                cursor.transform.position = new Vector3(_selectedVoxel.x, _selectedVoxel.y, _selectedVoxel.z);
            }
            else if (chunkVoxel != null)
            {
                // A chunk hit removes nothing; it shrinks the cursor to one unit and places it on
                // that voxel.
                cursor.changeToSize(Vector3.one);
                _selectedVoxel = (chunkHit.point - (chunkHit.normal / 2)).ToGrid();
                cursor.transform.position = new Vector3(_selectedVoxel.x, _selectedVoxel.y, _selectedVoxel.z);
            }
            // A tap on empty space in color mode, with a tool other than select, toggles the
            // cursor; every other single tap shows it.
            if (hits.Length == 0 && _interface.SelectedTool != EditorTool.SELECT && _interface.SelectedMode == EditorMode.COLOR)
            {
                if (cursor.isCursorVisible)
                {
                    cursor.hide();
                }
                else
                {
                    cursor.show();
                }
            }
            else
            {
                cursor.show();
            }
        }
        if (gesture.tapCount > 1)
        {
            cursor.show();
        }
    }

    public override void longTap(Gesture gesture)
    {
        base.longTap(gesture);
        // Swipe ignores input while this flag is set, and the shown code does not clear it.
        _flags._isLongTap = true;
    }

    public override void swipe(Gesture gesture)
    {
        if (!_flags._isLongTap)
        {
            Touch touch = Input.GetTouch(0);
            if (Input.touchCount == 1 && !_flags._isSwipeModeTranslate)
            {
                if (_flags._isGridMode)
                {
                    Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(touch.position);
                    RaycastHit[] hits = Physics.RaycastAll(ray);
                    GameObject gridVoxel = null;
                    RaycastHit gridHit = new RaycastHit();
                    foreach (RaycastHit hit in hits)
                    {
                        if (hit.transform.gameObject.layer == LayerMask.NameToLayer("grid"))
                        {
                            gridVoxel = hit.transform.gameObject;
                            gridHit = hit;
                        }
                    }
                    if (gridVoxel != null)
                    {
                        _selectedVoxel = (gridHit.point - (gridHit.normal / 2)).ToGrid();
                        BloxManager blox = (BloxManager)FindObjectOfType(typeof(BloxManager));
                        // The third argument is false until the first successful removal during
                        // this touch and true for later ones; touch resets the flag.
                        bool removed = blox.RemoveVoxel(_selectedVoxel, true, !_flags._isSwipeFirstDispatch);
                        if (removed)
                        {
                            _flags._isSwipeFirstDispatch = false;
                        }
                        cursor.transform.position = new Vector3(_selectedVoxel.x, _selectedVoxel.y, _selectedVoxel.z);
                    }
                }
                else
                {
                    // Pivots on the cursor box centre: its position plus half of its width, height
                    // and depth taken as integers.
                    Vector3int center = cursor.getPosition() + new Vector3int((int)cursor.width, (int)cursor.height, (int)cursor.depth) / 2;
                    Vector3 pivot = new Vector3(center.x, center.y, center.z);
                    // The axis is perpendicular to the drag in screen space, moved into world
                    // space, so a horizontal drag turns the camera around its own up direction.
                    Vector3 axis = _bloxCamera.mainCamera.transform.TransformDirection(new Vector3(-touch.deltaPosition.y, touch.deltaPosition.x, 0.0f));
                    // The angle grows with drag length, frame time and the configured rotate
                    // speed.
                    _bloxCamera.mainCamera.transform.RotateAround(pivot, axis, model.toolsSettings.RotateSpeed * touch.deltaPosition.magnitude * Time.deltaTime);
                }

            }
            else if (Input.touchCount == 2 || _flags._isSwipeModeTranslate)
            {
                // Once set, panning continues even if one finger lifts, until the next touch
                // clears the flag.
                _flags._isSwipeModeTranslate = true;
                // Pans opposite the drag, scaled by a tenth of the orthographic size; a size of 20
                // gives a factor of 2, so a zoomed-out view moves faster.
                _bloxCamera.mainCamera.transform.Translate(-touch.deltaPosition * Time.deltaTime * (_bloxCamera.OrthographicSize / 10));
            }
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
}
