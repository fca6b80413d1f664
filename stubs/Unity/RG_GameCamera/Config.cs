// Stand-in for the RG Game Camera Unity store package's Config: named sets ("config modes") of camera values. It keeps
// the values set; GetVector2 reads them back.
using System.Collections.Generic;
using UnityEngine;

namespace RG_GameCamera.Config
{
    /// <summary>Named sets of camera configuration values.</summary>
    public class Config : MonoBehaviour
    {
        private readonly Dictionary<string, Dictionary<string, object>> m_Modes = new Dictionary<string, Dictionary<string, object>>();
        private string m_CurrentMode = "Default";

        /// <summary>The name of the set in use.</summary>
        public string CurrentMode
        {
            get { return m_CurrentMode; }
        }

        /// <summary>Selects the named set of values.</summary>
        public void SetCameraMode(string modeName)
        {
            m_CurrentMode = modeName;
        }

        /// <summary>Sets a Vector2 value in the named set.</summary>
        public void SetVector2(string mode, string key, Vector2 value)
        {
            if (!m_Modes.TryGetValue(mode, out Dictionary<string, object> values))
            {
                values = new Dictionary<string, object>();
                m_Modes[mode] = values;
            }
            values[key] = value;
        }

        /// <summary>A Vector2 value of the named set (zero when not set).</summary>
        public Vector2 GetVector2(string mode, string key)
        {
            if (m_Modes.TryGetValue(mode, out Dictionary<string, object> values) && values.TryGetValue(key, out object v) && v is Vector2 vector)
            {
                return vector;
            }
            return Vector2.zero;
        }
    }
}
