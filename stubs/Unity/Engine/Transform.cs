// Stand-in for the Unity engine's Transform and RectTransform: the parent/children hierarchy (hierarchy order =
// order of children) and local/world position, rotation and scale with real arithmetic. Every GameObject here
// carries a RectTransform, so UI code may treat any transform as one; its rect is just sizeDelta (no layout).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale and the parent/children hierarchy of a GameObject.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        /// <summary>The parent (null at the root); setting it keeps the world placement.</summary>
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        /// <summary>The topmost transform of this hierarchy.</summary>
        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        /// <summary>Number of children.</summary>
        public int childCount
        {
            get { return m_Children.Count; }
        }

        /// <summary>The child at the index, in hierarchy order.</summary>
        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>Enumerates the children (a snapshot, so children may be destroyed or moved meanwhile).</summary>
        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        /// <summary>Sets the parent keeping the world placement.</summary>
        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Sets the parent; worldPositionStays keeps the world placement, else the local values stay.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            go.m_SceneHandle = p == null ? SceneManager.ActiveHandle : p.root.m_GameObject.m_SceneHandle;
            go.m_IsAsset = false;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive) Lifecycle.Activate(go);
            else if (wasActive && !nowActive) Lifecycle.Deactivate(go);
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        /// <summary>Position relative to the parent.</summary>
        public Vector3 localPosition { get; set; }

        /// <summary>Rotation relative to the parent.</summary>
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>Scale relative to the parent.</summary>
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>The world scale (product of the local scales).</summary>
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        /// <summary>World position.</summary>
        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return localPosition;
                return m_Parent.position + m_Parent.rotation * Vector3.Scale(m_Parent.lossyScale, localPosition);
            }
            set
            {
                if (m_Parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 v = Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
                Vector3 s = m_Parent.lossyScale;
                localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }

        /// <summary>World rotation.</summary>
        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        /// <summary>Rotates by Euler angles (degrees) about the local axes.</summary>
        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }
    }

    /// <summary>A Transform with a size for UI (no anchors or layout: rect is the size delta).</summary>
    public class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>The size of the rectangle.</summary>
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>The rectangle in local space, centred on the pivot.</summary>
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
