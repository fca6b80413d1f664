// Stand-in for the RG Game Camera Unity store package's input (RG_GameCamera.Input): the InputManager with its input
// array and current preset, the CustomInput preset the game feeds gestures into, and the input entries. There is no
// camera reading the inputs: the values set are kept until ResetInputArray. The manager is a scene object, made on
// first use of Instance when the scene has none.
using UnityEngine;

namespace RG_GameCamera.Input
{
    /// <summary>One camera input: whether it holds a value this frame, and the value.</summary>
    public class InputItem
    {
        /// <summary>True when the input holds a value to apply.</summary>
        public bool Valid;

        /// <summary>The value (float for zoom, Vector2 for rotate and move).</summary>
        public object Value;
    }

    /// <summary>Base of the input presets.</summary>
    public abstract class InputPreset : MonoBehaviour
    {
    }

    /// <summary>A preset fed from code (the game's touch gestures and buttons).</summary>
    public class CustomInput : InputPreset
    {
        /// <summary>The inputs of this preset, as indexes into the input array.</summary>
        public enum CustomInputTypes
        {
            Move,
            Zoom,
            Rotate
        }

        /// <summary>Zooms by the given amount.</summary>
        public void OnZoom(float delta)
        {
            Set(CustomInputTypes.Zoom, delta);
        }

        /// <summary>Rotates by the given amount.</summary>
        public void OnRotate(Vector2 delta)
        {
            Set(CustomInputTypes.Rotate, delta);
        }

        /// <summary>Moves by the given amount.</summary>
        public void OnMove(Vector2 delta)
        {
            Set(CustomInputTypes.Move, delta);
        }

        private void Set(CustomInputTypes type, object value)
        {
            InputItem input = InputManager.Instance.GetInputArray()[(int)type];
            input.Valid = true;
            input.Value = value;
        }
    }

    /// <summary>Holds the camera inputs and the current preset.</summary>
    public class InputManager : MonoBehaviour
    {
        private static InputManager s_Instance;

        private InputItem[] m_Inputs;
        private InputPreset m_CurrentPreset;

        /// <summary>The manager of the scene (a new one on a new GameObject when there is none).</summary>
        public static InputManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("InputManager").AddComponent<InputManager>();
                }
                return s_Instance;
            }
        }

        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
        }

        private void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        /// <summary>The preset in use (a CustomInput).</summary>
        public InputPreset GetInputPresetCurrent()
        {
            if (m_CurrentPreset == null)
            {
                m_CurrentPreset = gameObject.AddComponent<CustomInput>();
            }
            return m_CurrentPreset;
        }

        /// <summary>The inputs, indexed by CustomInput.CustomInputTypes.</summary>
        public InputItem[] GetInputArray()
        {
            if (m_Inputs == null)
            {
                m_Inputs = new InputItem[System.Enum.GetValues(typeof(CustomInput.CustomInputTypes)).Length];
                for (int i = 0; i < m_Inputs.Length; i++)
                {
                    m_Inputs[i] = new InputItem();
                }
            }
            return m_Inputs;
        }

        /// <summary>Clears every input.</summary>
        public void ResetInputArray()
        {
            foreach (InputItem input in GetInputArray())
            {
                input.Valid = false;
                input.Value = null;
            }
        }
    }
}
