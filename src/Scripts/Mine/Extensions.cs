using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// The grid cell that holds the point
    /// </summary>
    public static Vector3int ToGrid(this Vector3 pPoint)
    {
        return new Vector3int(Mathf.RoundToInt(pPoint.x), Mathf.RoundToInt(pPoint.y), Mathf.RoundToInt(pPoint.z));
    }

    /// <summary>
    /// The axis the object is looking along (GameObjectUtils.LookDirection)
    /// </summary>
    public static Vector3 LookDirection(this GameObject pTarget, bool debug = false)
    {
        return GameObjectUtils.LookDirection(pTarget, debug);
    }

    /// <summary>
    /// Same keys, each voxel cloned: the copies can be changed without touching the original
    /// </summary>
    public static Dictionary<Vector3int, VoxelData> CloneWithVector3Key(this Dictionary<Vector3int, VoxelData> pVoxels)
    {
        Dictionary<Vector3int, VoxelData> lClone = new Dictionary<Vector3int, VoxelData>(pVoxels.Comparer);
        foreach (KeyValuePair<Vector3int, VoxelData> lPair in pVoxels)
        {
            lClone.Add(lPair.Key, lPair.Value.Clone() as VoxelData);
        }
        return lClone;
    }
}
