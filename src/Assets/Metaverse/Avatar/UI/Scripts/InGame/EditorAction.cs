/*
 * Pairs a voxel dictionary keyed by integer position with an action kind; the constructor keeps
 * the given dictionary reference, and Voxels returns that same reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorAction {
    private Dictionary<Vector3int, VoxelData> _voxels;
    private ActionType _type;
    public enum ActionType{NORMAL,PAINT,ROTATE,MIRROR};
    public EditorAction(Dictionary<Vector3int, VoxelData> pVoxels, ActionType pActionType = ActionType.NORMAL)
    {
        _voxels = pVoxels;
        _type = pActionType;
    }
    public Dictionary<Vector3int, VoxelData> Voxels {
        get{ return _voxels;}
    }
    public ActionType Type {
        get {return _type;}
    }
}
