/*
 * Passes each message straight to Unity's Debug.Log.
 */
using UnityEngine;

public class Dbg
{
    public static void Log(object pMessage)
    {
        Debug.Log(pMessage);
    }
}
