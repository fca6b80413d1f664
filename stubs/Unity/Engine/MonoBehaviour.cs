// Stand-in for the Unity engine's MonoBehaviour, coroutines and Invoke. A coroutine may yield null (or any other
// value: one frame), WaitForSeconds (game time), a nested IEnumerator, an AsyncOperation (until isDone) or a WWW
// (the frame waits for the answer). Messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are found by
// reflection, private ones and ones in base classes too, as Unity does; an exception thrown by any of them or by a
// coroutine step is logged with Debug.LogException and the loop goes on. Coroutines stop when their object is
// deactivated or destroyed; an Invoke due on a destroyed object is dropped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of every game script: lifecycle messages, coroutines and Invoke.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableCalled;

        /// <summary>Starts a coroutine; its first step runs at once. Returns null when the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        /// <summary>Stops a coroutine started by this behaviour.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) Coroutines.Finish(routine);
        }

        /// <summary>Stops every coroutine of this behaviour.</summary>
        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        /// <summary>Calls the named method (any visibility, no parameters) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time);
        }
    }

    /// <summary>A running coroutine (a handle for StopCoroutine).</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;

        internal Coroutine()
        {
        }
    }

    /// <summary>Suspends a coroutine for the given seconds of game time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Calls the lifecycle messages of behaviours.</summary>
    internal static class Lifecycle
    {
        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, OnDisable, OnDestroy;
        }

        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        private static Messages Get(Type type)
        {
            if (!s_Messages.TryGetValue(type, out Messages m))
            {
                m = new Messages
                {
                    Awake = FindMethod(type, "Awake"),
                    OnEnable = FindMethod(type, "OnEnable"),
                    Start = FindMethod(type, "Start"),
                    Update = FindMethod(type, "Update"),
                    OnDisable = FindMethod(type, "OnDisable"),
                    OnDestroy = FindMethod(type, "OnDestroy"),
                };
                s_Messages[type] = m;
            }
            return m;
        }

        /// <summary>Calls a method on a target, logging (not throwing) what it throws.</summary>
        internal static object Call(object target, MethodInfo method)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return null;
            }
        }

        /// <summary>Awake (once) and OnEnable (when enabled) for a component on an active object.</summary>
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, Get(mb.GetType()).Awake);
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) CallEnable(mb);
        }

        internal static void CallEnable(MonoBehaviour mb)
        {
            mb.m_EnableCalled = true;
            Call(mb, Get(mb.GetType()).OnEnable);
        }

        internal static void CallDisable(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Call(mb, Get(mb.GetType()).OnDisable);
        }

        internal static void CallStart(MonoBehaviour mb)
        {
            mb.m_Started = true;
            object r = Call(mb, Get(mb.GetType()).Start);
            if (r is IEnumerator e) mb.StartCoroutine(e);
        }

        internal static void CallUpdate(MonoBehaviour mb) { Call(mb, Get(mb.GetType()).Update); }

        internal static void CallDestroy(MonoBehaviour mb)
        {
            if (mb.m_Awoken) Call(mb, Get(mb.GetType()).OnDestroy);
        }

        /// <summary>The object just became active in the hierarchy: wake its components and active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.m_GameObject.m_ActiveSelf && !child.m_GameObject.m_Destroyed) Activate(child.m_GameObject);
            }
        }

        /// <summary>The object just became inactive in the hierarchy: OnDisable down the tree, coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    CallDisable(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
            }
        }
    }

    /// <summary>The running coroutines, stepped once a frame after Update.</summary>
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> Active = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            Active.Add(c);
            Advance(c);
            return c;
        }

        internal static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            Active.Remove(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Active.ToArray())
            {
                if (c.m_Owner == (object)owner) Finish(c);
            }
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) c.m_WaitUntil = Time.timeAsDouble + ws.m_Seconds;
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.m_WaitFrame) return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds _:
                    return Time.timeAsDouble >= c.m_WaitUntil - 1e-9;
                case AsyncOperation op:
                    return op.isDone;
                case WWW www:
                    www.WaitUntilDone();
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>Resumes every coroutine whose wait is over; those of destroyed or inactive objects stop.</summary>
        internal static void Tick()
        {
            foreach (Coroutine c in Active.ToArray())
            {
                if (c.m_Done) continue;
                MonoBehaviour owner = c.m_Owner;
                if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                if (Ready(c)) Advance(c);
            }
        }
    }

    /// <summary>The pending Invoke calls, run in the frame they fall due.</summary>
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public int Frame;
        }

        private static readonly List<Entry> s_Pending = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float delay)
        {
            s_Pending.Add(new Entry { Target = target, Method = method, Due = Time.timeAsDouble + delay, Frame = Time.frameCount });
        }

        internal static void Clear()
        {
            s_Pending.Clear();
        }

        internal static void Tick()
        {
            foreach (Entry e in s_Pending.ToArray())
            {
                if (e.Target.m_Destroyed)
                {
                    s_Pending.Remove(e);
                    continue;
                }
                if (Time.frameCount <= e.Frame || Time.timeAsDouble < e.Due - 1e-9) continue;
                s_Pending.Remove(e);
                MethodInfo m = Lifecycle.FindMethod(e.Target.GetType(), e.Method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Lifecycle.Call(e.Target, m);
            }
        }
    }
}
