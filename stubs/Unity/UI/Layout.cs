// Stand-in for the Unity engine's UnityEngine.UI layout pieces: ScrollRect (verticalScrollbar), LayoutGroup (padding),
// GridLayoutGroup (cellSize) and RectOffset. Nothing is laid out; the values set are kept.
using System;

namespace UnityEngine.UI
{
    /// <summary>A scrollable area.</summary>
    public class ScrollRect : MonoBehaviour
    {
        private Scrollbar m_VerticalScrollbar;

        /// <summary>The scroll bar bound to vertical scrolling (null: none).</summary>
        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { m_VerticalScrollbar = value; }
        }
    }

    /// <summary>Base of the components that lay out their children.</summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        private RectOffset m_Padding = new RectOffset();

        /// <summary>Space kept free around the children.</summary>
        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }

    /// <summary>Lays its children out in a grid of equal cells.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        private Vector2 m_CellSize = new Vector2(100f, 100f);

        /// <summary>The size of each cell (100 x 100 by default).</summary>
        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }
    }

    /// <summary>Offsets of the four sides of a rectangle.</summary>
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        /// <summary>All four offsets zero.</summary>
        public RectOffset()
        {
        }

        /// <summary>The four offsets, in Unity's order left, right, top, bottom.</summary>
        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left;
            m_Right = right;
            m_Top = top;
            m_Bottom = bottom;
        }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
    }
}
