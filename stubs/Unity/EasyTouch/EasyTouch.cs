// Stand-in for the EasyTouch Unity store package (touch gestures): the static gesture events the game listens to and
// the Gesture they carry. There is no touch screen: the host or a test sends taps and double taps with
// RaiseSimpleTap/RaiseDoubleTap, which call the listeners at once.
using System;
using UnityEngine;

/// <summary>Touch gesture events.</summary>
public class EasyTouch : MonoBehaviour
{
    /// <summary>A single tap.</summary>
    public static event Action<Gesture> On_SimpleTap;

    /// <summary>A double tap.</summary>
    public static event Action<Gesture> On_DoubleTap;

    /// <summary>Two fingers moving closer or apart.</summary>
    public static event Action<Gesture> On_Pinch;

    /// <summary>Two fingers turning.</summary>
    public static event Action<Gesture> On_Twist;

    /// <summary>A finger moving while touching.</summary>
    public static event Action<Gesture> On_Drag;

    /// <summary>Sends a one-finger single tap on the object (null: a tap on nothing).</summary>
    public static void RaiseSimpleTap(GameObject picked)
    {
        On_SimpleTap?.Invoke(new Gesture { pickedObject = picked, touchCount = 1 });
    }

    /// <summary>Sends a one-finger double tap on the object (null: a tap on nothing).</summary>
    public static void RaiseDoubleTap(GameObject picked)
    {
        On_DoubleTap?.Invoke(new Gesture { pickedObject = picked, touchCount = 1 });
    }
}

/// <summary>The data of one gesture.</summary>
public class Gesture
{
    /// <summary>The object under the touch (null: none).</summary>
    public GameObject pickedObject;

    /// <summary>Change of distance between two fingers, in pixels.</summary>
    public float deltaPinch;

    /// <summary>Angle two fingers turned, in degrees.</summary>
    public float twistAngle;

    /// <summary>Number of fingers touching.</summary>
    public int touchCount;

    /// <summary>Movement of the touch since the last frame, in pixels.</summary>
    public Vector2 deltaPosition;
}
