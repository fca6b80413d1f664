/*
 * One row of a quest list. SetQuest stores the quest and its index, fills the row's texts and
 * toggles its controls; the play, rate and leaderboard buttons then raise matching events carrying
 * that stored quest and index. The row holds no link to its list, so owners subscribe to the
 * events and tell rows apart by the index. In saved-game lists only the title, level count,
 * auto-gen marker and leaderboard button are set. Other lists also show author or logo, download
 * date, test marker and rate button, depending on whether the quest is downloaded.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using Assets.Scripts.Engine;
    using Common;
    using Domain.QuestSystem;
    using Engine.Language;
    using UnityEngine;
    using UnityEngine.UI;

    public class QuestListItem : MonoBehaviour
    {
        /// <summary>
        /// Handlers get the quest and index last passed to SetQuest, or null and 0 if SetQuest has
        /// not run yet.
        /// </summary>
        public delegate void OnQuestClickedDelegate(QuestSystemQuest quest, int itemIdx);

        private OnQuestClickedDelegate onQuestPlayClicked;

        private OnQuestClickedDelegate onQuestRateClicked;

        private OnQuestClickedDelegate onQuestLeaderboardClicked;

        public Button btnPlay;

        public Button btnRate;

        public Button btnLeaderboard;

        public Text txtTitle;

        public Text txtDungeonsCount;

        public Text txtDungeonsAutoGen;

        public Text txtAuthor;

        public Text txtQuestDate;

        public Text txtTranslations;

        public Text txtTestVersion;

        public Image imgZenvodorLogo;

        /// <summary>
        /// When true, SetQuest leaves the author, logo, date, test-version and rate controls
        /// exactly as they were before the call.
        /// </summary>
        public bool IsSavedGameList;

        private XQConsts.QuestListModes mode;

        private QuestSystemQuest quest;

        private int itemIndex;

        /// <summary>
        /// All three events use the same compare-exchange loop. The new combined or reduced
        /// delegate is written only if the field has not changed since it was read; otherwise the
        /// loop retries with the fresh value, so handlers added at the same time are not lost.
        /// </summary>
        public event OnQuestClickedDelegate OnQuestPlayClicked
        {
            add
            {
                OnQuestClickedDelegate dlgt;
                OnQuestClickedDelegate tmp = this.onQuestPlayClicked;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.onQuestPlayClicked, (OnQuestClickedDelegate)Delegate.Combine(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
            remove
            {
                OnQuestClickedDelegate dlgt;
                OnQuestClickedDelegate tmp = this.onQuestPlayClicked;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.onQuestPlayClicked, (OnQuestClickedDelegate)Delegate.Remove(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
        }

        /// <summary>
        /// Raised by ButtonRateClicked with the stored quest and index.
        /// </summary>
        public event OnQuestClickedDelegate OnQuestRateClicked
        {
            add
            {
                OnQuestClickedDelegate dlgt;
                OnQuestClickedDelegate tmp = this.onQuestRateClicked;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.onQuestRateClicked, (OnQuestClickedDelegate)Delegate.Combine(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
            remove
            {
                OnQuestClickedDelegate dlgt;
                OnQuestClickedDelegate tmp = this.onQuestRateClicked;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.onQuestRateClicked, (OnQuestClickedDelegate)Delegate.Remove(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
        }

        /// <summary>
        /// Raised by ButtonLeaderboardClicked with the stored quest and index.
        /// </summary>
        public event OnQuestClickedDelegate OnQuestLeaderboardClicked
        {
            add
            {
                OnQuestClickedDelegate dlgt;
                OnQuestClickedDelegate tmp = this.onQuestLeaderboardClicked;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.onQuestLeaderboardClicked, (OnQuestClickedDelegate)Delegate.Combine(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
            remove
            {
                OnQuestClickedDelegate dlgt;
                OnQuestClickedDelegate tmp = this.onQuestLeaderboardClicked;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.onQuestLeaderboardClicked, (OnQuestClickedDelegate)Delegate.Remove(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
        }

        public void SetQuest(XQConsts.QuestListModes mode, QuestSystemQuest quest, int idx)
        {
            // Stored before the try block, so the click events carry the new quest and index even
            // if filling the texts throws.
            this.mode = mode;
            this.quest = quest;
            this.itemIndex = idx;

            try
            {
                // A null quest hides the leaderboard button and leaves every other control as it
                // was.
                this.btnLeaderboard.gameObject.SetActive(quest != null && quest.HasLeaderboard);

                if (quest != null)
                {
                    this.txtTitle.text = this.FormatQuestTitle(quest.QuestTitle);
                    // The count follows a localized label and a colon, e.g. the label then ": 5".
                    this.txtDungeonsCount.text = XRes.GetString("onlineQuestLevelsCount") + ": " + quest.QuestLevelsCount;
                    this.txtDungeonsAutoGen.gameObject.SetActive(quest.IsLevelsAutoGen);

                    if (!this.IsSavedGameList)
                    {
                        // A quest that is not downloaded shows neither author nor logo.
                        if (!quest.IsDownloaded)
                        {
                            this.txtAuthor.gameObject.SetActive(false);
                            this.imgZenvodorLogo.gameObject.SetActive(false);
                        }
                        else
                        {
                            // Author text shows for downloaded quests not marked IsZenvodorQuest,
                            // the logo for those marked.
                            if (quest.DownloadedQuest != null && !quest.DownloadedQuest.IsZenvodorQuest)
                            {
                                this.txtAuthor.gameObject.SetActive(true);
                                this.imgZenvodorLogo.gameObject.SetActive(false);

                                this.txtAuthor.text = XRes.GetString("onlineQuestAuthor") + ": " + quest.DownloadedQuest.QuestAuthor;
                            }
                            else
                            {
                                this.txtAuthor.gameObject.SetActive(false);
                                // Reached also when DownloadedQuest is null, which hides both
                                // author and logo.
                                this.imgZenvodorLogo.gameObject.SetActive(quest.DownloadedQuest != null);
                            }
                        }

                        if (quest.IsDownloaded)
                        {
                            // The download date is shown through XQHelper's short date form after
                            // a localized label.
                            this.txtQuestDate.text = XRes.GetString("onlineQuestDownloadTime") + ": " + XQHelper.DateToShortDateString(quest.DownloadedQuest.DownloadDate);

                            if (quest.DownloadedQuest.IsTestVersion)
                            {
                                this.txtTestVersion.gameObject.SetActive(true);
                                this.txtTestVersion.text = XRes.GetString("onlineQuestTest");
                            }
                            else
                            {
                                this.txtTestVersion.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            // Quests that are not downloaded show neither date nor test marker.
                            this.txtQuestDate.gameObject.SetActive(false);
                            this.txtTestVersion.gameObject.SetActive(false);
                        }

                        // Rating is offered only for downloaded quests.
                        this.btnRate.gameObject.SetActive(quest.IsDownloaded);
                    }
                }

                // Runs on every SetQuest call, including for saved-game lists and null quests.
                this.gameObject.InitComponentSfx();
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        private string FormatQuestTitle(string title)
        {
            var s = title;
            if (string.IsNullOrEmpty(s))
            {
                s = "???";
            }

            // A backslash-escaped apostrophe is unescaped, so "Hero\'s Path" shows as "Hero's
            // Path"; a null or empty title shows as "???".
            s = s.Replace("\\'", "'");
            return s;
        }

        public void ButtonPlayClicked()
        {
            // Does nothing when no handler is subscribed; otherwise every subscriber is called in
            // the order it was added.
            if (this.onQuestPlayClicked != null)
            {
                this.onQuestPlayClicked(this.quest, this.itemIndex);
            }
        }

        public void ButtonRateClicked()
        {
            if (this.onQuestRateClicked != null)
            {
                this.onQuestRateClicked(this.quest, this.itemIndex);
            }
        }

        public void ButtonDeleteClicked()
        {
        }

        public void ButtonLeaderboardClicked()
        {
            if (this.onQuestLeaderboardClicked != null)
            {
                this.onQuestLeaderboardClicked(this.quest, this.itemIndex);
            }
        }
    }
}
