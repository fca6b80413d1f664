// Stand-in for the RG Game Camera Unity store package's camera modes (RG_GameCamera.Modes): CameraMode with its
// Configuration and the Type enum. Nothing moves a camera; the mode keeps its type and configuration.
using UnityEngine;

namespace RG_GameCamera.Modes
{
    /// <summary>The kinds of camera mode.</summary>
    public enum Type
    {
        RPG,
        RTS
    }

    /// <summary>One camera mode and its configuration.</summary>
    public class CameraMode : MonoBehaviour
    {
        private Type m_Type;
        private global::RG_GameCamera.Config.Config m_Configuration;

        /// <summary>The kind of this mode.</summary>
        public Type Type
        {
            get { return m_Type; }
        }

        /// <summary>The configuration values of this mode.</summary>
        public global::RG_GameCamera.Config.Config Configuration
        {
            get { return m_Configuration; }
        }

        internal void Init(Type type, global::RG_GameCamera.Config.Config configuration)
        {
            m_Type = type;
            m_Configuration = configuration;
        }

        /// <summary>Selects the named set of configuration values this mode uses.</summary>
        public void SetCameraConfigMode(string modeName)
        {
            m_Configuration.SetCameraMode(modeName);
        }
    }
}
