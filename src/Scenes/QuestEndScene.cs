using System.Collections;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Engine.Language;
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenvodor.XQuest1.Domain.Status;

namespace Zenvodor.XQuest1.Scenes
{
    /// <summary>
    /// Defines the quest end success game scene
    /// </summary>
    public class QuestEndScene : BaseUIScene
    {
        /// <summary>
        /// The completed quest
        /// </summary>
        private QuestSystemQuest completedQuest;
        /// <summary>
        /// The quest statistics
        /// </summary>
        private QuestStats questStats;
        /// <summary>
        /// The scroll rect.
        /// </summary>
        public UnityEngine.UI.ScrollRect scrollRect;
        /// <summary>
        /// The scroll bar vertical.
        /// </summary>
        public UnityEngine.UI.Scrollbar scrollBarVertical;
        /// <summary>
        /// Quest end title
        /// </summary>
        public Text txtTitle;
        /// <summary>
        /// Quest complete
        /// </summary>
        public Text txtQuestCompleted;
        /// <summary>
        /// Panel leaderboard score
        /// </summary>
        public Transform pnlLeaderboardScore;
        /// <summary>
        /// Text leaderboard score
        /// </summary>
        public Text txtLeaderboardScore;

        /// <summary>
        /// Gets the scene music.
        /// </summary>
        /// <value>
        /// The scene music.
        /// </value>
        protected override string SceneMusic
        {
            get { return "end-quest"; }
        }

        /// <summary>
        /// Start coroutine.
        /// </summary>
        public override void Start()
        {
            base.Start();
            InitUI();
            InitScrollViewer();
        }

        /// <summary>
        /// Inits the scroll viewer.
        /// </summary>
        private void InitScrollViewer()
        {
            try
            {
                scrollRect.verticalScrollbar = null;
                // Detaching and reattaching the scrollbar makes the ScrollRect rebind to it, so
                // the bar matches the content laid out in InitUI; that is why this runs after
                // InitUI in Start.
                scrollRect.verticalScrollbar = scrollBarVertical;
            }
            catch (Exception ex)
            {
                // A scrollbar fault is only logged, so the screen stays usable without it.
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        /// <summary>
        /// Called when the script is destroyed and intends to make
        /// memory disposing operations
        /// </summary>
        private void OnDestroy()
        {
            completedQuest = null;
            questStats = null;
            // The shared handoff values are cleared here so a later visit to this screen cannot
            // show a stale quest or score.
            XQContext.TmpCompletedQuest = null;
            XQContext.TmpQuestStats = null;
        }

        /// <summary>
        /// Init the screen UI
        /// </summary>
        private void InitUI()
        {
            try
            {
                // The quest and its stats are handed over through XQContext by the scene that
                // opened this one; a null quest throws below and goes to HandleException.
                completedQuest = XQContext.TmpCompletedQuest;
                questStats = XQContext.TmpQuestStats;

                // The score panel stays hidden unless the quest has a leaderboard and stats exist.
                SetActive(pnlLeaderboardScore, false);

                string title = "???";
                string desc = XRes.GetString("questSuccessDefaultText");

                // Load quest title and description for the current language
                EditorQuestInfo questInfo = completedQuest.QuestInfo;
                if (questInfo != null)
                {
                    EditorQuestTranslatedData trData = questInfo.GetCurrentTranslatedData();
                    // Quest texts are prepared only when a translated title exists; otherwise the
                    // title stays "???".
                    if (trData != null && !string.IsNullOrEmpty(trData.Title))
                    {
                        // Prepare quest texts for current language
                        QuestsHelper.PrepareQuestTexts(trData);
                        title = trData.Title;
                    }
                    if (trData != null && !string.IsNullOrEmpty(trData.GameEndDescription))
                    {
                        desc = trData.GameEndDescription;
                    }
                }

                // A translated end description may be empty, so the default text is applied again
                // here.
                if (string.IsNullOrEmpty(desc))
                {
                    desc = XRes.GetString("questSuccessDefaultText");
                }
                // The trailing newline leaves a blank line at the end of the scrolled text.
                desc = desc + Environment.NewLine;

                txtTitle.text = title;
                txtQuestCompleted.text = desc;

                if (completedQuest.HasLeaderboard && questStats != null)
                {
                    SetActive(pnlLeaderboardScore, true);

                    // This call both computes and submits the score, so it runs once per visit,
                    // when the screen opens.
                    int score = XQContext.CalculateAndSubmitLeaderboardScore(completedQuest, questStats);

                    // The format groups thousands, for example 12345 shows as "12,345" under an
                    // invariant culture, and 0 shows as "0".
                    txtLeaderboardScore.text = score.ToString("#,##0");
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the BACK button is clicked
        /// for leave the screen.
        /// </summary>
        public override void ButtonBackClicked()
        {
            // Back behaves exactly like Continue, so the same interstitial flags are set.
            ButtonContinueClicked();
        }

        /// <summary>
        /// Called when 'Continue' button is clicked
        /// </summary>
        public void ButtonContinueClicked()
        {
            try
            {
                // Both flags are set before navigating so the next scene sees them.
                XQContext.IsInterstitialRequested = true;
                XQContext.IsInterstitialEndQuest = true;
                NavigateBack();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Test auto IE
        /// </summary>
        /// <returns></returns>
        private IEnumerator XTestAuto()
        {
            // The one-second wait lets the scene finish starting before Continue is pressed.
            yield return new WaitForSeconds(1f);
            ButtonContinueClicked();
        }
    }
}
