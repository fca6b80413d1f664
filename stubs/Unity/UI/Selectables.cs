// Stand-in for the Unity engine's UnityEngine.UI controls: Selectable (interactable), Button (onClick), Toggle (isOn,
// raising onValueChanged when it changes), InputField (text) and Scrollbar. No input device, and no scene data wires
// the events to the scenes' handlers: the host or a test clicks by calling the public method a click calls, and ticks
// a check box by setting isOn and then calling the handler the scene wires to it.
using UnityEngine.Events;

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
        /// <summary>Raised by a click.</summary>
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        /// <summary>The click event.</summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>A check box.</summary>
    public class Toggle : Selectable
    {
        /// <summary>Raised with the new state when isOn changes.</summary>
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        /// <summary>The value-changed event.</summary>
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>The checked state; setting a new value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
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
