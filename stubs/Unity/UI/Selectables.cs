// Stand-in for the Unity engine's UnityEngine.UI controls: Selectable (interactable), Button, Toggle (isOn), InputField
// (text) and Scrollbar. No input device, and no scene data wires the controls to the scenes' handlers: the host or a
// test clicks by calling the public method a click calls, and ticks a check box by setting isOn and then calling the
// handler the scene wires to it.

namespace UnityEngine.UI
{
    /// <summary>Base of the UI controls the player can use.</summary>
    public class Selectable : MonoBehaviour
    {
        /// <summary>Whether the control accepts input (true by default).</summary>
        public bool interactable { get; set; } = true;
    }

    /// <summary>A push button.</summary>
    public class Button : Selectable
    {
    }

    /// <summary>A check box.</summary>
    public class Toggle : Selectable
    {
        /// <summary>The checked state.</summary>
        public bool isOn { get; set; }
    }

    /// <summary>A one-line text box.</summary>
    public class InputField : Selectable
    {
        private string m_Text = "";

        /// <summary>The text typed (never null).</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    /// <summary>A scroll bar.</summary>
    public class Scrollbar : Selectable
    {
    }
}
