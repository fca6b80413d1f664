// Stand-in for the Unity engine's SceneManager, Scene and AsyncOperation. Unity scene files are not written: a scene
// is built from the MonoBehaviour class whose Name equals the scene name (any namespace, any loaded assembly) as a
// root GameObject named after the scene carrying that component. Standing in for the scene data, the SceneBuilder
// gives every public or [SerializeField] instance field (inherited too; not static, readonly or [NonSerialized])
// that is still null:
//   - a GameObject field: a bare placeholder child GameObject named after the field;
//   - a (non-abstract) Component field: a placeholder child named after the field carrying that component, whose own
//     fields are filled the same way (down to depth 4; a type already on the path is left null);
//   - a Transform field: a placeholder child's transform; any other engine object type (Sprite, Material,
//     AudioClip...): a blank instance;
//   - a string: ""; an array or List<>: empty; a [Serializable] plain class: a new instance filled the same way.
// The whole tree is built first, then OnSceneBuilt() runs on every component implementing ISceneBuiltHandler, then
// Awake and OnEnable in hierarchy order; Start comes on the next frame before Update. A load requested during a frame
// happens at the end of that frame (LoadSceneAsync: at the end of the next frame); requested outside a frame it
// happens at once. Loading destroys the current scene's roots (not DontDestroyOnLoad ones).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Called by the scene builder (scene load, placeholder components) after fields are filled, before Awake.</summary>
    public interface ISceneBuiltHandler
    {
        /// <summary>The component's placeholder data is in place.</summary>
        void OnSceneBuilt();
    }

    /// <summary>An asynchronous operation (a scene load); a coroutine yielding it waits until isDone.</summary>
    public class AsyncOperation
    {
        internal bool m_IsDone;
        internal float m_Progress;

        /// <summary>True once the operation has finished.</summary>
        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>0..1; a scene load waits at 0.9 until it is activated.</summary>
        public float progress
        {
            get { return m_IsDone ? 1f : m_Progress; }
        }
    }

    /// <summary>Builds scenes and placeholder components from their classes (see the file header).</summary>
    internal static class SceneBuilder
    {
        private const int MaxDepth = 4;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_CloneFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity would serialize (public or [SerializeField]; not static/readonly/[NonSerialized]).</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            return Fields(type, s_Fields, false);
        }

        /// <summary>
        /// The fields Instantiate copies: the serialized ones, and every field declared by the engine's own component
        /// classes (this assembly), whose state Unity serializes in full.
        /// </summary>
        internal static FieldInfo[] CloneFields(Type type)
        {
            return Fields(type, s_CloneFields, true);
        }

        private static FieldInfo[] Fields(Type type, Dictionary<Type, FieldInfo[]> cache, bool allOfEngine)
        {
            if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = allOfEngine && t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) list.Add(f);
                }
            }
            return cache[type] = list.ToArray();
        }

        /// <summary>A component type that can be added: concrete, not an engine base class.</summary>
        internal static bool IsAddable(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !IsEngineBase(t);
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        /// <summary>A class Unity serializes by value: [Serializable], concrete, not from the .NET libraries.</summary>
        internal static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
            string asm = t.Assembly.GetName().Name;
            if (asm == "System.Private.CoreLib" || asm.StartsWith("System.") || asm.StartsWith("Microsoft.") || asm.StartsWith("Newtonsoft.")) return false;
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Builds a scene root from its class: fill, OnSceneBuilt, then Awake/OnEnable.</summary>
        internal static void BuildScene(Type sceneType, string sceneName)
        {
            var root = new GameObject(sceneName, false);
            root.m_IsPlaceholder = true;
            var created = new List<GameObject>();
            Component c = root.AddComponentRaw(sceneType);
            Fill(c, root, 0, new List<Type> { sceneType }, created);
            foreach (GameObject go in created) go.m_ActiveSelf = true;
            NotifyBuilt(root);
            root.SetActive(true);
        }

        /// <summary>A placeholder answers GetComponent for a concrete component type it lacks by adding one.</summary>
        internal static Component AddToPlaceholder(GameObject go, Type type)
        {
            if (!IsAddable(type)) return null;
            var created = new List<GameObject>();
            Component c = go.AddComponentRaw(type);
            Fill(c, go, 1, new List<Type> { type }, created);
            foreach (GameObject child in created) child.m_ActiveSelf = true;
            if (c is ISceneBuiltHandler h) CallBuilt(h);
            foreach (GameObject child in created)
            {
                if (child.m_Transform.m_Parent == go.m_Transform) NotifyBuilt(child);
            }
            if (go.activeInHierarchy)
            {
                Lifecycle.Wake(c);
                foreach (GameObject child in created)
                {
                    if (child.m_Transform.m_Parent == go.m_Transform && child.activeInHierarchy) Lifecycle.Activate(child);
                }
            }
            return c;
        }

        private static void NotifyBuilt(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is ISceneBuiltHandler h) CallBuilt(h);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) NotifyBuilt(child.m_GameObject);
        }

        internal static void CallBuilt(ISceneBuiltHandler h)
        {
            try
            {
                h.OnSceneBuilt();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private static GameObject NewChild(GameObject owner, string name, List<GameObject> created)
        {
            var go = new GameObject(name, false);
            go.m_IsPlaceholder = true;
            go.m_Transform.SetParent(owner.m_Transform, false);
            created.Add(go);
            return go;
        }

        /// <summary>Fills the null serialized fields of target (a component or a serializable plain object).</summary>
        private static void Fill(object target, GameObject owner, int depth, List<Type> path, List<GameObject> created)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value != null) continue;
                Type ft = f.FieldType;
                object filled = null;
                if (ft == typeof(string))
                {
                    filled = "";
                }
                else if (ft.IsArray)
                {
                    filled = Array.CreateInstance(ft.GetElementType(), 0);
                }
                else if (IsList(ft))
                {
                    filled = Activator.CreateInstance(ft);
                }
                else if (ft == typeof(GameObject))
                {
                    filled = NewChild(owner, f.Name, created);
                }
                else if (typeof(Transform).IsAssignableFrom(ft))
                {
                    filled = NewChild(owner, f.Name, created).m_Transform;
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    if (!IsAddable(ft) || depth >= MaxDepth || path.Contains(ft)) continue;
                    GameObject child = NewChild(owner, f.Name, created);
                    Component c = child.AddComponentRaw(ft);
                    path.Add(ft);
                    Fill(c, child, depth + 1, path, created);
                    path.RemoveAt(path.Count - 1);
                    filled = c;
                }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    filled = NewAsset(ft, f.Name);
                }
                else if (IsSerializableClass(ft) && depth < MaxDepth && !path.Contains(ft))
                {
                    object o = Activator.CreateInstance(ft, true);
                    path.Add(ft);
                    Fill(o, owner, depth + 1, path, created);
                    path.RemoveAt(path.Count - 1);
                    filled = o;
                }
                if (filled != null) f.SetValue(target, filled);
            }
        }

        /// <summary>A blank engine asset of the type: a placeholder prefab for GameObject, else a Sprite, Material...</summary>
        internal static Object NewAsset(Type type, string name)
        {
            if (type == typeof(GameObject)) return GameObject.CreatePlaceholder(name);
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene (a handle; name and roots are looked up).</summary>
    public struct Scene
    {
        internal const int DontDestroyOnLoadHandle = -1;
        internal readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        /// <summary>The scene's name ("" when none).</summary>
        public string name
        {
            get { return SceneManager.NameOf(m_Handle); }
        }

        /// <summary>True for a scene that is loaded.</summary>
        public bool isLoaded
        {
            get { return m_Handle != 0 && SceneManager.NameOf(m_Handle) != null; }
        }

        /// <summary>The live root GameObjects of the scene, in hierarchy order.</summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Engine.RootObjects().FindAll(g => !g.m_IsAsset && g.m_SceneHandle == h).ToArray();
        }
    }

    /// <summary>Loads scenes built from their classes (see the file header).</summary>
    public static class SceneManager
    {
        private static int s_ActiveHandle;
        private static int s_NextHandle;
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        private static readonly Dictionary<string, Type> s_SceneTypes = new Dictionary<string, Type>();
        private static string s_PendingName;
        private static AsyncOperation s_PendingOp;
        private static int s_PendingFrame;

        static SceneManager()
        {
            ResetState();
        }

        internal static int ActiveHandle
        {
            get { return s_ActiveHandle; }
        }

        internal static string NameOf(int handle)
        {
            return s_Names.TryGetValue(handle, out string n) ? n : null;
        }

        /// <summary>The scene loaded last.</summary>
        public static Scene GetActiveScene()
        {
            return new Scene(s_ActiveHandle);
        }

        /// <summary>Loads a scene: at the end of the current frame, or at once outside a frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Request(sceneName, null);
        }

        /// <summary>Loads a scene; the operation is done at the end of the next frame (at once outside a frame).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Request(sceneName, op);
            return op;
        }

        private static void Request(string sceneName, AsyncOperation op)
        {
            if (Engine.InFrame)
            {
                s_PendingName = sceneName;
                s_PendingOp = op;
                s_PendingFrame = Time.frameCount;
            }
            else
            {
                Load(sceneName);
                if (op != null) op.m_IsDone = true;
            }
        }

        internal static void ProcessPending()
        {
            if (s_PendingName == null) return;
            if (s_PendingOp != null && Time.frameCount <= s_PendingFrame)
            {
                s_PendingOp.m_Progress = 0.9f;
                return;
            }
            string sceneName = s_PendingName;
            AsyncOperation op = s_PendingOp;
            s_PendingName = null;
            s_PendingOp = null;
            Load(sceneName);
            if (op != null) op.m_IsDone = true;
        }

        internal static void ResetState()
        {
            s_PendingName = null;
            s_PendingOp = null;
            s_Names.Clear();
            s_Names[1] = "";
            s_Names[Scene.DontDestroyOnLoadHandle] = "DontDestroyOnLoad";
            s_ActiveHandle = 1;
            s_NextHandle = 2;
        }

        private static void Load(string sceneName)
        {
            Type type = FindSceneType(sceneName);
            if (type == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no MonoBehaviour class of that name.");
                return;
            }
            int old = s_ActiveHandle;
            foreach (GameObject go in Engine.RootObjects())
            {
                if (go.m_SceneHandle == old && !go.m_IsAsset) Engine.DestroyNow(go);
            }
            s_Names.Remove(old);
            s_ActiveHandle = s_NextHandle++;
            s_Names[s_ActiveHandle] = sceneName;
            SceneBuilder.BuildScene(type, sceneName);
        }

        private static Type FindSceneType(string sceneName)
        {
            if (s_SceneTypes.TryGetValue(sceneName, out Type found)) return found;
            found = Search(AppDomain.CurrentDomain.GetAssemblies(), sceneName);
            if (found == null)
            {
                Assembly entry = Assembly.GetEntryAssembly();
                if (entry != null)
                {
                    var loaded = new List<Assembly>();
                    foreach (AssemblyName n in entry.GetReferencedAssemblies())
                    {
                        try
                        {
                            loaded.Add(Assembly.Load(n));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    found = Search(loaded.ToArray(), sceneName);
                }
            }
            if (found != null) s_SceneTypes[sceneName] = found;
            return found;
        }

        private static Type Search(Assembly[] assemblies, string sceneName)
        {
            foreach (Assembly a in assemblies)
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = Array.FindAll(ex.Types, t => t != null);
                }
                foreach (Type t in types)
                {
                    if (t.Name == sceneName && !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t)) return t;
                }
            }
            return null;
        }
    }
}
