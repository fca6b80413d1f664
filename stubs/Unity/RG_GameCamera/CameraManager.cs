// Stand-in for the RG Game Camera Unity store package's CameraManager: the camera modes (one per Modes.Type), the
// current mode and the camera target. There is no camera to move: it keeps what is set. The manager is a scene
// object, made on first use of Instance when the scene has none (a new scene makes a new one).
using System;
using RG_GameCamera.Modes;
using UnityEngine;

namespace RG_GameCamera
{
    /// <summary>Holds the camera modes, the current one and the target the camera follows.</summary>
    public class CameraManager : MonoBehaviour
    {
        private static CameraManager s_Instance;

        private readonly CameraMode[] m_Modes = { new CameraMode(Modes.Type.RTS), new CameraMode(Modes.Type.RPG) };
        private Modes.Type m_CurrentType = Modes.Type.RTS;

        /// <summary>The manager of the scene (a new one on a new GameObject when there is none).</summary>
        public static CameraManager Instance
        {
            get { return s_Instance != null ? s_Instance : (s_Instance = new GameObject("CameraManager").AddComponent<CameraManager>()); }
        }

        /// <summary>The transform the camera follows (null: none).</summary>
        public Transform CameraTarget { get; private set; }

        /// <summary>The current mode (RTS until SetMode picks another).</summary>
        public CameraMode GetCameraMode()
        {
            return GetCameraMode(m_CurrentType);
        }

        /// <summary>The mode of the given type.</summary>
        public CameraMode GetCameraMode(Modes.Type type)
        {
            return Array.Find(m_Modes, m => m.Type == type);
        }

        /// <summary>Makes the mode of the given type the current one.</summary>
        public void SetMode(Modes.Type type)
        {
            m_CurrentType = type;
        }

        /// <summary>Sets the transform the camera follows (null: none).</summary>
        public void SetCameraTarget(Transform target)
        {
            CameraTarget = target;
        }
    }
}
