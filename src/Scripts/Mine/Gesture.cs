using UnityEngine;

/// <summary>
/// A gesture that the GestureRecognizer saw
/// </summary>
public class Gesture
{
    public enum Type
    {
        SHAKE,
        TOUCH,
        TAP,
        LONG_TAP,
        SWIPE,
        PINCH,
        ROTATE,
        RELEASE
    }

    public Type type;
    public int tapCount;
    public Touch? touch;
    // PINCH: Vector3.back when the fingers close, Vector3.forward when they open
    public Vector3 direction;

    public Gesture(Type pType, Touch? pTouch)
    {
        type = pType;
        touch = pTouch;
    }
}
