/*
 * Paint tool: a tap on a voxel sends ShowLoading to the native app, then has the BloxManager fill
 * from the voxel under the finger with the selected color.
 */
using UnityEngine;

public class PaintTool : AbstractTool
{
    // fills the voxels of the same color joined to the one tapped
    public override void tap(Gesture gesture)
    {
        Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(gesture.touch.Value.position);
        RaycastHit chunkHit = new RaycastHit();
        if (Physics.Raycast(ray, out chunkHit, Mathf.Infinity, 1 << LayerMask.NameToLayer("chunk")))
        {
            BloxManager blox = (BloxManager)FindObjectOfType(typeof(BloxManager));
            _selectedVoxel = (chunkHit.point - (chunkHit.normal / 2)).ToGrid();
            appManager.externalInterface.send("ShowLoading");
            blox.paint(_selectedVoxel, new VoxelStyle(_interface.selectedColor));
        }
    }
}
