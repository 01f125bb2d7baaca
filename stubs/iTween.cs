// Stand-in for the iTween tweening plug-in: each tween jumps to its end value at once.
using System.Collections;
using UnityEngine;

public class iTween
{
    public enum EaseType
    {
        linear
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        target.transform.position = (Vector3)args["position"];
    }

    // "rotation" as Euler angles or as a Quaternion
    public static void RotateTo(GameObject target, Hashtable args)
    {
        object rotation = args["rotation"];
        target.transform.rotation = rotation is Quaternion ? (Quaternion)rotation : Quaternion.Euler((Vector3)rotation);
    }

    // calls "onupdate" on "onupdatetarget" with the "to" value
    public static void ValueTo(GameObject target, Hashtable args)
    {
        ((GameObject)args["onupdatetarget"]).SendMessage((string)args["onupdate"], args["to"]);
    }
}
