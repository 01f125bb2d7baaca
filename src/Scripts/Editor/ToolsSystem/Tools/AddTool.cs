/*
 * Add tool: a tap on a voxel face adds a voxel of the selected color in the empty cell beside that
 * face and moves the cursor there. The cursor is shown after every tap. A long tap sets the
 * long-tap flag after the base handling.
 */
using UnityEngine;

public class AddTool : AbstractTool
{
    public override void tap(Gesture gesture)
    {
        Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(gesture.touch.Value.position);
        RaycastHit chunkHit = new RaycastHit();
        if (Physics.Raycast(ray, out chunkHit, Mathf.Infinity, 1 << LayerMask.NameToLayer("chunk")))
        {
            BloxManager blox = (BloxManager)FindObjectOfType(typeof(BloxManager));
            _selectedVoxel = (chunkHit.point + (chunkHit.normal / 2)).ToGrid();
            blox.AddVoxel(_selectedVoxel, new VoxelStyle(_interface.selectedColor), true, false);
            cursor.transform.position = new Vector3(_selectedVoxel.x, _selectedVoxel.y, _selectedVoxel.z);
        }
        cursor.show();
    }

    public override void longTap(Gesture gesture)
    {
        base.longTap(gesture);
        _flags._isLongTap = true;
    }
}
