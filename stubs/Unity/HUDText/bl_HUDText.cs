// Stand-in for the bl_HUDText Unity store package (floating texts over 3D objects, e.g. damage numbers): NewText
// draws nothing; it keeps the last texts asked for in Texts (for the host to print and tests to read).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The direction a floating text moves.</summary>
public enum bl_Guidance
{
    Up
}

/// <summary>Shows floating texts over objects.</summary>
public class bl_HUDText : MonoBehaviour
{
    /// <summary>How many of the last texts are kept.</summary>
    public const int MaxKeptTexts = 50;

    /// <summary>One text asked for.</summary>
    public class ShownText
    {
        public string Text;
        public Transform Target;
        public Color Color;
        public int Size;
        public float Speed;
        public float YAcceleration;
        public float YAccelerationScaleFactor;
        public bl_Guidance Movement;
        /// <summary>Game time (Time.time) when it was asked for.</summary>
        public float Time;
        /// <summary>Fade speed, stay delay and reuse setting in force when it was asked for.</summary>
        public float FadeSpeed;
        public float DelayStay;
        public bool CanReuse;
    }

    /// <summary>How fast a text fades.</summary>
    public float FadeSpeed = 50f;

    /// <summary>Seconds a text stays before fading.</summary>
    public float DelayStay = 1f;

    /// <summary>Whether finished text objects are reused.</summary>
    public bool CanReuse = true;

    [NonSerialized]
    private readonly List<ShownText> m_Texts = new List<ShownText>();

    /// <summary>The last texts asked for (at most MaxKeptTexts), oldest first.</summary>
    public IReadOnlyList<ShownText> Texts
    {
        get { return m_Texts; }
    }

    /// <summary>Shows a floating text over the transform (kept in Texts; nothing is drawn).</summary>
    public void NewText(string text, Transform trans, Color color, int size, float speed, float yAcceleration,
        float yAccelerationScaleFactor, bl_Guidance movement)
    {
        m_Texts.Add(new ShownText
        {
            Text = text,
            Target = trans,
            Color = color,
            Size = size,
            Speed = speed,
            YAcceleration = yAcceleration,
            YAccelerationScaleFactor = yAccelerationScaleFactor,
            Movement = movement,
            Time = UnityEngine.Time.time,
            FadeSpeed = FadeSpeed,
            DelayStay = DelayStay,
            CanReuse = CanReuse
        });
        if (m_Texts.Count > MaxKeptTexts)
        {
            m_Texts.RemoveAt(0);
        }
    }
}
