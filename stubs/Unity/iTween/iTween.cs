// Stand-in for the iTween Unity store package, as far as the game uses it: AudioTo, which moves an AudioSource's volume
// to a target value over a time in game time (an iTween component on the target GameObject drives it), then calls the
// "oncomplete" method on the target like SendMessage, and removes itself.
using System;
using System.Collections;
using UnityEngine;

/// <summary>A running tween (a component on the GameObject it belongs to).</summary>
public class iTween : MonoBehaviour
{
    /// <summary>How a tween repeats.</summary>
    public enum LoopType
    {
        none
    }

    /// <summary>The easing curves.</summary>
    public enum EaseType
    {
        easeInExpo,
        easeOutExpo
    }

    private bool m_Running;
    private bool m_Stopped;
    private AudioSource m_Source;
    private float m_FromVolume;
    private float m_ToVolume;
    private float m_Time;
    private float m_Elapsed;
    private EaseType m_EaseType;
    private string m_OnComplete;

    /// <summary>
    /// Fades the volume of an AudioSource. Arguments: "audiosource", "volume", "time" (seconds), "easetype",
    /// "looptype" (none) and "oncomplete" (method name, called on the target). Replaces a tween already running on the
    /// target.
    /// </summary>
    public static void AudioTo(GameObject target, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            old.m_Stopped = true;
            Destroy(old);
        }
        iTween tween = target.AddComponent<iTween>();
        tween.m_Source = args["audiosource"] as AudioSource;
        tween.m_ToVolume = Convert.ToSingle(args["volume"]);
        tween.m_Time = Convert.ToSingle(args["time"]);
        tween.m_EaseType = (EaseType)args["easetype"];
        tween.m_OnComplete = args["oncomplete"] as string;
    }

    private void Update()
    {
        if (m_Stopped)
        {
            return;
        }
        if (m_Source == null)
        {
            Destroy(this);
            return;
        }
        if (!m_Running)
        {
            // As iTween, the start value is read when the tween starts running.
            m_Running = true;
            m_FromVolume = m_Source.volume;
        }
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed < m_Time)
        {
            m_Source.volume = Ease(m_FromVolume, m_ToVolume, m_Elapsed / m_Time);
            return;
        }
        m_Source.volume = m_ToVolume;
        Destroy(this);
        if (!string.IsNullOrEmpty(m_OnComplete))
        {
            // As SendMessage: every behaviour of the GameObject that has the method gets the call.
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                Lifecycle.Call(mb, Lifecycle.FindMethod(mb.GetType(), m_OnComplete));
            }
        }
    }

    private float Ease(float start, float end, float t)
    {
        switch (m_EaseType)
        {
            case EaseType.easeInExpo:
                return (end - start) * (float)Math.Pow(2, 10 * (t - 1)) + start;
            default:
                return (end - start) * (1f - (float)Math.Pow(2, -10 * t)) + start;
        }
    }
}
