// Stand-in for the Unity engine's Object, GameObject, Component and Behaviour (no renderer, no physics):
// objects live in a registry, Destroy takes effect at the end of the frame (at once outside a frame),
// a destroyed object compares equal to null, SetActive/enabled run OnEnable/OnDisable, and
// Instantiate clones a GameObject hierarchy: public and [SerializeField] fields are copied (every field of the engine's
// own components), references to objects inside the cloned hierarchy are remapped to their clones, lists/arrays and
// [Serializable] classes are copied by value; then OnSceneBuilt (ISceneBuiltHandler), Awake and OnEnable run on the
// clone. Player.LiveGameObjects() and FindObjectsOfType enumerate the live objects.
//
// Placeholders: GameObject.CreatePlaceholder(name) makes a blank prefab (an asset outside the scene: never active,
// no callbacks, kept through scene loads; SetParent into the scene makes it a scene object). A placeholder (and every
// Instantiate clone of one) answers GetComponent<T>()/GetComponentInChildren<T>() for a concrete component type T it
// lacks by adding T, filled like scene data (see SceneBuilder in SceneManager.cs), then OnSceneBuilt, Awake and
// OnEnable; so a blank prefab acts as the prefab its caller expects.
// Objects made by `new GameObject()` don't do this.
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Base of every engine object: a name, null-equality once destroyed, Destroy and Instantiate.</summary>
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = "";

        /// <summary>The object's name.</summary>
        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>True while the object exists (not null, not destroyed).</summary>
        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && m_Destroyed;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Destroys the object after t seconds of game time (at the end of that frame); t = 0: at the end of the current
        /// frame, or at once when no frame is running.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f)
            {
                Engine.ScheduleDestroy(obj, Time.timeAsDouble + t);
            }
            else if (Engine.InFrame)
            {
                Engine.ScheduleDestroy(obj, double.MinValue);
            }
            else
            {
                Engine.DestroyNow(obj);
            }
        }

        /// <summary>Keeps a root GameObject (or a component's root) alive through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            GameObject root = go.transform.root.gameObject;
            root.m_SceneHandle = Scene.DontDestroyOnLoadHandle;
        }

        /// <summary>Clones a GameObject with all its children and components.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Cloner.Clone((GameObject)(Object)original, false, default(Vector3), default(Quaternion));
        }

        /// <summary>Clones a GameObject and places the clone's root at the given world position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)(Object)Cloner.Clone((GameObject)(Object)original, true, position, rotation);
        }

        /// <summary>Finds the first live active component of the type.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Finds every live active component of the type, in the creation order of their GameObjects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.GameObjects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is T t && !c.m_Destroyed) result.Add(t);
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>An entity in the scene: a name, an active flag, a Transform and components.</summary>
    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsPlaceholder;
        internal bool m_IsAsset;
        internal bool m_Destroying;
        internal int m_SceneHandle;
        internal Transform m_Transform;

        /// <summary>Creates an active, empty GameObject at the root of the active scene.</summary>
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            m_ActiveSelf = active;
            m_SceneHandle = SceneManager.ActiveHandle;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.GameObjects.Add(this);
        }

        /// <summary>
        /// Makes a blank placeholder prefab (for stand-ins answering prefabs whose data is missing): an asset outside
        /// every scene (never active, no callbacks, kept through scene loads) whose GetComponent&lt;T&gt;() adds a
        /// concrete T it lacks; Instantiate gives live clones that do the same.
        /// </summary>
        public static GameObject CreatePlaceholder(string name)
        {
            var go = new GameObject(name);
            go.m_IsPlaceholder = true;
            go.m_IsAsset = true;
            go.m_SceneHandle = 0;
            return go;
        }

        /// <summary>This object itself.</summary>
        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>The object's Transform (always a RectTransform in this stand-in).</summary>
        public Transform transform
        {
            get { return m_Transform; }
        }

        /// <summary>The local active flag.</summary>
        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        /// <summary>Active here and in every parent (assets are never active in the hierarchy).</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                if (p == null) return !m_IsAsset;
                return p.m_GameObject.activeInHierarchy;
            }
        }

        internal bool ActiveIgnoringAsset
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.ActiveIgnoringAsset;
            }
        }

        /// <summary>The scene the object's root belongs to.</summary>
        public Scene scene
        {
            get { return new Scene(m_Transform.root.m_GameObject.m_SceneHandle); }
        }

        /// <summary>Activates or deactivates the object, running OnEnable/OnDisable down the hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) Lifecycle.Activate(this);
            else if (wasActive && !nowActive) Lifecycle.Deactivate(this);
        }

        /// <summary>Adds a component of the type (Awake and OnEnable run at once when the object is active).</summary>
        public T AddComponent<T>() where T : Component
        {
            Component c = AddComponentRaw(typeof(T));
            if (c != null && activeInHierarchy) Lifecycle.Wake(c);
            return (T)c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            if (!SceneBuilder.IsAddable(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType);
                return null;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) Engine.Behaviours.Add(mb);
            return c;
        }

        /// <summary>The first component of the type on this object (a placeholder adds a concrete one it lacks).</summary>
        public T GetComponent<T>()
        {
            Component found = FindLocal(typeof(T));
            if (found == null && m_IsPlaceholder) found = SceneBuilder.AddToPlaceholder(this, typeof(T));
            return found == null ? default(T) : (T)(object)found;
        }

        internal Component FindLocal(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        /// <summary>All components of the type on this object.</summary>
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components.ToArray())
            {
                if (!c.m_Destroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>The first component of the type here or in children (active ones unless includeInactive), depth first.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            if (all.Length > 0) return all[0];
            if (m_IsPlaceholder) return GetComponent<T>();
            return default(T);
        }

        /// <summary>All components of the type here and in children (active ones unless includeInactive), depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (go.m_Destroyed) return;
            if (!includeInactive && !go.ActiveIgnoringAsset) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!c.m_Destroyed && c is T t) list.Add(t);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectInChildren(child.m_GameObject, includeInactive, list);
            }
        }
    }

    /// <summary>Base of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        /// <summary>The GameObject this component is attached to.</summary>
        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        /// <summary>The Transform of the GameObject.</summary>
        public Transform transform
        {
            get { return m_GameObject == null ? null : m_GameObject.m_Transform; }
        }

        /// <summary>The GameObject's name.</summary>
        public override string name
        {
            get { return m_GameObject == null ? base.name : m_GameObject.name; }
            set { if (m_GameObject == null) base.name = value; else m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>The first component of the type here or in a parent.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (!c.m_Destroyed && c is T found) return found;
                }
            }
            return default(T);
        }
    }

    /// <summary>A component that can be enabled or disabled.</summary>
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        /// <summary>Enabled flag; changing it on an active object runs OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.activeInHierarchy && mb.m_Awoken)
                {
                    if (value) Lifecycle.CallEnable(mb);
                    else Lifecycle.CallDisable(mb);
                }
            }
        }

        /// <summary>Enabled and on an object active in the hierarchy.</summary>
        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }

    /// <summary>Marks a private field as serialized (copied by Instantiate, filled by the scene builder).</summary>
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>Hides a serialized field in the editor (no effect here).</summary>
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>Instantiate: clones a GameObject hierarchy, copying serialized fields and remapping inner references.</summary>
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        /// <summary>Clones src; its root goes to position/rotation when place, else to src's world placement.</summary>
        internal static GameObject Clone(GameObject src, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(src)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                foreach (FieldInfo f in SceneBuilder.CloneFields(p.Key.GetType()))
                {
                    object v = CopyValue(f.GetValue(p.Key), map, 0);
                    if (v != Skip) f.SetValue(p.Value, v);
                }
            }
            root.m_Transform.localPosition = place ? position : src.m_Transform.position;
            root.m_Transform.localRotation = place ? rotation : src.m_Transform.rotation;
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                if (p.Value is ISceneBuiltHandler h) SceneBuilder.CallBuilt(h);
            }
            root.SetActive(src.m_ActiveSelf);
            return root;
        }

        private static GameObject CloneTree(GameObject src, GameObject parentClone, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, parentClone != null && src.m_ActiveSelf);
            go.m_IsPlaceholder = src.m_IsPlaceholder;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            Transform st = src.m_Transform, dt = go.m_Transform;
            if (parentClone != null) dt.SetParent(parentClone.m_Transform, false);
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            ((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component d = go.AddComponentRaw(c.GetType());
                if (d is Behaviour b) b.m_Enabled = ((Behaviour)c).m_Enabled;
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in st.m_Children)
            {
                if (!child.m_GameObject.m_Destroyed) CloneTree(child.m_GameObject, go, map, pairs);
            }
            return go;
        }

        /// <summary>Copies a serialized value: engine objects remapped into the clone, collections and serializable classes copied.</summary>
        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 8) return Skip;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, depth + 1);
                    copy.SetValue(e == Skip ? null : e, i);
                }
                return copy;
            }
            if (SceneBuilder.IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map, depth + 1);
                    copy.Add(c == Skip ? null : c);
                }
                return copy;
            }
            if (SceneBuilder.IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in SceneBuilder.SerializedFields(t))
                {
                    object c = CopyValue(f.GetValue(v), map, depth + 1);
                    if (c != Skip) f.SetValue(copy, c);
                }
                return copy;
            }
            return Skip;
        }
    }
}
