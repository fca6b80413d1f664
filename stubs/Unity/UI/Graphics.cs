// Stand-in for the Unity engine's UnityEngine.UI graphics: Graphic (color, rectTransform), Text and Image. Nothing is
// drawn; the values set are kept.
namespace UnityEngine.UI
{
    /// <summary>Base of the UI elements that draw something: a colour on a RectTransform.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        /// <summary>The tint of the element (white by default).</summary>
        public Color color { get; set; } = Color.white;

        /// <summary>The RectTransform of the element's GameObject.</summary>
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        private string m_Text = "";

        /// <summary>The string shown (never null).</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    /// <summary>A UI image showing a sprite.</summary>
    public class Image : Graphic
    {
        /// <summary>The sprite shown (null: none).</summary>
        public Sprite sprite { get; set; }
    }
}
