// Stand-in for the bl_HUDText Unity store package (floating texts over 3D objects, e.g. damage numbers): it keeps the
// settings the game sets; NewText has nothing to draw on.
using UnityEngine;

/// <summary>The direction a floating text moves.</summary>
public enum bl_Guidance
{
    Up
}

/// <summary>Shows floating texts over objects.</summary>
public class bl_HUDText : MonoBehaviour
{
    /// <summary>How fast a text fades.</summary>
    public float FadeSpeed = 50f;

    /// <summary>Seconds a text stays before fading.</summary>
    public float DelayStay = 1f;

    /// <summary>Whether finished text objects are reused.</summary>
    public bool CanReuse = true;

    /// <summary>Shows a floating text over the transform; there is no screen here, so nothing is shown.</summary>
    public void NewText(string text, Transform trans, Color color, int size, float speed, float yAcceleration,
        float yAccelerationScaleFactor, bl_Guidance movement)
    {
    }
}
