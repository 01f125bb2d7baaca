/*
 * Static helpers that snap an object's facing to the nearest world axis and dump a transform
 * hierarchy as indented text. The direction helper converts a local direction to world space,
 * measures its angle to each of the six axis vectors and returns the closest one. With debug on,
 * it also draws coloured lines from the object's position. The text dump recurses through child
 * transforms and adds one tab per depth level.
 */
using UnityEngine;

public class GameObjectUtils
{
    public GameObjectUtils()
    {
    }

    /// <summary>
    /// Determines the direction the object is looking to
    /// </summary>
    /// <param name="pTarget">The targeted game object</param>
    /// <returns>The direction</returns>
    public static Vector3 LookDirection(GameObject pTarget, bool debug = false)
    {
        // Vector3.forward is Unity's default local facing, so this overload snaps the object's own
        // forward axis.
        return LookDirection(pTarget, Vector3.forward, debug);
    }

    /// <summary>
    /// Determines the direction the object is looking to
    /// </summary>
    /// <param name="pTarget">The targeted game object</param>
    /// <param name="localDirection">The original looking direction of the object</param>
    /// <returns>The direction</returns>
    public static Vector3 LookDirection(GameObject pTarget, Vector3 localDirection, bool debug = false)
    {

        // TransformDirection applies rotation only, so the object's position and scale do not
        // change the result.
        Vector3 lLookDirection = pTarget.transform.TransformDirection(localDirection);

        float lRight = Vector3.Angle(lLookDirection, Vector3.right);
        float lLeft = Vector3.Angle(lLookDirection, Vector3.left);
        float lUp = Vector3.Angle(lLookDirection, Vector3.up);
        float lDown = Vector3.Angle(lLookDirection, Vector3.down);
        float lForward = Vector3.Angle(lLookDirection, Vector3.forward);
        float lBackward = Vector3.Angle(lLookDirection, Vector3.back);

        // The smallest angle picks the axis. For example, the world direction (0.9, 0.1, 0) is
        // about 6° from right and 84° from up, so right wins.
        float lMin = Mathf.Min(lRight, lLeft, lUp, lDown, lForward, lBackward);

        if (debug)
        {
            // White is the actual look direction, drawn 10 units long; the six axis lines after it
            // use distinct colours.
            Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + lLookDirection * 10, Color.white);
            Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.right * 10, Color.red);
            Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.left * 10, ColorUtils.getColorByHexString("ff6666"));
            Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.up * 10, Color.green);
            Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.down * 10, ColorUtils.getColorByHexString("66ff66"));
            Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.forward * 10, Color.blue);
            Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.back * 10, ColorUtils.getColorByHexString("6666ff"));
        }

        // Ties are settled in this order: right, left, up, down, forward, back. A direction
        // exactly 45° between right and up returns right.
        if (lRight == lMin)
        {
            if (debug)
            {
                // A shorter yellow line of 5 units marks the chosen axis on top of the longer axis
                // lines.
                Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.right * 5, Color.yellow);
            }
            return Vector3.right;
        }
        else if (lLeft == lMin) {
            if (debug)
            {
                Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.left * 5, Color.yellow);
            }
            return Vector3.left;
        }
        else if (lUp == lMin) {
            if (debug)
            {
                Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.up * 5, Color.yellow);
            }
            return Vector3.up;
        }
        else if (lDown == lMin) {
            if (debug)
            {
                Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.down * 5, Color.yellow);
            }
            return Vector3.down;
        }
        else if (lForward == lMin) {
            if (debug)
            {
                Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.forward * 5, Color.yellow);
            }
            return Vector3.forward;
        }
        else if (lBackward == lMin) {
            if (debug)
            {
                Debug.DrawLine(pTarget.transform.position, pTarget.transform.position + Vector3.back * 5, Color.yellow);
            }
            return Vector3.back;
        }
        return Vector3.zero;
    }

    public static string GameObjectToString(GameObject obj, int depth=0)
    {
        string lResult = string.Empty;
        // Adds one tab per depth level, so each child is indented one step further than its
        // parent.
        for (int d = 0; d < depth; d++)
        {
            lResult += "\t";
        }

        // Each object starts on a new line, so the whole result begins with a newline character.
        lResult = "\n" + lResult + obj.name + " - Pos : " + obj.transform.position + " - Rot : " + obj.transform.rotation.eulerAngles + " - Scale : " + obj.transform.localScale;
        // Iterating a Transform yields its direct children, and the recursion walks the whole
        // subtree depth-first.
        foreach (Transform t in obj.transform)
        {
            lResult += GameObjectToString(t.gameObject, depth + 1);
        }
        return lResult;
    }
}
