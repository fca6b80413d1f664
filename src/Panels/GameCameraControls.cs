/*
 * Maps the four on-screen camera buttons to rotate or zoom steps on the current camera input
 * preset. Rotation moves in steps of 6.5 and zoom in steps of 0.05, negative for left and for zoom
 * out. Nothing happens unless a Level exists and the current preset is a CustomInput.
 */
using Zenvodor.XQuest1.Items;
using RG_GameCamera.Input;
using System;
using UnityEngine;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Panels
{
    public class GameCameraControls : MonoBehaviour
    {
        private const float ZOOM_FACTOR = 0.05f;
        private const float ROTATE_FACTOR = 6.5f;
        public void CameraRotateLeftClicked()
        {
            this.RotateOrZoom(true, false, -6.5f);
        }

        public void CameraRotateRightClicked()
        {
            this.RotateOrZoom(true, false, 6.5f);
        }

        public void CameraZoomInClicked()
        {
            this.RotateOrZoom(false, true, 0.05f);
        }

        public void CameraZoomOutClicked()
        {
            this.RotateOrZoom(false, true, -0.05f);
        }

        /// <summary>
        /// Rotation sends factor as horizontal input, and zoom is used only when rotate is false.
        /// Level.Instance.SetInputDirty is then called, and any error is logged at debug level.
        /// </summary>
        private void RotateOrZoom(bool rotate, bool zoom, float factor)
        {
            try
            {
                if (Level.Instance != null)
                {
                    CustomInput customInput = InputManager.Instance.GetInputPresetCurrent() as CustomInput;
                    if (customInput != null)
                    {
                        if (rotate)
                        {
                            customInput.OnRotate(new Vector2(factor, 0f));
                        }
                        else if (zoom)
                        {
                            customInput.OnZoom(factor);
                        }
                        Level.Instance.SetInputDirty();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }
    }
}
