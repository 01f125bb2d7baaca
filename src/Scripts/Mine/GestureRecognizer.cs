/*
 * Each frame, reads Input's acceleration and touches and follows one touch sequence, from the
 * first finger down until every finger has ended. It calls the delegate with SHAKE, TOUCH, SWIPE,
 * PINCH, ROTATE, LONG_TAP, TAP and RELEASE. The fields carry that sequence and a waiting multitap
 * from frame to frame. With multitap, a tap reaches the delegate only after the RELEASE of its
 * last touch, in a later frame with no fingers down.
 */
using UnityEngine;

/// <summary>
/// Turns the device's touches and acceleration into gestures, each frame, and hands them to its Delegate
/// </summary>
public class GestureRecognizer : MonoBehaviour
{
    private const float LONG_TAP_TIME = 0.5f;       // a still finger held that long makes a long tap
    private const float MULTITAP_TIME = 0.3f;       // a tap waits that long for the next one
    private const float STILL_DISTANCE = 10f;       // pixels a tapping finger may stray
    private const float SHAKE_ACCELERATION = 2f;    // in g

    public bool isMultitapEnabled = true;

    private GestureRecognized _delegate;
    private bool _isDown;
    private bool _isStill;
    private bool _isLongTap;
    private Vector2 _startPosition;
    private float _startTime;
    private bool _isTapWaiting;
    private int _tapCount;
    private float _lastTapTime;
    private Touch _lastTap;

    public GestureRecognized Delegate
    {
        get
        {
            return _delegate;
        }

        set
        {
            _delegate = value;
        }
    }

    private void Update()
    {
        // Checked in every frame, touches or not, so acceleration held above 2 g sends one SHAKE
        // per frame.
        if (Input.acceleration.magnitude > SHAKE_ACCELERATION)
        {
            dispatch(new Gesture(Gesture.Type.SHAKE, null));
        }

        if (Input.touchCount == 0)
        {
            // A waiting tap is sent only in a frame with no touches: taps lifted at 1.0 s and 1.2
            // s leave a count of 2, sent in the first touch-free frame after 1.5 s.
            if (_isTapWaiting && Time.time - _lastTapTime > MULTITAP_TIME)
            {
                _isTapWaiting = false;
                dispatchTap(_lastTap, _tapCount);
            }
            return;
        }

        Touch first = Input.GetTouch(0);
        if (!_isDown)
        {
            _isDown = true;
            _isStill = true;
            _isLongTap = false;
            _startPosition = first.position;
            _startTime = Time.time;
            dispatch(new Gesture(Gesture.Type.TOUCH, first));
        }

        if (Input.touchCount == 1)
        {
            if (first.phase == TouchPhase.Moved)
            {
                // Stillness is lost for good once the finger is more than 10 pixels from where it
                // started. Straying 8 pixels and coming back keeps it.
                _isStill = _isStill && Vector2.Distance(first.position, _startPosition) <= STILL_DISTANCE;
                dispatch(new Gesture(Gesture.Type.SWIPE, first));
            }
            // Fires at most once per sequence, and setting _isLongTap keeps the lift from also
            // making a tap.
            if (_isStill && !_isLongTap && first.phase != TouchPhase.Ended && Time.time - _startTime >= LONG_TAP_TIME)
            {
                _isLongTap = true;
                dispatch(new Gesture(Gesture.Type.LONG_TAP, first));
            }
        }
        else
        {
            // A second finger ends stillness, so a two-finger sequence gives neither a tap nor a
            // long tap.
            _isStill = false;
            Touch second = Input.GetTouch(1);
            if (first.phase == TouchPhase.Moved || second.phase == TouchPhase.Moved)
            {
                dispatch(twoFingers(first, second));
            }
        }

        if (isLifted())
        {
            _isDown = false;
            if (_isStill && !_isLongTap)
            {
                tap(first);
            }
            dispatch(new Gesture(Gesture.Type.RELEASE, first));
        }
    }

    private bool isLifted()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase != TouchPhase.Ended)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The way two fingers move the most: the same way (SWIPE), apart or closer (PINCH), or around each other (ROTATE)
    /// </summary>
    private Gesture twoFingers(Touch pFirst, Touch pSecond)
    {
        // before and after are the gap between the fingers last frame and now. together is their
        // mean movement, apart is the change in gap, and around is the arc each finger moves about
        // their midpoint. From (0, 0) and (100, 0), moving by (-10, 0) and (10, 0) gives together
        // 0, apart 20 and around 0, so the result is PINCH, forward. Ties go to SWIPE, then PINCH.
        Vector2 before = (pFirst.position - pFirst.deltaPosition) - (pSecond.position - pSecond.deltaPosition);
        Vector2 after = pFirst.position - pSecond.position;
        float together = ((pFirst.deltaPosition + pSecond.deltaPosition) / 2).magnitude;
        float apart = after.magnitude - before.magnitude;
        float around = Vector2.Angle(before, after) * Mathf.Deg2Rad * after.magnitude / 2;

        if (together >= Mathf.Abs(apart) && together >= around)
        {
            return new Gesture(Gesture.Type.SWIPE, pFirst);
        }
        if (Mathf.Abs(apart) >= around)
        {
            Gesture pinch = new Gesture(Gesture.Type.PINCH, pFirst);
            pinch.direction = apart < 0 ? Vector3.back : Vector3.forward;
            return pinch;
        }
        return new Gesture(Gesture.Type.ROTATE, pFirst);
    }

    /// <summary>
    /// With multitap, the tap waits for the ones that follow it closely, and comes once with their count
    /// </summary>
    private void tap(Touch pTouch)
    {
        if (!isMultitapEnabled)
        {
            dispatchTap(pTouch, 1);
            return;
        }
        // Each tap before the wait runs out adds one and restarts the wait, so three quick taps
        // come as one TAP with tapCount 3.
        _tapCount = _isTapWaiting ? _tapCount + 1 : 1;
        _isTapWaiting = true;
        _lastTapTime = Time.time;
        _lastTap = pTouch;
    }

    private void dispatchTap(Touch pTouch, int pTapCount)
    {
        Gesture gesture = new Gesture(Gesture.Type.TAP, pTouch);
        gesture.tapCount = pTapCount;
        dispatch(gesture);
    }

    private void dispatch(Gesture pGesture)
    {
        if (_delegate != null)
        {
            _delegate(pGesture);
        }
    }
}
