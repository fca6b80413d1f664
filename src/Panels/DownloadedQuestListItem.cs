using System;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine.Language;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// One row of the online quest list; its download button raises OnQuestDownloadClicked with
    /// the quest and the row index.
    /// </summary>
    public class DownloadedQuestListItem : BaseUI
    {
        public delegate void OnQuestDownloadClickedDelegate(DownloadedQuest quest, int itemIdx);

        /// <summary>
        /// Raised by the download button.
        /// </summary>
        public event OnQuestDownloadClickedDelegate OnQuestDownloadClicked;

        public Text txtTitle;
        public Text txtAuthor;
        public Text txtDungeonsCount;
        public Text txtRating;
        public Text txtTestVersion;

        private DownloadedQuest quest;
        private int itemIndex;

        /// <summary>
        /// Shows the quest; idx is the row position handed back in the click event.
        /// </summary>
        public void SetQuest(DownloadedQuest quest, int idx)
        {
            this.quest = quest;
            this.itemIndex = idx;

            try
            {
                SetText(txtTitle, FormatQuestTitle(quest.QuestTitle));
                SetText(txtAuthor, XRes.GetString("onlineQuestAuthor") + ": " + quest.QuestAuthor);
                SetText(txtDungeonsCount, XRes.GetString("onlineQuestLevelsCount") + ": " + quest.QuestLevelsCount);
                SetText(txtRating, string.Format("{0:0.0}", quest.RatingsAvgValue));

                SetActive(txtTestVersion, quest.IsTestVersion);
                if (quest.IsTestVersion)
                {
                    SetText(txtTestVersion, XRes.GetString("onlineQuestTest"));
                }

                gameObject.InitComponentSfx();
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        private string FormatQuestTitle(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                return "???";
            }

            // Escaped quotes come from the server, e.g. "Hero\'s Path" shows as "Hero's Path".
            return title.Replace("\\'", "'");
        }

        /// <summary>
        /// The download button.
        /// </summary>
        public void ButtonDownloadClicked()
        {
            OnQuestDownloadClickedDelegate handler = OnQuestDownloadClicked;
            if (handler != null)
            {
                handler(quest, itemIndex);
            }
        }
    }
}
