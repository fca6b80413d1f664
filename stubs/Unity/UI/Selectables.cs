// Stand-in for the Unity engine's UnityEngine.UI controls: Selectable (interactable), Button (onClick), Toggle (isOn,
// onValueChanged), InputField (text) and Scrollbar. No input device: the host or a test presses a button by invoking
// its onClick, and changes a toggle by setting isOn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI controls the player can use.</summary>
    public class Selectable : MonoBehaviour
    {
        private bool m_Interactable = true;

        /// <summary>Whether the control accepts input (true by default).</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    /// <summary>A push button.</summary>
    public class Button : Selectable
    {
        /// <summary>The event a click raises.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        /// <summary>Raised when the button is clicked.</summary>
        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    /// <summary>A check box; onValueChanged is raised when isOn changes.</summary>
    public class Toggle : Selectable
    {
        /// <summary>The event a change of isOn raises, with the new value.</summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        /// <summary>Raised with the new value whenever isOn changes.</summary>
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>The checked state; setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (onValueChanged != null)
                {
                    onValueChanged.Invoke(value);
                }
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
