// Stand-in for the Unity engine's UnityEngine.UI layout pieces: ScrollRect (verticalScrollbar), GridLayoutGroup
// (cellSize, padding) and RectOffset. Nothing is laid out; the values set are kept.
namespace UnityEngine.UI
{
    /// <summary>A scrollable area.</summary>
    public class ScrollRect : MonoBehaviour
    {
        /// <summary>The scroll bar bound to vertical scrolling (null: none).</summary>
        public Scrollbar verticalScrollbar { get; set; }
    }

    /// <summary>Lays its children out in a grid of equal cells.</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        /// <summary>The size of each cell (Unity's default 100 x 100).</summary>
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        /// <summary>Space kept free around the children.</summary>
        public RectOffset padding { get; set; }
    }

    /// <summary>Offsets of the four sides of a rectangle.</summary>
    public class RectOffset
    {
        /// <summary>The four offsets, in Unity's order left, right, top, bottom.</summary>
        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; }
        public int right { get; }
        public int top { get; }
        public int bottom { get; }
    }
}
