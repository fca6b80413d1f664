/*
 * Lists quests from the online server for download and manages the player's online identity. Start
 * loads the stored context and then either logs in, which chains into listing quests on success,
 * or lists quests directly. Each request is a coroutine that sets currentOperation, shows the
 * loading panel, waits for a WWW response and passes the parsed result to a HandleMp...Completed
 * method. The full list is kept in allQuests, and every filter button rebuilds filteredQuests from
 * it for the list panel. The error panel's Retry repeats whichever request currentOperation
 * records.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Online;
using Zenvodor.XQuest1.Online.Entity;
using Zenvodor.XQuest1.Online.Parser;
using Zenvodor.XQuest1.Panels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace Zenvodor.XQuest1.Scenes
{
    public class OnlineDownloadQuestsScene : BaseUIScene
    {
        /// <summary>
        /// Updates shows already-stored quests that have a newer server version; the other filters
        /// show quests not yet stored.
        /// </summary>
        public enum DownloadQuestsFilter
        {
            Newest = 0,
            BestRated,
            Featured,
            Updates,
        }

        /// <summary>
        /// Records the last request started so that Retry can repeat it; EditPlayerName also
        /// records Login.
        /// </summary>
        private enum OnlineOperations
        {
            Login = 0,
            ListQuests,
            DownloadQuest,
        }

        #region Variables

        public DownloadedQuestListPanel listPanel;
        public Transform btnErrorRetry, btnNewest, btnNewestSelected, btnBestRated, btnBestRatedSelected, btnUpdates, btnUpdatesSelected, btnFeatured, btnFeaturedSelected;
        public Text txtMessagesButton, txtErrorMessage;
        public EditCharNameDialog dlgEditName;
        public Text txtPassCode, txtPlayerName;
        public Transform pnlLoading, pnlError;

        private OnlineOperations currentOperation;
        /// <summary>
        /// Number of the last stored server message, sent with the login request; it is 0 when none
        /// is stored.
        /// </summary>
        private int lastInfoMessageNum;
        private InfoMessage lastInfoMessage;
        private DownloadQuestsFilter currentFilter;
        /// <summary>
        /// Every quest from the last list response. Filters never change it; they rebuild
        /// filteredQuests from it.
        /// </summary>
        private List<DownloadedQuest> allQuests;
        private List<DownloadedQuest> filteredQuests;
        /// <summary>
        /// The quest being downloaded. The completion handler needs it to mark and save the quest,
        /// and Retry needs it to repeat the request.
        /// </summary>
        private DownloadedQuest downloadingQuest;
        /// <summary>
        /// Name sent in the last update request; it is applied locally only when the server reports
        /// success.
        /// </summary>
        private string editingPlayerName;

        #endregion
        #region Init

        public override void Start()
        {
            base.Start();

            InitUI();
        }


        /// <summary>
        /// PCContext.LoadAll runs first because the expiry check, the login flag and the stored
        /// name and pass code are all read from it. An expired or requested login goes through
        /// Login, which lists quests once it succeeds. The request flag is cleared right after that
        /// coroutine starts, so later visits skip login unless the flag is set again.
        /// </summary>
        private void InitUI()
        {
            try
            {
                PCContext.LoadAll();
                currentFilter = DownloadQuestsFilter.Newest;
                listPanel.OnQuestDownloadClicked += ListPanel_OnQuestDownloadClicked;
                dlgEditName.EditCharNameDialogClosed += dlgEditName_EditCharNameDialogClosed;
                LoadStoredInfoMessage();

                if (PCContext.IsExpired || PCContext.IsLoginRequested)
                {
                    StartCoroutine(Login());
                    PCContext.IsLoginRequested = false;
                }
                else
                {
                    LoadLoginInfo();
                    StartCoroutine(LoadQuests());
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// isError overrides isLoading for the loading panel, so (true, true, x) shows only the
        /// error panel. Each filter button's selected-state highlight follows currentFilter, and
        /// the player name and pass code texts are visible only when isEnabled is true.
        /// </summary>
        private void EnableOnlineControls(bool isLoading, bool isError, bool isEnabled)
        {
            pnlLoading.gameObject.SetActive(isLoading && !isError);
            pnlError.gameObject.SetActive(isError);

            btnNewestSelected.gameObject.SetActive(currentFilter == DownloadQuestsFilter.Newest);
            btnBestRatedSelected.gameObject.SetActive(currentFilter == DownloadQuestsFilter.BestRated);
            btnUpdatesSelected.gameObject.SetActive(currentFilter == DownloadQuestsFilter.Updates);
            btnFeaturedSelected.gameObject.SetActive(currentFilter == DownloadQuestsFilter.Featured);

            txtPlayerName.gameObject.SetActive(isEnabled);
            txtPassCode.gameObject.SetActive(isEnabled);
        }

        #endregion
        #region Buttons

        /// <summary>
        /// Repeats the request recorded in currentOperation; a download is repeated only while
        /// downloadingQuest is still set.
        /// </summary>
        public void ButtonErrorRetryClicked()
        {
            try
            {
                if (currentOperation == OnlineOperations.Login)
                {
                    StartCoroutine(Login());
                }
                else if (currentOperation == OnlineOperations.ListQuests)
                {
                    StartCoroutine(LoadQuests());
                }
                else if (currentOperation == OnlineOperations.DownloadQuest && downloadingQuest != null)
                {
                    StartCoroutine(DownloadQuest(downloadingQuest.QuestId));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        public void ButtonErrorExitClicked()
        {
            try
            {
                NavigateBack();
            }
            catch
            { }
        }


        public void ButtonCancelLoadingClicked()
        {
            try
            {
                // Stopping every coroutine abandons the pending request and its completion
                // handler. A cancelled download returns to the already-loaded list, while a
                // cancelled login or list request leaves the scene.
                StopAllCoroutines();

                if (currentOperation == OnlineOperations.DownloadQuest)
                {
                    EnableOnlineControls(false, false, true);
                }
                else
                {
                    NavigateBack();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
                NavigateBack();
            }
        }


        public void ButtonNewestClicked()
        {
            currentFilter = DownloadQuestsFilter.Newest;
            LoadFilteredQuests();
        }


        public void ButtonBestRatedClicked()
        {
            currentFilter = DownloadQuestsFilter.BestRated;
            LoadFilteredQuests();
        }


        public void ButtonFeaturedClicked()
        {
            currentFilter = DownloadQuestsFilter.Featured;
            LoadFilteredQuests();
        }


        public void ButtonUpdatesClicked()
        {
            currentFilter = DownloadQuestsFilter.Updates;
            LoadFilteredQuests();
        }


        /// <summary>
        /// The stored message's number is kept only when it is positive, and it is sent with the
        /// next login. An unread stored message adds " (!)" to the messages button. Storage
        /// failures are ignored and leave the number at 0.
        /// </summary>
        private void LoadStoredInfoMessage()
        {
            lastInfoMessageNum = 0;

            try
            {
                lastInfoMessage = InfoMessagesStorage.GetLastMessage();
                if (lastInfoMessage != null && lastInfoMessage.MessageNum > 0)
                {
                    lastInfoMessageNum = lastInfoMessage.MessageNum;
                }

                if (lastInfoMessage != null && !lastInfoMessage.IsRead)
                {
                    txtMessagesButton.text += " (!)";
                }
            }
            catch
            { }
        }

        #endregion
        #region Remote actions

        /// <summary>
        /// The yield waits for the WWW request to finish before the response text is parsed.
        /// </summary>
        public IEnumerator Login()
        {
            EnableOnlineControls(true, false, false);
            currentOperation = OnlineOperations.Login;
            string url = PCClient.GetLoginUrl(lastInfoMessageNum);

            WWW www = new WWW(url);
            yield return www;

            LoginResult result = LoginParser.ParseResult(www.text);
            HandleMpLoginCompleted(result);
        }


        /// <summary>
        /// A cancelled result changes nothing. On success, the player id, pass code and name are
        /// copied into PCContext and shown, any returned info message is stored, and the quest list
        /// is requested next. A server error shows the error panel with Retry enabled, which
        /// repeats Login.
        /// </summary>
        private void HandleMpLoginCompleted(LoginResult result)
        {
            try
            {
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        PCContext.PlayerId = result.PlayerId;
                        PCContext.PassCode = result.PassCode;
                        PCContext.PlayerName = result.PlayerName;
                        LoadLoginInfo();

                        if (result.InfoMessage != null)
                        {
                            lastInfoMessage = result.InfoMessage;
                            InfoMessagesStorage.StoreMessage(lastInfoMessage);
                            // A new message is unread: mark the messages button now, as a stored unread one is.
                            if (!txtMessagesButton.text.EndsWith(" (!)")) txtMessagesButton.text += " (!)";
                        }

                        StartCoroutine(LoadQuests());
                    }
                    else
                    {
                        ShowErrorMessage(result.ErrorCode, result.ErrorMessage, true);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                EnableOnlineControls(false, true, false);
            }
        }


        private void LoadLoginInfo()
        {
            try
            {
                txtPlayerName.text = PCContext.PlayerName;
                txtPassCode.text = XRes.GetString("onlineMainPassCode") + ": " + PCContext.PassCode;
            }
            catch
            { }
        }


        public IEnumerator LoadQuests()
        {
            EnableOnlineControls(true, false, false);
            currentOperation = OnlineOperations.ListQuests;
            string url = PCClient.GetListLevelsUrl();

            WWW www = new WWW(url);
            yield return www;

            string textUtf8 = null;
            try
            {
                // The response bytes are decoded as ISO-8859-1; if that throws, the text already
                // decoded by WWW is used instead.
                textUtf8 = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(www.bytes);
            }
            catch
            {
                textUtf8 = www.text;
            }

            ListLevelsResult result = ListLevelsParser.ParseResult(textUtf8);
            HandleMpListLevelsCompleted(result);
        }


        /// <summary>
        /// On success the list is rebuilt and the controls are re-enabled. A server error or an
        /// exception shows the error panel with Retry enabled; in the exception case the code "0"
        /// adds "(0) " before the generic message.
        /// </summary>
        private void HandleMpListLevelsCompleted(ListLevelsResult result)
        {
            try
            {
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        LoadQuests(result);
                        EnableOnlineControls(false, false, true);
                    }
                    else
                    {
                        ShowErrorMessage(result.ErrorCode, result.ErrorMessage, true);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                ShowErrorMessage("0", XRes.GetString("onlineErrorGeneric") + Environment.NewLine + XRes.GetString("onlineErrorRetry"), true);
            }
        }


        private void LoadQuests(ListLevelsResult result)
        {
            try
            {
                // allQuests is replaced by a fresh list even when Results is null, so an empty
                // response clears the previous quests before filtering.
                allQuests = new List<DownloadedQuest>();
                if (result.Results != null)
                {
                    foreach (ListLevelsSingleResult it in result.Results)
                    {
                        allQuests.Add(new DownloadedQuest(it));
                    }
                }

                LoadFilteredQuests();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        /// <summary>
        /// The first step keeps quests according to whether PCContext.Quests contains them: Updates
        /// keeps stored quests, and every other filter keeps quests not yet stored. Updates then
        /// drops quests whose stored version is at least the server's. For example, stored 3 with
        /// server 4 stays, while stored 4 with server 4 is removed.
        /// </summary>
        private void LoadFilteredQuests()
        {
            try
            {
                // If a filter button is pressed before any list has loaded, allQuests is null and
                // the resulting exception goes to HandleException.
                filteredQuests = allQuests.Where(x => PCContext.Quests.Contains(x) == (currentFilter == DownloadQuestsFilter.Updates)).ToList();

                if (currentFilter == DownloadQuestsFilter.Updates)
                {
                    // Walking backwards keeps RemoveAt from shifting entries that have not been
                    // visited yet.
                    for (int i = filteredQuests.Count - 1; i >= 0; i--)
                    {
                        var matchingQuest = PCContext.Quests.FirstOrDefault(x => x.QuestId == filteredQuests[i].QuestId);
                        if (matchingQuest != null && matchingQuest.QuestVersion >= filteredQuests[i].QuestVersion)
                            filteredQuests.RemoveAt(i);
                    }
                }
                else if (currentFilter == DownloadQuestsFilter.Newest)
                {
                    // Newest and Featured sort by version date, newest first, and Featured also
                    // keeps only flagged quests. BestRated sorts by average rating, and Updates
                    // keeps the server's order.
                    filteredQuests = filteredQuests.OrderByDescending(x => x.QuestVersionDate).ToList();
                }
                else if (currentFilter == DownloadQuestsFilter.BestRated)
                {
                    filteredQuests = filteredQuests.OrderByDescending(x => x.RatingsAvgValue).ToList();
                }
                else if (currentFilter == DownloadQuestsFilter.Featured)
                {
                    filteredQuests = filteredQuests.Where(x => x.IsZenvodorFeatured).OrderByDescending(x => x.QuestVersionDate).ToList();
                }

                listPanel.SetQuests(filteredQuests);
                EnableOnlineControls(false, false, true);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        private void ListPanel_OnQuestDownloadClicked(DownloadedQuest quest, int itemIdx)
        {
            try
            {
                // The quest is kept before the request starts because both the completion handler
                // and Retry read it.
                downloadingQuest = quest;
                StartCoroutine(DownloadQuest(quest.QuestId));
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        public IEnumerator DownloadQuest(string questId)
        {
            EnableOnlineControls(true, false, false);
            currentOperation = OnlineOperations.DownloadQuest;
            string url = PCClient.GetLevelUrl(questId);

            WWW www = new WWW(url);
            yield return www;

            GetLevelResult result = GetLevelParser.ParseResult(www.text);
            HandleMpDownloadLevelCompleted(result);
        }


        /// <summary>
        /// The Base64 decode runs before the quest is marked as downloaded, so malformed contents
        /// throw first and leave the quest unmarked. After a successful save the list is
        /// re-filtered. Failures are shown in a dialog rather than the error panel, and finally
        /// re-enables the controls for every outcome.
        /// </summary>
        private void HandleMpDownloadLevelCompleted(GetLevelResult result)
        {
            try
            {
                if (!result.HasError)
                {
                    if (result.IsOk)
                    {
                        byte[] inData = Convert.FromBase64String(result.LevelContents);
                        downloadingQuest.IsDownloaded = true;
                        downloadingQuest.DownloadDate = DateTime.Now;

                        PCContext.SaveDownloadedQuest(downloadingQuest, inData);

                        CreateAlertDialog(XRes.GetString("stdDialogTitle"), XRes.GetString("onlineDownloadComplete"));
                        LoadFilteredQuests();
                    }
                    else
                    {
                        ShowErrorDialog(result.ErrorCode, result.ErrorMessage);
                    }
                }
                else
                {
                    ShowErrorDialog(result.ErrorCode, result.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                ShowErrorDialog(null, XRes.GetString("stdErrorMessage"));
            }
            finally
            {
                EnableOnlineControls(false, false, true);
            }
        }


        private void ShowErrorDialog(string errorCode, string errorMessage)
        {
            try
            {
                // An error code prefixes the message in brackets: code "404" with "Not found"
                // gives "(404) Not found", and a null code gives the message alone.
                CreateAlertDialog(XRes.GetString("stdErrorTitle"), (errorCode == null ? string.Empty : "(" + errorCode + ") ") + errorMessage);
            }
            catch
            { }
        }


        /// <summary>
        /// Uses the same "(code) " prefix as ShowErrorDialog but writes to the error panel. Retry's
        /// visibility is set after EnableOnlineControls has shown the panel.
        /// </summary>
        private void ShowErrorMessage(string errorCode, string errorMessage, bool retryEnabled)
        {
            try
            {
                txtErrorMessage.text = (errorCode == null ? string.Empty : "(" + errorCode + ") ") + errorMessage;
            }
            catch
            { }

            EnableOnlineControls(false, true, false);
            btnErrorRetry.gameObject.SetActive(retryEnabled);
        }

        #endregion
        #region Info messages

        public void ButtonInformationClicked()
        {
            NavigateTo("OnlineInfoScene", true);
        }


        /// <summary>
        /// Shows the last server message. An unread message is marked read and stored, so later
        /// openings do not store it again.
        /// </summary>
        public void ButtonMessagesClicked()
        {
            try
            {
                if (lastInfoMessage != null)
                {
                    string txt = XRes.GetString("onlineServerMessageTitle") + ":\n";
                    txt += lastInfoMessage.MessageText;

                    CreateAlertDialog(XRes.GetString("stdDialogTitle"), txt, 700, 480);

                    if (!lastInfoMessage.IsRead)
                    {
                        lastInfoMessage.IsRead = true;
                        InfoMessagesStorage.StoreMessage(lastInfoMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        #endregion
        #region Player functions

        public void ButtonEditNameClicked()
        {
            try
            {
                SetActive(dlgEditName, true);
                dlgEditName.SetCurrentCharName(PCContext.PlayerName);
                dlgEditName.Show();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        /// <summary>
        /// The name is accepted only when the dialog returned true and the name is not blank.
        /// Longer names are cut to their first 20 characters, so a 25-character name keeps
        /// characters 1 to 20, and the value sent is not trimmed.
        /// </summary>
        private void dlgEditName_EditCharNameDialogClosed(EditCharNameDialog dlg, bool result, string newPlayerName)
        {
            try
            {
                if (result && !String.IsNullOrEmpty(newPlayerName) && newPlayerName.Trim().Length > 0)
                {
                    if (newPlayerName.Length > 20)
                    {
                        newPlayerName = newPlayerName.Substring(0, 20);
                    }

                    StartCoroutine(EditPlayerName(newPlayerName));
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        public IEnumerator EditPlayerName(string newPlayerName)
        {
            EnableOnlineControls(true, false, false);
            // Recording Login here means a Retry after this request repeats Login rather than the
            // name update.
            currentOperation = OnlineOperations.Login;
            editingPlayerName = newPlayerName;
            string url = PCClient.GetUpdatePlayerUrl(editingPlayerName);

            WWW www = new WWW(url);
            yield return www;

            UpdatePlayerResult result = UpdatePlayerParser.ParseResult(www.text);
            HandleMpUpdatePlayerCompleted(result);
        }


        /// <summary>
        /// A cancelled, failed or throwing update leaves PCContext.PlayerName unchanged. The
        /// controls are re-enabled in every case because that call follows the try block.
        /// </summary>
        private void HandleMpUpdatePlayerCompleted(UpdatePlayerResult result)
        {
            try
            {
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        PCContext.PlayerName = editingPlayerName;
                        LoadLoginInfo();
                    }
                    else
                    {
                        ShowErrorDialog(result.ErrorCode, result.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            EnableOnlineControls(false, false, true);
        }

        #endregion
    }
}
