// Stand-in for the RG Game Camera Unity store package's CameraManager: the camera modes (one per Modes.Type), the
// current mode and the camera target. There is no camera to move: it keeps what is set. The manager is a scene
// object, made on first use of Instance when the scene has none.
using System.Collections.Generic;
using RG_GameCamera.Modes;
using UnityEngine;

namespace RG_GameCamera
{
    /// <summary>Holds the camera modes, the current one and the target the camera follows.</summary>
    public class CameraManager : MonoBehaviour
    {
        private static CameraManager s_Instance;

        private readonly List<CameraMode> m_Modes = new List<CameraMode>();
        private CameraMode m_CurrentMode;
        private Transform m_CameraTarget;

        /// <summary>The manager of the scene (a new one on a new GameObject when there is none).</summary>
        public static CameraManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("CameraManager").AddComponent<CameraManager>();
                }
                return s_Instance;
            }
        }

        /// <summary>The transform the camera follows (null: none).</summary>
        public Transform CameraTarget
        {
            get { return m_CameraTarget; }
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

        /// <summary>The current mode (RTS until SetMode picks another).</summary>
        public CameraMode GetCameraMode()
        {
            EnsureModes();
            return m_CurrentMode;
        }

        /// <summary>The mode of the given type, or null when the manager has none.</summary>
        public CameraMode GetCameraMode(Type type)
        {
            EnsureModes();
            return m_Modes.Find(m => m.Type == type);
        }

        /// <summary>Makes the mode of the given type the current one.</summary>
        public void SetMode(Type type)
        {
            CameraMode mode = GetCameraMode(type);
            if (mode != null)
            {
                m_CurrentMode = mode;
            }
        }

        /// <summary>Sets the transform the camera follows (null: none).</summary>
        public void SetCameraTarget(Transform target)
        {
            m_CameraTarget = target;
        }

        private void EnsureModes()
        {
            if (m_Modes.Count > 0)
            {
                return;
            }
            foreach (Type type in new[] { Type.RTS, Type.RPG })
            {
                CameraMode mode = gameObject.AddComponent<CameraMode>();
                mode.Init(type, gameObject.AddComponent<global::RG_GameCamera.Config.Config>());
                m_Modes.Add(mode);
            }
            m_CurrentMode = m_Modes[0];
        }
    }
}
