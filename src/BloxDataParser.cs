using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class BloxDataParser : MonoBehaviour
{

    /// <summary>
    /// Parse blox data and convert those to BloxData coordinates and styles
    /// It will also replace the color to custom color using the replaceColors dictionary
    /// Returns a new Blox and that will also store it in the field variable, bloxData
    /// </summary>
    public static Dictionary<Vector3int, VoxelData> parse(String pData, Dictionary<Color, Color> replaceColors = null, Vector3int? offset = null)
    {
        // init return values
        Dictionary<Vector3int, VoxelData> voxels = new Dictionary<Vector3int, VoxelData>(new Vector3Comparer());

        // remove comments from data
        const string pattern = @"/\*[^*]*\*/";
        string replacement = string.Empty;
        Regex rgx = new Regex(pattern);
        pData = rgx.Replace(pData, replacement);

        // extract blox data
        char[] delimiters = new char[] { '\r', '\n' };
        string[] bloxesData = pData.Split(delimiters);

        foreach (string bloxData in bloxesData)
        {
            // audit / comment out part
            if (string.IsNullOrEmpty(bloxData) || bloxData.StartsWith("//"))
            {
                continue;
            }

            // extract positions, color and islandlocked
            string[] entries = bloxData.Split('|');
            string[] positionRepresentation = entries[0].Split(';');
            int xPos = int.Parse(positionRepresentation[0]);
            int yPos = int.Parse(positionRepresentation[1]);
            int zPos = int.Parse(positionRepresentation[2]);
            Vector3int position = new Vector3int(xPos, yPos, zPos);

            // apply offset if it is provided
            if (offset.HasValue)
            {
                position += offset.Value;
            }

            string[] colorRepresentation = entries[1].Split(';');
            Color color = ColorUtils.getColorByHexString(colorRepresentation[0]);

            // replace color
            if (replaceColors != null)
            {
                color = replaceColors.ContainsKey(color) ? replaceColors[color] : color;
            }

            // store data
            VoxelData voxelData = new VoxelData(position, new VoxelStyle(color));
            voxelData.isLandLocked = (entries[2] == "1") ? true : false;

            try
            {
                if (!voxels.ContainsKey(position))
                {
                    voxels.Add(position, voxelData);
                }

            }
            catch (Exception e)
            {
                Dbg.Log(e.Message);
            }
        }

        return voxels;
    }


    /// <summary>
    /// Parse blox data and convert those to BloxData coordinates and styles
    /// It will also replace the color to custom color using the replaceColors dictionary
    /// Returns a new Blox and that will also store it in the field variable, bloxData
    /// </summary>
    public static Dictionary<Vector3int, VoxelData> parseJSON(String pData, Dictionary<Color, Color> replaceColors = null, Vector3int? offset = null)
    {
        // init return values
        Dictionary<Vector3int, VoxelData> voxels = new Dictionary<Vector3int, VoxelData>(new Vector3Comparer());

        // replace [[ by [
        string pattern = @"\[\[";
        string replacement = @"[";
        Regex rgx = new Regex(pattern);
        pData = rgx.Replace(pData, replacement);

        // replace ]] by ]
        pattern = @"\]\]";
        replacement = @"]";
        rgx = new Regex(pattern);
        pData = rgx.Replace(pData, replacement);

        // replace "][ by ];[
        pattern = @"\],\[";
        replacement = @"];[";
        rgx = new Regex(pattern);
        pData = rgx.Replace(pData, replacement);

        // extract blox data
        char[] delimiters = new char[] { ';' };
        string[] bloxesData = pData.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < bloxesData.Length; i++)
        {
            // Prepare real data format

            delimiters = new char[] { ',' };
            var dataParts = bloxesData[i].Split(delimiters, StringSplitOptions.RemoveEmptyEntries);


            int xPos = 0;
            int yPos = 0;
            int zPos = 0;
            string color = string.Empty;
            string isLand = string.Empty;

            if (dataParts.Length == 5)
            {
                var x = dataParts[0].Replace("[", string.Empty);
                var y = dataParts[1];
                var z = dataParts[2];
                var c = dataParts[3];
                var il = dataParts[4].Replace("]", string.Empty);

                xPos = int.Parse(x);
                yPos = int.Parse(y);
                zPos = int.Parse(z);
                color = c;
                isLand = il;
            } 
            else if (dataParts.Length == 6)
            {
                var x = dataParts[0].Replace("[", string.Empty);
                var y = dataParts[1];
                var z = dataParts[2];
                var c = dataParts[3];
                var a = dataParts[4];
                var il = dataParts[5].Replace("]", string.Empty);

                xPos = int.Parse(x);
                yPos = int.Parse(y);
                zPos = int.Parse(z);
                color = int.Parse(c).ToString("X6") + int.Parse(a).ToString("X2");
                isLand = il;
            }

            

            // extract positions, color and islandlocked
            
            Vector3int position = new Vector3int(xPos, yPos, zPos);

            // apply offset if it is provided
            if (offset.HasValue)
            {
                position += offset.Value;
            }

           Color colorHex = ColorUtils.getColorByHexString(color);

            // replace color
            if (replaceColors != null)
            {
                colorHex = replaceColors.ContainsKey(colorHex) ? replaceColors[colorHex] : colorHex;
            }

            // store data
            VoxelData voxelData = new VoxelData(position, new VoxelStyle(colorHex));
            voxelData.isLandLocked = (isLand == "1") ? true : false;

            try
            {
                if (!voxels.ContainsKey(position))
                {
                    voxels.Add(position, voxelData);
                }

            }
            catch (Exception e)
            {
                Dbg.Log(e.Message);
            }
        }

        return voxels;
    }
}
