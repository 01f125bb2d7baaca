/*
 * Stores one voxel: its grid cell, its style (null until assigned) and two flags. isLandLocked is
 * preserved by Clone and excluded by the OBJ exporter.
 */
using UnityEngine;

public class VoxelData : System.ICloneable {
	public bool isLandLocked = false;
	public bool isTreated = false;

	//a voxel with no style yet
	public VoxelData(Vector3int pPosition)
	{
		_position = pPosition;
	}

	public VoxelData(Vector3int pPosition, VoxelStyle pVoxelStyle)
	{
		_position = pPosition;
		_voxelStyle = pVoxelStyle;
	}

	public VoxelData(Vector3int pPosition, VoxelStyle pVoxelStyle, bool pIsLandLocked)
	{
		_position = pPosition;
		_voxelStyle = pVoxelStyle;
		isLandLocked = pIsLandLocked;
	}

	/// <summary>
	/// Copies position, style and isLandLocked only; isTreated is not passed on, so the clone
	/// starts with false.
	/// </summary>
	public object Clone()
	{
		return new VoxelData( _position, _voxelStyle, isLandLocked);
	}

	private Vector3int _position;
	public Vector3int Position {
		get {
			return _position;
		}
		set {
			_position = value;
		}
	}
	
	private VoxelStyle _voxelStyle;
	public VoxelStyle VoxelStyle {
		get {
			return _voxelStyle;
		}
		set {
			_voxelStyle = value;
		}
	}
}
