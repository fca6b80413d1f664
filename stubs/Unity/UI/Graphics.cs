// Stand-in for the Unity engine's UnityEngine.UI graphics: Graphic (color, rectTransform), MaskableGraphic, Text and
// Image. Nothing is drawn; the values set are kept.
namespace UnityEngine.UI
{
    /// <summary>Base of the UI elements that draw something: a colour on a RectTransform.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;

        /// <summary>The tint of the element (white by default).</summary>
        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The RectTransform of the element's GameObject.</summary>
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    /// <summary>A graphic that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>A UI label.</summary>
    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        /// <summary>The string shown (never null).</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    /// <summary>A UI image showing a sprite.</summary>
    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;

        /// <summary>The sprite shown (null: none).</summary>
        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
