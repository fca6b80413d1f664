using System.Collections;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Online;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Online.Entity;
using Zenvodor.XQuest1.Online.Parser;
using UnityEngine;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Items;
using System;

namespace Zenvodor.XQuest1.Scenes
{
    /// <summary>
    /// Defines the quest list scene
    /// </summary>
    public class QuestListScene : BaseUIScene
    {
        /// <summary>
        /// The list panel
        /// </summary>
        public QuestListPanel listPanel;
        /// <summary>
        /// Holds a reference for the currently rating quest
        /// </summary>
        private QuestSystemQuest ratingQuest;

        /// <summary>
        /// The rate dialog
        /// </summary>
        public DownloadedQuestRateDialog rateDialog;
        /// <summary>
        /// The quest details dialog.
        /// </summary>
        public QuestDetailsWin detailsWin;
        /// <summary>
        /// The quest leaderboard dialog.
        /// </summary>
        public QuestLeaderboardWin leaderboardWin;

        /// <summary>
        /// Holds the current loaded quests
        /// </summary>
        private List<QuestSystemQuest> quests;

        /// <summary>
        /// Start coroutine.
        /// </summary>
        public override void Start()
        {
            base.Start();
            InitUI();
        }

        /// <summary>
        /// Called when the BACK button is clicked
        /// for leave the screen.
        /// </summary>
        public override void ButtonBackClicked()
        {
            // While any of the three windows is open, Back is ignored so that window can handle
            // it.
            if (rateDialog != null && rateDialog.IsOpen)
            {
                return;
            }

            if (detailsWin != null && detailsWin.IsOpen)
            {
                return;
            }

            if (leaderboardWin != null && leaderboardWin.IsOpen)
            {
                return;
            }

            base.ButtonBackClicked();
            InputContext.IsEscKeyConsumed = true;
        }

        /// <summary>
        /// Init the screen UI
        /// </summary>
        private void InitUI()
        {
            try
            {
                // The handlers are attached once per scene start; a second InitUI would attach
                // them again.
                listPanel.OnQuestPlayClicked += new QuestListPanel.OnQuestClickedDelegate(ListPanel_OnQuestPlayClicked);
                listPanel.OnQuestRateClicked += new QuestListPanel.OnQuestClickedDelegate(ListPanel_OnQuestRateClicked);
                listPanel.OnQuestLeaderboardClicked += new QuestListPanel.OnQuestClickedDelegate(ListPanel_OnQuestLeaderboardClicked);
                rateDialog.DownloadedQuestRateDialogClosed += new DownloadedQuestRateDialog.DownloadedQuestRateDialogClosedDelegate(RateDialog_DownloadedQuestRateDialogClosed);

                LoadQuestsList();

                // The help check comes after the list is filled.
                CheckGameHelp(0.6f, "quests");
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the list of quests from the file system
        /// and displays it in the list
        /// </summary>
        private void LoadQuestsList()
        {
            try
            {
                // Also force reload the online context
                PCContext.LoadAll();

                quests = QuestsHelper.GetAllQuestsForList();
                listPanel.SetQuests(XQConsts.QuestListModes.Local, quests);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the user has selected a quest for rating
        /// </summary>
        private void ListPanel_OnQuestRateClicked(QuestSystemQuest quest, int itemIdx)
        {
            try
            {
                // Rating is offered only for downloaded quests.
                if (quest.IsDownloaded) // Only downloaded quests can be rated
                {
                    ratingQuest = quest;
                    rateDialog.Show();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the downloaded quest rate dialog is closed
        /// </summary>
        private void RateDialog_DownloadedQuestRateDialogClosed(DownloadedQuestRateDialog dlg, int rating)
        {
            try
            {
                // A rating of zero or less is treated as a cancelled dialog and sends nothing.
                if (rating > 0 && ratingQuest != null)
                {
                    // The id and version are read now because ratingQuest is cleared in finally
                    // before the coroutine runs on.
                    StartCoroutine(RateLevel(ratingQuest.DownloadedQuest.QuestId, ratingQuest.DownloadedQuest.QuestVersion, rating));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // This is cleared in every case, so each rating needs a fresh click.
                ratingQuest = null;
            }
        }

        /// <summary>
        /// Rates the given downloaded quest
        /// </summary>
        /// <param name="questId">The quest online id</param>
        /// <param name="questVersion">The quest version</param>
        /// <param name="ratingValue">The rating value given by the player</param>
        public IEnumerator RateLevel(string questId, int questVersion, int ratingValue)
        {
            string url = PCClient.GetRatingUrl(questId, questVersion, ratingValue);
            // The request yields until the web response arrives; the body text is then parsed.
            WWW www = new WWW(url);
            yield return www;

            RateLevelResult result = RateLevelParser.ParseResult(www.text);
            HandleMpRateLevelCompleted(result);
        }

        /// <summary>
        /// Handles the online task result
        /// </summary>
        /// <param name="result">The result object</param>
        private void HandleMpRateLevelCompleted(RateLevelResult result)
        {
            try
            {
                // Cancelled results show no dialog at all.
                if (!result.IsCancelled)
                {
                    if (result.IsOk)
                    {
                        CreateAlertDialog(XRes.GetString("stdDialogTitle"), XRes.GetString("onlineMainRateComplete"));
                    }
                    else
                    {
                        CreateAlertDialog(XRes.GetString("stdDialogTitle"), XRes.GetString("onlineMainRateError"));
                        LogHelper.LogDebug("Error: " + result.ErrorCode + " , " + result.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the player has selected a quest for play
        /// </summary>
        private void ListPanel_OnQuestPlayClicked(QuestSystemQuest quest, int itemIdx)
        {
            try
            {
                // For downloaded quests, make sure the quest has been loaded from the disk file
                if (quest.IsDownloaded)
                {
                    // Downloaded quests are read from disk again on play, so the details window
                    // always shows the file's current contents.
                    quest.QuestInfo = PCContext.OpenQuestFile(quest.DownloadedQuest);
                }

                // TmpQuest is shared state that DeleteQuest later reads.
                XQContext.TmpQuest = quest;
                detailsWin.ShowQuestDetails(this);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Downloads additional quests from the server
        /// </summary>
        public void DownloadQuestClicked()
        {
            NavigateTo("OnlineDownloadQuestsScene", true);
        }

        /// <summary>
        /// Called when the player wants to see the online leaderboard of the selected quests.
        /// </summary>
        private void ListPanel_OnQuestLeaderboardClicked(QuestSystemQuest quest, int itemIdx)
        {
            try
            {
                leaderboardWin.SetQuest(quest);
                leaderboardWin.Show();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the player wants
        /// to delete the highlighted quest
        /// </summary>
        public void DeleteQuest()
        {
            try
            {
                // Only a downloaded quest that was picked through the details window can be
                // deleted.
                if (XQContext.TmpQuest != null && XQContext.TmpQuest.IsDownloaded)
                {
                    // Ask player for delete confirmation
                    ConfirmDialog dlg = CreateConfirmDialog(XRes.GetString("stdDialogTitle"), XRes.GetString("onlineDeleteQuestConfirm"), 600, 350);
                    dlg.ConfirmDialogClosed += new ConfirmDialog.ConfirmDialogClosedDelegate(DeleteConfirmDialog_ConfirmDialogClosed);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the delete quest confirm dialog is closed
        /// </summary>
        /// <param name="dlg">The dialog instance</param>
        /// <param name="result">The dialog close result</param>
        private void DeleteConfirmDialog_ConfirmDialogClosed(ConfirmDialog dlg, bool result)
        {
            try
            {
                if (result)
                {
                    PCContext.DeleteDownloadedQuest(XQContext.TmpQuest.DownloadedQuest);
                    LoadQuestsList();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // TmpQuest is cleared whatever the result, so a later delete needs a fresh
                // selection.
                XQContext.TmpQuest = null;
                DestroyDialog(dlg);
            }
        }

        /// <summary>
        /// Called when 'Select game mode' button is clicked.
        /// </summary>
        public void BeginAdventure()
        {
            try
            {
                if (!isInTransition)
                {
                    NavigateTo("ModeSelectionScene", false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
    }
}
