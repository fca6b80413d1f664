/*
 * Shows the game's achievements list and opens the platform's achievements screen on request. On
 * Start it hides both platform buttons, leaves only the Google Play one visible, and then has the
 * list panel load the achievements.
 */
namespace Zenvodor.XQuest1.Scenes
{
    using Zenvodor.XQuest1.Panels;
    using System;
    using UnityEngine;

    public class AchievementsScene : BaseUIScene
    {
        public GameObject btnGooglePlay;
        public GameObject btnAppleCenter;
        public AchievementListPanel listPanel;

        public override void Start()
        {
            base.Start();
            this.InitGUI();
        }

        private void InitGUI()
        {
            try
            {
                this.btnGooglePlay.SetActive(false);
                this.btnAppleCenter.SetActive(false);
                this.btnGooglePlay.SetActive(true);
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
            // This call sits outside the try, so the list still loads if the button setup throws.
            this.LoadAchievements();
        }

        private void LoadAchievements()
        {
            try
            {
                this.listPanel.LoadAchievements();
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        public void OpenSocialAchievementsClick()
        {
            try
            {
                // Opens the achievements UI of whichever Social platform is active; exceptions go
                // to HandleException.
                Social.ShowAchievementsUI();
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }
    }
}
