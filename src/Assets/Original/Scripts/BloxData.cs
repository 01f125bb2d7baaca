/*
 * Holds a voxel model as a dictionary from grid position to VoxelData, where each position holds
 * at most one voxel. It can load the model from JSON, merge in another model, serialise it back to
 * JSON relative to a bounding box, and look up the voxel next to a cell. The exporter uses the
 * neighbour lookup to decide which cube faces are exposed.
 */
using UnityEngine;
using System.Runtime;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class BloxData {
	public enum Direction {
		XMINUS,
		XPLUS,
		YMINUS,
		YPLUS,
		ZMINUS,
		ZPLUS
	}
	
	// DATA STRUCTURE
	private Dictionary<Vector3int, VoxelData> _voxels;
	public Dictionary<Vector3int, VoxelData> Voxels {
		get {
			return _voxels;
		}
		
		set {
			_voxels = value;
		}	
	}
	
	// PUBLIC API
	public BloxData(Dictionary<Vector3int, VoxelData> pVoxels = null)
	{
		// A non-null dictionary is used as given rather than copied, so the caller and this
		// instance share it.
		_voxels = pVoxels == null ? new Dictionary<Vector3int, VoxelData>() : pVoxels;
	}

    public BloxData Clone() {
        return new BloxData(_voxels.CloneWithVector3Key());
    }

	/// <summary>
	/// Replaces the whole voxel set with the parsed result; nothing from the previous set is kept.
	/// </summary>
	public void parseData(string pData, Dictionary<Color, Color> replaceColors = null, Vector3int? offset = null )
	{		
		_voxels = BloxDataParser.parseJSON(pData, replaceColors, offset);
	}	
	
	/// <summary>
	/// Remove followed by Add makes an incoming voxel overwrite any voxel at the same position. The
	/// VoxelData objects are inserted as they are, so both models share them, and clearing
	/// isLandLocked also changes them in pData.
	/// </summary>
	public void addData(BloxData pData, bool pForceNotLandLocked = false)
	{
		foreach(VoxelData voxelData in pData.Voxels.Values)
		{
			if(pForceNotLandLocked) voxelData.isLandLocked = false;
			_voxels.Remove(voxelData.Position);
			_voxels.Add(voxelData.Position, voxelData);
		}
	}
	
	public string ToString(Bounds bounds)
	{
        // Adding 0.5 and truncating turns the bounds minimum into an integer origin, e.g. min
        // (2.5, 0.5, 4.5) becomes (3, 1, 5), and every position is written relative to it.
        Vector3 min = bounds.min + new Vector3(0.5f, 0.5f, 0.5f);
        Vector3int min_int = new Vector3int((int)min.x, (int)min.y, (int)min.z);
        
        StringBuilder sb = new StringBuilder("[");
		
		foreach(VoxelData v in _voxels.Values)
		{
			// Each entry is written as [x,y,z,colour,landlocked] with a leading comma.
			sb.Append(",[" + (v.Position.x - min_int.x) + "," + (v.Position.y - min_int.y) + "," + (v.Position.z - min_int.z) + "," + ColorUtils.getHexStringFromColor(v.VoxelStyle.color) + "," + (v.isLandLocked ? "1" : "0") + "]");
		}
		// Drops the comma after the opening bracket. An empty model yields "[]".
		if (sb.Length > 1) sb.Remove(1,1);
		sb.Append("]");
		
		return sb.ToString();
	}
	
	/// <summary>
	/// Steps one cell from pPosition along the given axis and returns the voxel there, or null if
	/// that cell is empty.
	/// </summary>
	public VoxelData getNeighbour(Direction pDirection, Vector3int pPosition)
	{	
		switch(pDirection)
		{
			case Direction.XMINUS:
				pPosition.x--;
				break;
			case Direction.XPLUS:
				pPosition.x++;
				break;
			case Direction.YMINUS:
				pPosition.y--;
				break;
			case Direction.YPLUS:
				pPosition.y++;
				break;
			case Direction.ZMINUS:
				pPosition.z--;
				break;
			case Direction.ZPLUS:
				pPosition.z++;
				break;
		}
		VoxelData result = null;
		_voxels.TryGetValue(pPosition, out result);
		return result;

	}
}
