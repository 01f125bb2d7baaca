/*
 * Pen-add tool: a single tap on the cursor or its grid adds a voxel of the selected color in the
 * tapped cell. A single tap on a bare voxel face only moves a one-cell cursor to the empty cell
 * beside it. The cursor is shown after every tap, and a one-finger swipe in grid mode draws along
 * the grid.
 */
using UnityEngine;

public class PenAddTool : AbstractTool
{
    public override void tap(Gesture gesture)
    {
        if (gesture.tapCount == 1)
        {
            Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(gesture.touch.Value.position);
            RaycastHit hit = new RaycastHit();
            BloxManager blox = (BloxManager)FindObjectOfType(typeof(BloxManager));
            // The layers are tried in the order cursor, grid, chunk, so while the ray meets the
            // cursor's box, a voxel behind it is not reached.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("cursor")))
            {
                _selectedVoxel = (hit.point - (hit.normal / 2)).ToGrid();
                blox.AddVoxel(_selectedVoxel, new VoxelStyle(_interface.selectedColor), true, false);
            }
            else if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("grid")))
            {
                _selectedVoxel = (hit.point - (hit.normal / 2)).ToGrid();
                blox.AddVoxel(_selectedVoxel, new VoxelStyle(_interface.selectedColor), true, false);
                cursor.transform.position = new Vector3(_selectedVoxel.x, _selectedVoxel.y, _selectedVoxel.z);
            }
            else if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("chunk")))
            {
                cursor.changeToSize(Vector3.one);
                // Adding half the normal steps out of the hit voxel into its empty neighbour: a
                // hit at (2.5, 1, 0) with normal (1, 0, 0) puts the cursor at (3, 1, 0).
                _selectedVoxel = (hit.point + (hit.normal / 2)).ToGrid();
                cursor.transform.position = new Vector3(_selectedVoxel.x, _selectedVoxel.y, _selectedVoxel.z);
            }
        }
        cursor.show();
    }

    public override void longTap(Gesture gesture)
    {
        base.longTap(gesture);
        _flags._isLongTap = true;
    }

    // a swipe that starts on the grid draws under the finger, in one undo step
    public override void swipe(Gesture gesture)
    {
        if (_flags._isGridMode && !_flags._isLongTap && Input.touchCount == 1 && !_flags._isSwipeModeTranslate)
        {
            Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(Input.GetTouch(0).position);
            RaycastHit gridHit = new RaycastHit();
            if (Physics.Raycast(ray, out gridHit, Mathf.Infinity, 1 << LayerMask.NameToLayer("grid")))
            {
                _selectedVoxel = (gridHit.point - (gridHit.normal / 2)).ToGrid();
                BloxManager blox = (BloxManager)FindObjectOfType(typeof(BloxManager));
                // The first voxel added opens a new undo step, and the flag then makes later ones
                // join it. While adds fail, the flag stays set, so the next success still opens
                // the step.
                if (blox.AddVoxel(_selectedVoxel, new VoxelStyle(_interface.selectedColor), true, !_flags._isSwipeFirstDispatch))
                {
                    _flags._isSwipeFirstDispatch = false;
                }
                cursor.transform.position = new Vector3(_selectedVoxel.x, _selectedVoxel.y, _selectedVoxel.z);
            }
        }
        else
        {
            base.swipe(gesture);
        }
    }
}
