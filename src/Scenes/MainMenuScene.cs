/*
 * Runs the main menu. On Start it sets up the UI, shows Load only when saved slots exist, signs in
 * to Google Play Games, starts ads, may prompt for a review and cleans up memory, in that order.
 * Most buttons navigate by scene name or show one of the dialogs held in fields. Back does nothing
 * while any of those dialogs is open and otherwise asks for exit confirmation; confirming kills
 * the current process. The review dialog's answer is stored in the settings, and a Yes also opens
 * the store page.
 */
namespace Zenvodor.XQuest1.Scenes
{
    using GooglePlayGames.BasicApi;
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Controls;
    using Zenvodor.XQuest1.Engine;
    using Zenvodor.XQuest1.Engine.Language;
    using Zenvodor.XQuest1.Panels;
    using System;
    using System.Diagnostics;
    using UnityEngine;
    using UnityEngine.Advertisements;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI;

    public class MainMenuScene : BaseUIScene
    {
        public Button btnLoadGame;
        public Button btnMarketplace;
        public Button btnQuitApp;
        public Text txtVersion;
        public SettingsDialog settingsDlg;
        public ConfirmDialog exitDlg;
        public HelpDialog helpDlg;
        public MainReviewDialog reviewDlg;
        public ZenvodorGamesDialog zenvodorGamesDlg;

        public override void Start()
        {
            base.Start();
            this.InitUI();
            this.CheckSavedGames();
            this.InitGameServices();
            this.InitAds();
            this.CheckPromptReview();
            // Memory cleanup runs last, after every init step.
            XQHelper.CleanupMemory();
        }

        private void InitAds()
        {
            try
            {
                AdsEngine instance = AdsEngine.Instance;
                instance.Initialize();
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }

        private void InitUI()
        {
            try
            {
                // Each of the three steps has its own try, so one failing does not skip the
                // others.
                this.reviewDlg.MainReviewDialogClosed += new MainReviewDialog.MainReviewDialogClosedDelegate(this.ReviewDlg_MainReviewDialogClosed);
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogError("Error:" + exception);
            }
            try
            {
                // The quit button starts hidden; Back still reaches the exit dialog through
                // ButtonBackClicked.
                base.SetActive(this.btnQuitApp, false);
            }
            catch (Exception exception2)
            {
                UnityEngine.Debug.LogError("Error:" + exception2);
            }
            try
            {
                this.txtVersion.text = "V 1.0.1";
            }
            catch (Exception exception3)
            {
                UnityEngine.Debug.LogError("Error loading version:" + exception3);
            }
        }

        private void CheckSavedGames()
        {
            try
            {
                // A null Slots or SavedSlotsInfos, or an empty list, hides the Load button.
                if (XQContext.Slots != null && ((XQContext.Slots.SavedSlotsInfos != null) && (XQContext.Slots.SavedSlotsInfos.Count > 0)))
                {
                    base.SetActive(this.btnLoadGame, true);
                }
                else
                {
                    base.SetActive(this.btnLoadGame, false);
                }
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogError("Error:" + exception);
            }
        }

        public override void ButtonBackClicked()
        {
            // Any open dialog makes Back return early; checking exitDlg first stops repeated
            // presses from stacking exit dialogs.
            if ((this.exitDlg != null) && this.exitDlg.IsOpen)
            {
                return;
            }
            if ((this.settingsDlg != null) && this.settingsDlg.IsOpen)
            {
                return;
            }
            if ((this.helpDlg != null) && this.helpDlg.IsOpen)
            {
                return;
            }
            if ((this.reviewDlg != null) && this.reviewDlg.IsOpen)
            {
                return;
            }
            if ((this.zenvodorGamesDlg != null) && this.zenvodorGamesDlg.IsOpen)
            {
                return;
            }
            this.ShowExitConfirmDialog();
            // Set only when the exit dialog is shown, not when Back returned early above.
            InputContext.IsEscKeyConsumed = true;
        }

        private void ShowExitConfirmDialog()
        {
            // A new dialog is created each time; its close handler clears exitDlg and destroys the
            // dialog.
            this.exitDlg = base.CreateConfirmDialog(string.Empty, XRes.GetString("mainConfirmExit"), 650f, 360f);
            this.exitDlg.ConfirmDialogClosed += new ConfirmDialog.ConfirmDialogClosedDelegate(this.ExitDlg_ConfirmDialogClosed);
        }

        private void ExitDlg_ConfirmDialogClosed(ConfirmDialog dlg, bool result)
        {
            try
            {
                if (result)
                {
                    // Confirming ends the process at once; nothing is saved here first.
                    Process.GetCurrentProcess().Kill();
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
            finally
            {
                // The finally block runs for both answers and on error, so exitDlg is always reset
                // and a later Back can open a new dialog.
                this.exitDlg = null;
                base.DestroyDialog(dlg);
            }
        }

        protected override string SceneMusic
        {
            get
            {
                // Music key this scene supplies through the base class's SceneMusic property.
                return "main-menu";
            }
        }

        public void AdventureButtonClicked()
        {
            try
            {
                // Scene names are passed as strings and must match scenes included in the build.
                base.NavigateTo("QuestListScene", true);
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void LoadGameButtonClicked()
        {
            try
            {
                base.NavigateTo("QuestLoadGameScene", true);
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void MarketplaceButtonClicked()
        {
            try
            {
                base.NavigateTo("MarketplaceScene", true);
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void AchievementsButtonClicked()
        {
            try
            {
                base.NavigateTo("AchievementsScene", true);
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void ZenvodorGamesButtonClicked()
        {
            try
            {
                this.zenvodorGamesDlg.Show();
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void InfoButtonClicked()
        {
            base.NavigateTo("InfoScene", true);
        }

        public void SettingsButtonClicked()
        {
            try
            {
                // The dialog is told it was opened from the main menu before it is shown.
                this.settingsDlg.SetFromMainMenu();
                this.settingsDlg.Show();
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void HelpButtonClicked()
        {
            try
            {
                this.helpDlg.Show();
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void RateButtonClicked()
        {
            try
            {
                if (!string.IsNullOrEmpty("https://play.google.com/store/apps/details?id=YOUR_APP_ID"))
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void QuitButtonClicked()
        {
            try
            {
                this.ShowExitConfirmDialog();
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        private void InitGameServices()
        {
            try
            {
                // Builds a Play Games client configuration with saved games and RequireGooglePlus
                // enabled, before the platform instance exists.
                PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder().EnableSavedGames().RequireGooglePlus().Build();
                // InitializeInstance must come before Activate, and Activate makes Play Games the
                // Social platform that the Authenticate call below then uses.
                GooglePlayGames.PlayGamesPlatform.InitializeInstance(configuration);
                GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
                GooglePlayGames.PlayGamesPlatform.Activate();
                // The sign-in result is only logged; nothing on the menu depends on it.
                Social.localUser.Authenticate(((Action<bool>) delegate (bool success) {
                    if (success)
                    {
                        LogHelper.LogDebug("Login successful!");
                    }
                    else
                    {
                        LogHelper.LogDebug("Failed to sign in with Google Play Games.");
                    }
                }));
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        private void CheckPromptReview()
        {
            try
            {
                // The review dialog opens only when the settings say so.
                if (XQContext.Settings.ShouldPromptReview())
                {
                    this.reviewDlg.Show();
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }

        private void ReviewDlg_MainReviewDialogClosed()
        {
            try
            {
                MainReviewDialog.MainReviewDialogResults dialogResult = this.reviewDlg.DialogResult;
                // Yes stores 1 and opens the store page through RateButtonClicked; No stores -1;
                // any other result stores no answer.
                if (dialogResult == MainReviewDialog.MainReviewDialogResults.Yes)
                {
                    XQContext.Settings.SetReviewAnswer(1);
                    this.RateButtonClicked();
                }
                else if (dialogResult == MainReviewDialog.MainReviewDialogResults.No)
                {
                    XQContext.Settings.SetReviewAnswer(-1);
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }
    }
}
