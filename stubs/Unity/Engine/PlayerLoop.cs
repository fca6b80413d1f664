// Stand-in for the Unity engine's player loop, Time and Input: a plain single-threaded loop that tests and the
// console host drive with Player.Step()/Player.Run(seconds). A frame lasts Time.deltaTime = 1/35 s of game time.
// Input has no devices: Input.PressKey(key) makes GetKeyDown(key) true during the next frame (the device back key).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Drives the engine stand-in: frames, and a reset between tests.</summary>
    public static class Player
    {
        /// <summary>Steps frames covering the given seconds of game time (at least one frame when seconds &gt; 0).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>
        /// Runs one frame: Time advances; Start for active behaviours not yet started; Update; coroutines; due Invokes;
        /// then the destroy queue and a pending scene load.
        /// </summary>
        public static void Step()
        {
            Engine.InFrame = true;
            try
            {
                Time.Advance();
                Input.BeginFrame();
                MonoBehaviour[] all = Engine.Behaviours.ToArray();
                foreach (MonoBehaviour mb in all)
                {
                    if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled) Lifecycle.CallStart(mb);
                }
                foreach (MonoBehaviour mb in all)
                {
                    if (mb.m_Started && mb.isActiveAndEnabled) Lifecycle.CallUpdate(mb);
                }
                Coroutines.Tick();
                Invokes.Tick();
                Engine.ProcessDestroyQueue();
                Engine.Compact();
                Input.EndFrame();
            }
            finally
            {
                Engine.InFrame = false;
            }
            SceneManager.ProcessPending();
        }

        /// <summary>
        /// Destroys every object (DontDestroyOnLoad ones and loaded assets too), clears coroutines, Invokes and the
        /// scene state, and resets Time, Input and the settings kept by the stand-in (for tests).
        /// </summary>
        public static void Reset()
        {
            Engine.InFrame = false;
            foreach (GameObject go in Engine.RootObjects()) Engine.DestroyNow(go);
            Engine.GameObjects.Clear();
            Engine.Behaviours.Clear();
            Engine.ClearDestroyQueue();
            Coroutines.Active.Clear();
            Invokes.Clear();
            SceneManager.ResetState();
            Time.ResetState();
            Input.ResetState();
            QualitySettings.ResetState();
            Resources.ClearCache();
        }

        /// <summary>Every live GameObject (scene objects, DontDestroyOnLoad ones and loaded assets), in creation order.</summary>
        public static GameObject[] LiveGameObjects()
        {
            return Engine.GameObjects.FindAll(g => !g.m_Destroyed).ToArray();
        }
    }

    /// <summary>The registry of live objects, the destroy queue and the in-frame flag.</summary>
    internal static class Engine
    {
        internal static bool InFrame;
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();

        /// <summary>The live GameObjects without a parent (scene roots and assets), in creation order.</summary>
        internal static List<GameObject> RootObjects()
        {
            return GameObjects.FindAll(g => !g.m_Destroyed && g.m_Transform.m_Parent == null);
        }

        internal static void ScheduleDestroy(Object obj, double due)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, due));
        }

        internal static void ClearDestroyQueue()
        {
            s_DestroyQueue.Clear();
        }

        /// <summary>Destroys every queued object that is due (those queued meanwhile too).</summary>
        internal static void ProcessDestroyQueue()
        {
            while (true)
            {
                int i = s_DestroyQueue.FindIndex(e => e.Value <= Time.timeAsDouble + 1e-9);
                if (i < 0) return;
                Object obj = s_DestroyQueue[i].Key;
                s_DestroyQueue.RemoveAt(i);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_Destroying) return;
            MarkDestroying(go);
            if (go.activeInHierarchy) Lifecycle.Deactivate(go);
            DestroyTree(go);
            Transform p = go.m_Transform.m_Parent;
            if (p != null) p.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
        }

        /// <summary>Drops destroyed entries from the registry lists (every frame).</summary>
        internal static void Compact()
        {
            GameObjects.RemoveAll(g => g.m_Destroyed);
            Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        private static void MarkDestroying(GameObject go)
        {
            go.m_Destroying = true;
            foreach (Transform child in go.m_Transform.m_Children) MarkDestroying(child.m_GameObject);
        }

        /// <summary>OnDestroy for the object's behaviours, then its children; then everything counts as destroyed.</summary>
        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) Lifecycle.CallDestroy(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_GameObject.activeInHierarchy) Lifecycle.CallDisable(mb);
                Lifecycle.CallDestroy(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }
    }

    /// <summary>Game time: a fixed 1/35 s per frame.</summary>
    public static class Time
    {
        private static int s_FrameCount;

        /// <summary>Seconds of the current frame (always 1/35).</summary>
        public static float deltaTime
        {
            get { return 1f / 35f; }
        }

        /// <summary>Game time at the start of this frame, in seconds.</summary>
        public static float time
        {
            get { return (float)timeAsDouble; }
        }

        /// <summary>Game time at the start of this frame, in seconds, as a double.</summary>
        internal static double timeAsDouble
        {
            get { return s_FrameCount / 35.0; }
        }

        /// <summary>Number of frames run.</summary>
        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void Advance()
        {
            s_FrameCount++;
        }

        internal static void ResetState()
        {
            s_FrameCount = 0;
        }
    }

    /// <summary>Key codes (only the ones used).</summary>
    public enum KeyCode
    {
        Escape = 27,
    }

    /// <summary>Input without devices: keys pressed through PressKey; nothing else is ever pressed.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        /// <summary>Presses a key: GetKeyDown(key) is true during the next frame Player.Step runs.</summary>
        public static void PressKey(KeyCode key)
        {
            s_Pending.Add(key);
        }

        /// <summary>True during the frame after the key was pressed.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Pending);
            s_Pending.Clear();
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
        }

        internal static void ResetState()
        {
            s_Pending.Clear();
            s_Down.Clear();
        }
    }
}
