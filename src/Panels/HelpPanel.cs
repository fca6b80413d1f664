/*
 * Shows a sequence of help pages named by code strings, one page at a time. Show resets the page
 * index and activates the panel. Each tap on continue moves to the next page. After the last page,
 * it plays the slide-out and fade-out animations, waits briefly, deactivates the panel and raises
 * OnPanelClosed. For 0.3 seconds after opening, a tap only lifts the guard and does not advance,
 * so a tap that lands as the panel opens cannot skip the first page.
 */
using System;
using System.Collections;
using Zenvodor.XQuest1.Common;
using UnityEngine;

namespace Zenvodor.XQuest1.Panels
{
    // XQ: J/Q #8 & C#
    public class HelpPanel : BaseUI
    {
        public delegate void OnPanelClosedDelegate();
        /// <summary>
        /// Raised after the panel's GameObject has been deactivated at the end of DoClosePanel.
        /// </summary>
        public event OnPanelClosedDelegate OnPanelClosed;


        /// <summary>
        /// Gives the close animations time to play before the panel is deactivated.
        /// </summary>
        private const float DESTROY_DELAY_SEC = 0.15f;
        private string[] helpCodes;
        private string currentHelpCode;
        private int currentHelpIdx;
        private bool isCloseEnabled;

        public AudioSource helpSfx;
        public Animator panelAnimator;
        public Animator opacityAnimator;
        public GameObject pnlGameStart;
        public GameObject pnlGameCommands;
        public GameObject pnlGameDice;
        public GameObject pnlGameCombat;
        public GameObject pnlGameSearch;
        public GameObject pnlHeroManagement;
        public GameObject pnlQuests;

        /// <summary>
        /// helpCodes needs at least one element, because index 0 is read without a check. The page
        /// is set up before the panel is activated. Index 0 also keeps the page sound silent for
        /// the first page.
        /// </summary>
        public void Show(params string[] helpCodes)
        {
            this.helpCodes = helpCodes;

            currentHelpIdx = 0;
            currentHelpCode = helpCodes[0];
            ShowCurrentHelp();
            ShowOpenAnimation();

            // The guard is reset on every Show and lifted by EnableClose after 0.3 seconds, or
            // earlier by a tap.
            isCloseEnabled = false;
            StartCoroutine(EnableClose());
        }


        /// <summary>
        /// This does not check the guard, so a direct call closes the panel even during the opening
        /// delay.
        /// </summary>
        public void ClosePanel()
        {
            ShowCloseAnimation();
            StartCoroutine(DoClosePanel());
        }


        private IEnumerator EnableClose()
        {
            yield return new WaitForSeconds(0.3f);
            isCloseEnabled = true;
        }


        private IEnumerator DoClosePanel()
        {
            yield return new WaitForSeconds(DESTROY_DELAY_SEC);

            try
            {
                // XQ: #58
                gameObject.SetActive(false);

                if (OnPanelClosed != null)
                {
                    OnPanelClosed();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }


        private void ShowCloseAnimation()
        {
            try
            {
                panelAnimator.Play("SlideOut");
                opacityAnimator.Play("FadeOut");
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }


        private void ShowOpenAnimation()
        {
            // XQ: #56
            gameObject.SetActive(true);
        }


        /// <summary>
        /// Activates the one child panel whose code matches the current code and deactivates the
        /// other six. An unknown code hides all seven.
        /// </summary>
        private void ShowCurrentHelp()
        {
            try
            {
                SetActive(pnlGameStart, currentHelpCode == "gamestart");
                SetActive(pnlGameCommands, currentHelpCode == "gamecommands");
                SetActive(pnlGameDice, currentHelpCode == "gamedice");
                SetActive(pnlGameCombat, currentHelpCode == "gamecombat");
                SetActive(pnlGameSearch, currentHelpCode == "gamesearch");
                SetActive(pnlHeroManagement, currentHelpCode == "heromanagement");
                SetActive(pnlQuests, currentHelpCode == "quests");

                if (currentHelpIdx > 0)
                {
                    // We don't want to play the sfx when the panel is shown for the first time.
                    PlaySfx();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }


        private void PlaySfx()
        {
            try
            {
                if (XQContext.Settings.IsSoundOn && helpSfx != null)
                {
                    helpSfx.Play();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }


        /// <summary>
        /// Example with codes {"gamestart","gamedice"} once the guard is lifted: the first tap sees
        /// 0+1 &lt; 2, moves to index 1 and shows the dice page with sound. The second tap sees 2
        /// &gt;= 2 and closes the panel.
        /// </summary>
        public void OnContinueTapped()
        {
            try
            {
                if (isCloseEnabled)
                {
                    if (currentHelpIdx + 1 >= helpCodes.Length)
                    {
                        ClosePanel();
                    }
                    else
                    {
                        currentHelpIdx++;
                        currentHelpCode = helpCodes[currentHelpIdx];
                        ShowCurrentHelp();
                    }
                }
                else
                {
                    // A tap during the opening delay only lifts the guard, so the next tap
                    // advances.
                    isCloseEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }
    }
}
