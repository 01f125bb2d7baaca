/*
 * Stores one avatar's definition: body choices as enums, eight facial and clothing features each
 * paired with a color replacement map, and references to the blox prefab, the provider and the
 * tool settings.
 */
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Data class : contain the avatar definition
/// </summary>
/// 
public class LBModel : ProjectModel
{

    public enum AvatarSex
    {
        MALE,
        FEMALE,
    }
    public enum AvatarWeight
    {
        SMALL,
        BIG
    }
    public enum AvatarChin
    {
        LIGHT,
        NORMAL,
        BOLD
    }
    
	/// <summary>
	/// Body choices for the avatar, each limited to the values of its enum.
	/// </summary>
	public AvatarSex sex;
	public AvatarWeight weight;
	public AvatarChin chin;
	
	/// <summary>
	/// Color-to-color maps shaped like the replaceColors argument of BloxDataParser, one for each
	/// feature below.
	/// </summary>
	public Dictionary<Color, Color> haircutsColors;
	public Dictionary<Color, Color> clothesColors;
	public Dictionary<Color, Color> shapeColors;
	public Dictionary<Color, Color> eyebrowColors;
	public Dictionary<Color, Color> eyeColors;
	public Dictionary<Color, Color> noseColors;
	public Dictionary<Color, Color> earColors;
	public Dictionary<Color, Color> mouthColors;
	
	public AvatarFeature haircut;
	public AvatarFeature clothes;
	public AvatarFeature shape;
	public AvatarFeature eyebrow;
	public AvatarFeature eye;
	public AvatarFeature nose;
	public AvatarFeature ear;
	public AvatarFeature mouth;
    
    public BloxManager bloxManagerPrefab;
    public BloxProvider bloxProvider;

    // Tool settings
	public ToolsSettings toolsSettings;
	
	
	// Use this for initialization
	void Start () {
    }

}
