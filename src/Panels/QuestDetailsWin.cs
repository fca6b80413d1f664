/*
 * Details window for the quest held in XQContext.TmpQuest. It fills title and description from the
 * quest's current translation, shows a delete button only for downloaded quests, and passes start
 * and delete clicks to the QuestListScene given to ShowQuestDetails. That scene has to be passed
 * before either button is used, since both handlers call it.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using Common;
    using Engine;
    using Scenes;
    using UnityEngine;
    using UnityEngine.UI;

    public class QuestDetailsWin : BaseUIWindow
    {
        public ScrollRect scrollRect;

        public Scrollbar scrollBarVertical;

        public Button btnStart;

        public Button btnDelete;

        public Text txtQuestTitle;

        public Text txtQuestDescription;

        private QuestListScene parentScene;

        public void ShowQuestDetails(QuestListScene parentScene)
        {
            this.parentScene = parentScene;

            this.InitUI();
            this.InitScrollViewer();
            this.Show();
        }

        private void InitUI()
        {
            this.btnDelete.gameObject.SetActive(XQContext.TmpQuest.IsDownloaded);

            var quest = XQContext.TmpQuest.QuestInfo;

            var qt = quest.GetCurrentTranslatedData();
            QuestsHelper.PrepareQuestTexts(qt);

            // A missing translation or an empty title or description falls back to "???".
            var qTitle = "???";
            var qDescription = "???";

            if (qt != null)
            {
                if (!string.IsNullOrEmpty(qt.Title))
                {
                    qTitle = qt.Title;
                }
            }

            if (qt != null)
            {
                if (!string.IsNullOrEmpty(qt.Description))
                {
                    qDescription = qt.Description;
                }
            }

            // A trailing line break is added to every description, the placeholder included.
            qDescription += Environment.NewLine;

            this.txtQuestTitle.text = qTitle;
            this.txtQuestDescription.text = qDescription;
        }

        private void InitScrollViewer()
        {
            try
            {
                // Clearing the scrollbar before assigning it again makes the ScrollRect unbind and
                // rebind it, even when the same scrollbar was already set.
                this.scrollRect.verticalScrollbar = null;
                this.scrollRect.verticalScrollbar = this.scrollBarVertical;
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        public void ButtonBeginAdventureClick()
        {
            this.parentScene.BeginAdventure();
        }

        public void ButtonDeleteClicked()
        {
            try
            {
                // The window hides before the scene deletes the quest; an error in either step is
                // only logged at debug level.
                this.Hide();
                this.parentScene.DeleteQuest();
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }
    }
}
