/*
 * Game-over window that shows the quest's translated failure text or a localized default, and
 * chooses which exit buttons are visible. Each button click stores the choice in Result and hides
 * the window, so callers read Result once it has closed.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using Common;
    using Engine;
    using Engine.Language;
    using UnityEngine;
    using UnityEngine.UI;

    public class LevelGameOverWindow : BaseUIWindow
    {
        public LevelGameOverWindowResults Result;

        public Text txtLevelFailed;

        public Button btnBackToQuestHub;

        public Button btnReloadLastSave;

        public void Initialize(bool isNewGame)
        {
            // Result is reset before anything that can throw, so after an error the answer is
            // still BackToQuestHub.
            this.Result = LevelGameOverWindowResults.BackToQuestHub;

            try
            {
                var quest = XQContext.Slot.QuestStatus.Quest.QuestInfo;
                var failedText = XRes.GetString("questFailedDefaultText");
                if (quest != null)
                {
                    var qt = quest.GetCurrentTranslatedData();
                    // A translation is used only when its game-over description is non-empty;
                    // PrepareQuestTexts runs on it before the description is read.
                    if (qt != null && !string.IsNullOrEmpty(qt.GameOverDescription))
                    {
                        QuestsHelper.PrepareQuestTexts(qt);
                        failedText = qt.GameOverDescription;
                    }
                }

                // Falls back to the default text again if preparing the texts left the description
                // empty.
                if (string.IsNullOrEmpty(failedText))
                {
                    failedText = XRes.GetString("questFailedDefaultText");
                }

                this.txtLevelFailed.text = failedText;

                // hide/show buttons
                if (XQContext.IsAutoSaveOnPaused())
                {
                    // With auto-save on pause, reloading is never offered. The hub button is shown
                    // in both branches.
                    this.SetActive(this.btnBackToQuestHub, true);
                    this.SetActive(this.btnReloadLastSave, false);
                }
                else
                {
                    this.SetActive(this.btnBackToQuestHub, true);
                    this.SetActive(this.btnReloadLastSave, !isNewGame); // if new game, here is no last save so hide the button
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        public void ButtonBackToQuestHubClicked()
        {
            this.Result = LevelGameOverWindowResults.BackToQuestHub;
            this.Hide();
        }

        public void ButtonReloadLastSaveClicked()
        {
            this.Result = LevelGameOverWindowResults.ReloadLastSave;
            this.Hide();
        }

        public enum LevelGameOverWindowResults
        {
            BackToQuestHub,

            ReloadLastSave,

            BackToMap
        }
    }
}
