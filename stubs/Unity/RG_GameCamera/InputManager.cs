// Stand-in for the RG Game Camera Unity store package's input (RG_GameCamera.Input): the InputManager with its input
// array and current preset, the CustomInput preset the game feeds gestures into, and the input entries. There is no
// camera reading the inputs: an input fed stays marked valid until ResetInputArray, its value is not kept. The
// manager is a scene object, made on first use of Instance when the scene has none.
using UnityEngine;

namespace RG_GameCamera.Input
{
    /// <summary>One camera input.</summary>
    public class InputItem
    {
        /// <summary>True when the input holds a value to apply.</summary>
        public bool Valid;
    }

    /// <summary>A preset fed from code (the game's touch gestures and buttons).</summary>
    public class CustomInput : MonoBehaviour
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
            Set(CustomInputTypes.Zoom);
        }

        /// <summary>Rotates by the given amount.</summary>
        public void OnRotate(Vector2 delta)
        {
            Set(CustomInputTypes.Rotate);
        }

        /// <summary>Moves by the given amount.</summary>
        public void OnMove(Vector2 delta)
        {
            Set(CustomInputTypes.Move);
        }

        private static void Set(CustomInputTypes type)
        {
            InputManager.Instance.GetInputArray()[(int)type].Valid = true;
        }
    }

    /// <summary>Holds the camera inputs and the current preset.</summary>
    public class InputManager : MonoBehaviour
    {
        private static InputManager s_Instance;

        private readonly InputItem[] m_Inputs = { new InputItem(), new InputItem(), new InputItem() };
        private CustomInput m_CurrentPreset;

        /// <summary>The manager of the scene (a new one on a new GameObject when there is none).</summary>
        public static InputManager Instance
        {
            get { return s_Instance != null ? s_Instance : (s_Instance = new GameObject("InputManager").AddComponent<InputManager>()); }
        }

        /// <summary>The preset in use (a CustomInput).</summary>
        public CustomInput GetInputPresetCurrent()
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
            return m_Inputs;
        }

        /// <summary>Clears every input.</summary>
        public void ResetInputArray()
        {
            foreach (InputItem input in m_Inputs)
            {
                input.Valid = false;
            }
        }
    }
}
