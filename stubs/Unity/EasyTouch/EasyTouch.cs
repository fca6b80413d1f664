// Stand-in for the EasyTouch Unity store package (touch gestures): the static gesture events the game listens to and
// the Gesture they carry. There is no touch screen: the host or a test sends gestures with the public Raise* methods,
// which call the listeners at once.
using UnityEngine;

/// <summary>Touch gesture events.</summary>
public class EasyTouch : MonoBehaviour
{
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void DoubleTapHandler(Gesture gesture);
    public delegate void PinchHandler(Gesture gesture);
    public delegate void TwistHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);

    /// <summary>A single tap.</summary>
    public static event SimpleTapHandler On_SimpleTap;

    /// <summary>A double tap.</summary>
    public static event DoubleTapHandler On_DoubleTap;

    /// <summary>Two fingers moving closer or apart.</summary>
    public static event PinchHandler On_Pinch;

    /// <summary>Two fingers turning.</summary>
    public static event TwistHandler On_Twist;

    /// <summary>A finger moving while touching.</summary>
    public static event DragHandler On_Drag;

    /// <summary>Sends a one-finger single tap on the object (null: a tap on nothing).</summary>
    public static void RaiseSimpleTap(GameObject picked)
    {
        SimpleTapHandler handler = On_SimpleTap;
        if (handler != null)
        {
            handler(new Gesture { pickedObject = picked, touchCount = 1 });
        }
    }

    /// <summary>Sends a one-finger double tap on the object (null: a tap on nothing).</summary>
    public static void RaiseDoubleTap(GameObject picked)
    {
        DoubleTapHandler handler = On_DoubleTap;
        if (handler != null)
        {
            handler(new Gesture { pickedObject = picked, touchCount = 1 });
        }
    }

    /// <summary>Sends a two-finger pinch; deltaPinch is the change of distance between the fingers in pixels.</summary>
    public static void RaisePinch(float deltaPinch)
    {
        PinchHandler handler = On_Pinch;
        if (handler != null)
        {
            handler(new Gesture { deltaPinch = deltaPinch, touchCount = 2 });
        }
    }

    /// <summary>Sends a two-finger twist of the given angle in degrees.</summary>
    public static void RaiseTwist(float twistAngle)
    {
        TwistHandler handler = On_Twist;
        if (handler != null)
        {
            handler(new Gesture { twistAngle = twistAngle, touchCount = 2 });
        }
    }

    /// <summary>Sends a drag moving by deltaPosition pixels with the given number of fingers.</summary>
    public static void RaiseDrag(Vector2 deltaPosition, int touchCount = 1)
    {
        DragHandler handler = On_Drag;
        if (handler != null)
        {
            handler(new Gesture { deltaPosition = deltaPosition, touchCount = touchCount });
        }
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
