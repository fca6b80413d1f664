// Stand-in for the RG Game Camera Unity store package's Config: named sets ("config modes") of camera values. There
// is no camera to read them, so a value set is not kept.
using UnityEngine;

namespace RG_GameCamera.Config
{
    /// <summary>Named sets of camera configuration values.</summary>
    public class Config
    {
        /// <summary>Sets a Vector2 value in the named set (no camera reads it here).</summary>
        public void SetVector2(string mode, string key, Vector2 value)
        {
        }
    }
}
