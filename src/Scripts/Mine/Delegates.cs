/*
 * Declares delegate signatures: two callbacks with no parameters, one taking a string message and
 * one taking a Gesture.
 */
using UnityEngine;

public delegate void BloxRendererComplete();
public delegate void BloxLoaded();
public delegate void ExternalInterfaceDelegate(string pMessage);
public delegate void GestureRecognized(Gesture gesture);
