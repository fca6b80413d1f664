/*
 * Shows the localized credits text and opens external web pages from three buttons. Every handler
 * catches its own exception and only logs it, so a failing call leaves the scene as it was.
 */
namespace Zenvodor.XQuest1.Scenes
{
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Panels;
    using Zenvodor.XQuest1.Engine.Language;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class InfoScene : BaseUIScene
    {
        public Text txtInfo;

        public override void Start()
        {
            base.Start();
            try
            {
                // Two line breaks are appended after the credits text.
                this.txtInfo.text = XRes.GetString("infoCreditsText") + Environment.NewLine + Environment.NewLine;
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error:" + exception);
            }
        }

        public void ButtonFacebookClick()
        {
            try
            {
                // Application.OpenURL hands the address to the system, which opens it outside the
                // game.
                Application.OpenURL("https://social.example/game-page/");
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }

        public void ButtonTwitterClick()
        {
            try
            {
                // Same pattern as the other link buttons: a failure is logged at debug level and
                // nothing else happens.
                Application.OpenURL("https://microblog.example/studio-page");
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }

        public void ButtonWebClick()
        {
            try
            {
                Application.OpenURL("http://www.studio.example");
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }
    }
}
