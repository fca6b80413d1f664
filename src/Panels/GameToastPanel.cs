/*
 * Shows a text message in a window that hides itself after a delay. Each call shows the base
 * window, sets the text and replaces any pending auto-close coroutine with a new one, so only the
 * latest message's delay counts. The coroutine waits, then hides the window if it is still active.
 */
using System;
using System.Collections;
using Zenvodor.XQuest1.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GameToastPanel : BaseUIWindow
    {
        public Text txtToast;

        private const float SHOW_TIME_SEC = 3f;
        private float length;
        private Coroutine autoCloseRoutine;


        public void Show(string message)
        {
            Show(message, SHOW_TIME_SEC);
        }


        /// <summary>
        /// Shows a message on screen for {length} seconds.
        /// </summary>
        public void Show(string message, float length)
        {
            try
            {
                Show();
                this.length = length;
                txtToast.text = message;

                // Stopping the old timer keeps an earlier toast from cutting off a newer one. For
                // example, a 3-second toast at t=0 followed by another at t=2 would otherwise be
                // hidden at t=3 instead of t=5.
                if (autoCloseRoutine != null)
                {
                    StopCoroutine(autoCloseRoutine);
                }
                autoCloseRoutine = StartCoroutine(AutoClose());
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        /// <summary>
        /// Delay execution for a bit then close this panel.
        /// </summary>
        private IEnumerator AutoClose()
        {
            yield return new WaitForSeconds(length);

            if (IsActive())
            {
                Hide();
            }
        }
    }
}
