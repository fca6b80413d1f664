/*
 * Switches the RG_GameCamera manager between its RPG and RTS modes as play moves between player
 * turns, CPU turns and events, and reads back each mode's configuration. Every member is static
 * and goes through CameraManager.Instance, so the manager must exist before any call.
 * InitializeForGame applies the named config "GameConfig" to whichever mode is current, so it
 * affects only that mode.
 */
namespace Zenvodor.XQuest1.Engine
{
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Items;
    using RG_GameCamera;
    using RG_GameCamera.Config;
    using RG_GameCamera.Modes;
    using System;
    using UnityEngine;

    public class CameraEngine
    {
        public static void InitializeForGame()
        {
            CameraMode cameraMode = CameraManager.Instance.GetCameraMode();
            cameraMode.SetCameraConfigMode("GameConfig");
        }

        public static void BeginCpuTurn()
        {
            // The player's setting decides whether enemy turns use the RTS mode, the same mode as
            // player turns, or the RPG mode.
            if (XQContext.Settings.IsEnemyCameraStaticGet())
            {
                CameraManager.Instance.SetMode(RG_GameCamera.Modes.Type.RTS);
            }
            else
            {
                CameraManager.Instance.SetMode(RG_GameCamera.Modes.Type.RPG);
            }
        }

        public static void BeginEventCamera()
        {
            CameraManager.Instance.SetMode(RG_GameCamera.Modes.Type.RPG);
        }

        public static void BeginPlayerTurn()
        {
            CameraManager.Instance.SetMode(RG_GameCamera.Modes.Type.RTS);
        }

        public static void ActivateDeadCamera()
        {
        }

        /// <summary>
        /// Returns null when the manager has no RPG mode, so callers must check the result;
        /// GetRTSConfig behaves the same way for the RTS mode.
        /// </summary>
        public static Config GetRPGConfig()
        {
            CameraMode cameraMode = CameraManager.Instance.GetCameraMode(RG_GameCamera.Modes.Type.RPG);
            if (cameraMode != null)
            {
                return cameraMode.Configuration;
            }
            return null;
        }

        public static Config GetRTSConfig()
        {
            CameraMode cameraMode = CameraManager.Instance.GetCameraMode(RG_GameCamera.Modes.Type.RTS);
            if (cameraMode != null)
            {
                return cameraMode.Configuration;
            }
            return null;
        }

        public static void ActivateActionCamera(LevelCharacter actionChar)
        {
        }
    }
}
