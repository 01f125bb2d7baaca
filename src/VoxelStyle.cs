using UnityEngine;

/// <summary>
/// Stores voxel "style", basically just color
/// </summary>
public class VoxelStyle
{
	
	public Color color;

    public VoxelStyle(Color pColor)
    {
        color = pColor;
    }

    /// <summary>
    /// Compares two VoxelStyles.
    /// </summary>
    /// <param name="pVoxel">VoxelStyle to compare with</param>
    /// <returns>True if blox colors are equal</returns>
    public bool isEqualTo(VoxelStyle pVoxel)
    {
        // Unity's Color equality tolerates tiny float differences; a null pVoxel throws.
        return color == pVoxel.color;
    }

    public string getIdentifier()
    {
        // Alpha becomes two uppercase hex digits, e.g. a = 1 gives "FF".
        return "style_c-" + color.getHexStringFromColor() + "_a-"+ Mathf.RoundToInt(color.a * 255).ToString("X2");
    }
}
