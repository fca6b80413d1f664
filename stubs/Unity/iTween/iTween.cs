// Stand-in for the iTween Unity store package, as far as the game uses it: AudioTo, which moves an AudioSource's volume
// and/or pitch to target values over a time in game time (an iTween component on the target GameObject drives it),
// then calls the "oncomplete" method on "oncompletetarget" (or the target) like SendMessage, and removes itself.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.ExceptionServices;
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

    private const float DefaultTime = 1f;

    private bool m_Configured;
    private bool m_Running;
    private bool m_Stopped;
    private AudioSource m_Source;
    private bool m_HasVolume;
    private bool m_HasPitch;
    private float m_FromVolume;
    private float m_ToVolume;
    private float m_FromPitch;
    private float m_ToPitch;
    private float m_Time = DefaultTime;
    private float m_Elapsed;
    private EaseType m_EaseType = EaseType.easeOutExpo;
    private string m_OnComplete;
    private GameObject m_OnCompleteTarget;

    /// <summary>
    /// Fades the volume and/or pitch of an AudioSource. Arguments: "audiosource" (default: the target's AudioSource),
    /// "volume", "pitch", "time" (seconds, default 1), "easetype" (default easeOutExpo), "looptype" (none),
    /// "oncomplete" (method name) and "oncompletetarget" (GameObject, default the target). Replaces a tween already
    /// running on the target.
    /// </summary>
    public static void AudioTo(GameObject target, Hashtable args)
    {
        if (target == null)
        {
            Debug.LogError("iTween.AudioTo: target is null");
            return;
        }
        foreach (iTween old in target.GetComponents<iTween>())
        {
            old.m_Stopped = true;
            Destroy(old);
        }
        iTween tween = target.AddComponent<iTween>();
        tween.Configure(target, args ?? new Hashtable());
    }

    private void Configure(GameObject target, Hashtable args)
    {
        object value;
        m_Source = TryGet(args, "audiosource", out value) ? value as AudioSource : target.GetComponent<AudioSource>();
        if (m_Source == null)
        {
            Debug.LogError("iTween.AudioTo: no AudioSource on " + target.name);
            m_Stopped = true;
            Destroy(this);
            return;
        }
        m_HasVolume = TryGet(args, "volume", out value);
        if (m_HasVolume)
        {
            m_ToVolume = Convert.ToSingle(value);
        }
        m_HasPitch = TryGet(args, "pitch", out value);
        if (m_HasPitch)
        {
            m_ToPitch = Convert.ToSingle(value);
        }
        if (TryGet(args, "time", out value))
        {
            m_Time = Convert.ToSingle(value);
        }
        if (TryGet(args, "easetype", out value))
        {
            m_EaseType = value is string s ? (EaseType)Enum.Parse(typeof(EaseType), s) : (EaseType)value;
        }
        if (TryGet(args, "oncomplete", out value))
        {
            m_OnComplete = value as string;
        }
        m_OnCompleteTarget = TryGet(args, "oncompletetarget", out value) ? value as GameObject : target;
        m_Configured = true;
    }

    private static bool TryGet(Hashtable args, string key, out object value)
    {
        foreach (DictionaryEntry e in args)
        {
            if (e.Key is string k && string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
            {
                value = e.Value;
                return true;
            }
        }
        value = null;
        return false;
    }

    private void Update()
    {
        if (!m_Configured || m_Stopped)
        {
            return;
        }
        if (m_Source == null)
        {
            m_Stopped = true;
            Destroy(this);
            return;
        }
        if (!m_Running)
        {
            // As iTween, the start values are read when the tween starts running.
            m_Running = true;
            m_FromVolume = m_Source.volume;
            m_FromPitch = m_Source.pitch;
        }
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed < m_Time)
        {
            float t = m_Elapsed / m_Time;
            if (m_HasVolume)
            {
                m_Source.volume = Ease(m_FromVolume, m_ToVolume, t);
            }
            if (m_HasPitch)
            {
                m_Source.pitch = Ease(m_FromPitch, m_ToPitch, t);
            }
            return;
        }
        if (m_HasVolume)
        {
            m_Source.volume = m_ToVolume;
        }
        if (m_HasPitch)
        {
            m_Source.pitch = m_ToPitch;
        }
        m_Stopped = true;
        Destroy(this);
        if (!string.IsNullOrEmpty(m_OnComplete) && m_OnCompleteTarget != null)
        {
            SendTo(m_OnCompleteTarget, m_OnComplete);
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

    /// <summary>Calls the method (no arguments) on every MonoBehaviour of the GameObject that has it, as SendMessage.</summary>
    private static void SendTo(GameObject target, string method)
    {
        foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = FindMethod(mb.GetType(), method);
            if (m == null)
            {
                continue;
            }
            try
            {
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            if (m != null)
            {
                return m;
            }
        }
        return null;
    }
}
