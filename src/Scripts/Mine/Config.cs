/*
 * Loads the config text resource on the first lookup, keeps its name=value pairs in a static
 * dictionary, and answers every later lookup from it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build's settings, "name=value" lines of the Resources file config
/// </summary>
public class Config
{
    private static Dictionary<string, string> _vars;

    public static string getVar(string pName)
    {
        if (_vars == null)
        {
            _vars = new Dictionary<string, string>();
            TextAsset lFile = Resources.Load("config") as TextAsset;
            foreach (string lLine in lFile.text.Split('\n'))
            {
                int lEqual = lLine.IndexOf('=');
                // Lines with no '=' or nothing before it are skipped. A name given twice keeps its
                // last value, and unknown names give null.
                if (lEqual > 0)
                {
                    _vars[lLine.Substring(0, lEqual).Trim()] = lLine.Substring(lEqual + 1).Trim();
                }
            }
        }
        string lValue;
        _vars.TryGetValue(pName, out lValue);
        return lValue;
    }
}
