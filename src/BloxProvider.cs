/*
 * Exposes one static string naming the blox data loading method.
 */
using UnityEngine;

public class BloxProvider : MonoBehaviour
{
    public static string METHOD_LOADBLOXDATA = "loadBloxData";
}
