/*
 * Brush tool: a tap, or each frame of a brushing swipe, recolors the voxel under the finger with
 * the selected color through BloxManager.brush. Any other swipe goes to the base tool.
 */
using UnityEngine;

public class BrushTool : AbstractTool
{
    public override void tap(Gesture gesture)
    {
        brushAt(gesture.touch.Value, false);
    }

    // a swipe that starts on a voxel repaints the voxels under the finger, in one undo step
    public override void swipe(Gesture gesture)
    {
        if (_flags._isBrushFirstIn && !_flags._isLongTap && Input.touchCount == 1 && !_flags._isSwipeModeTranslate)
        {
            if (brushAt(Input.GetTouch(0), !_flags._isSwipeFirstDispatch))
            {
                _flags._isSwipeFirstDispatch = false;
            }
        }
        else
        {
            base.swipe(gesture);
        }
    }

    private bool brushAt(Touch pTouch, bool pSaveInCurrentAction)
    {
        Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(pTouch.position);
        RaycastHit chunkHit = new RaycastHit();
        if (Physics.Raycast(ray, out chunkHit, Mathf.Infinity, 1 << LayerMask.NameToLayer("chunk")))
        {
            BloxManager blox = (BloxManager)FindObjectOfType(typeof(BloxManager));
            // Stepping half the normal back from the surface lands inside the hit voxel: a hit at
            // (2.5, 1.2, 0.3) with normal (1, 0, 0) gives (2, 1.2, 0.3), the cell (2, 1, 0).
            _selectedVoxel = (chunkHit.point - (chunkHit.normal / 2)).ToGrid();
            blox.brush(_selectedVoxel, new VoxelStyle(_interface.selectedColor), true, pSaveInCurrentAction);
            return true;
        }
        return false;
    }
}
