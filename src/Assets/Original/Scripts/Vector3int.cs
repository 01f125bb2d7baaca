using UnityEngine;

/// <summary>
/// Integer position of a voxel in the blox grid.
/// Keys the voxel dictionaries: equal when x, y and z are.
/// </summary>
public struct Vector3int {
	public int x;
	public int y;
	public int z;

	public Vector3int(int pX, int pY, int pZ)
	{
		x = pX;
		y = pY;
		z = pZ;
	}

	public static Vector3int zero {
		get {
			return new Vector3int(0, 0, 0);
		}
	}

	public static Vector3int operator +(Vector3int a, Vector3int b)
	{
		return new Vector3int(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static Vector3int operator -(Vector3int a, Vector3int b)
	{
		return new Vector3int(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	// a step in world units, back on the grid
	public static Vector3int operator +(Vector3int a, Vector3 b)
	{
		return (new Vector3(a.x, a.y, a.z) + b).ToGrid();
	}

	public static Vector3 operator +(Vector3 a, Vector3int b)
	{
		return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static Vector3int operator /(Vector3int a, float d)
	{
		return new Vector3int((int)(a.x / d), (int)(a.y / d), (int)(a.z / d));
	}

	public override bool Equals(object other)
	{
		if (!(other is Vector3int)) {
			return false;
		}
		Vector3int v = (Vector3int)other;
		return x == v.x && y == v.y && z == v.z;
	}

	public override int GetHashCode()
	{
		return x * 73856093 ^ y * 19349663 ^ z * 83492791;
	}
}
