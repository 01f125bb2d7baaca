using System.Globalization;
using UnityEngine;

public static class ColorUtils
{
    /// <summary>
    /// Color of a "RRGGBB" or "RRGGBBAA" hex string
    /// </summary>
    public static Color getColorByHexString(string pHex)
    {
        float r = byteAt(pHex, 0) / 255f;
        float g = byteAt(pHex, 2) / 255f;
        float b = byteAt(pHex, 4) / 255f;
        float a = pHex.Length >= 8 ? byteAt(pHex, 6) / 255f : 1f;
        return new Color(r, g, b, a);
    }

    /// <summary>
    /// "RRGGBB" hex string of a color, alpha left out
    /// </summary>
    public static string getHexStringFromColor(this Color pColor)
    {
        return toByte(pColor.r).ToString("X2") + toByte(pColor.g).ToString("X2") + toByte(pColor.b).ToString("X2");
    }

    private static int byteAt(string pHex, int pIndex)
    {
        return int.Parse(pHex.Substring(pIndex, 2), NumberStyles.HexNumber);
    }

    private static int toByte(float pChannel)
    {
        return Mathf.RoundToInt(Mathf.Clamp(pChannel, 0f, 1f) * 255f);
    }
}
