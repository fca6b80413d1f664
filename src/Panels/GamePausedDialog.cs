/*
 * Pause menu that records the player's chosen button in DialogResult and then hides itself; it
 * does not act on the choice. Each Show reruns InitGUI, which chooses the exit buttons based on
 * the auto-save-on-pause setting. ButtonCloseClicked leaves the result as None.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GamePausedDialog : BaseUIWindow
    {
        public enum GamePausedDialogResults
        {
            None,
            SaveAndExit,
            ExitWithoutSave,
            AbandonDungeon,
            Settings
        }
        public GamePausedDialog.GamePausedDialogResults DialogResult;
        public Button btnSaveAndExit;
        public Button btnExitNoSave;
        public Button btnAbandonDungeon;
        public Button btnSettings;
        public Button btnResume;
        public Text txtButtonSaveExit;
        /// <summary>
        /// base.Show runs first, and then the buttons are set up, on every opening.
        /// </summary>
        public override void Show()
        {
            base.Show();
            this.InitGUI();
        }

        /// <summary>
        /// With auto-save on pause, only save-and-exit is shown. Otherwise both exit buttons are
        /// shown and the save button's label is loaded from string resources by key. Errors are
        /// logged rather than thrown, so Show still completes.
        /// </summary>
        private void InitGUI()
        {
            try
            {
                string key = "gameMenuSaveAndExit";
                if (XQContext.IsAutoSaveOnPaused())
                {
                    base.SetActive(this.btnSaveAndExit, true);
                    base.SetActive(this.btnExitNoSave, false);
                }
                else
                {
                    base.SetActive(this.btnExitNoSave, true);
                    base.SetActive(this.btnSaveAndExit, true);
                    base.SetText(this.txtButtonSaveExit, XRes.GetString(key));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        public void ButtonSaveAndExitClicked()
        {
            this.DialogResult = GamePausedDialog.GamePausedDialogResults.SaveAndExit;
            this.Hide();
        }

        public void ButtonExitWithoutSaveClicked()
        {
            this.DialogResult = GamePausedDialog.GamePausedDialogResults.ExitWithoutSave;
            this.Hide();
        }

        public void ButtonAbandonDungeonClicked()
        {
            this.DialogResult = GamePausedDialog.GamePausedDialogResults.AbandonDungeon;
            this.Hide();
        }

        public void ButtonSettingsClicked()
        {
            this.DialogResult = GamePausedDialog.GamePausedDialogResults.Settings;
            this.Hide();
        }

        public void ButtonCloseClicked()
        {
            this.DialogResult = GamePausedDialog.GamePausedDialogResults.None;
            this.Hide();
        }
    }
}
