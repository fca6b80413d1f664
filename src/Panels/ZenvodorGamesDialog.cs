/*
 * Dialog whose three buttons each open a fixed Google Play store page with Application.OpenURL. An
 * exception from opening a link is logged at debug level and the dialog stays as it is.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using Common;
    using UnityEngine;
    using UnityEngine.UI;

    public class ZenvodorGamesDialog : BaseUIWindow
    {
        /// <summary>
        /// Each store link is a non-empty constant, so its handler's empty check always lets the
        /// link through.
        /// </summary>
        private const string URL_AQ3_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=com.example.quest3";

        private const string URL_AQ2_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=com.example.quest2";

        private const string URL_AQA_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=com.example.questrogue";

        public void ButtonAQ3Clicked()
        {
            try
            {
                if (!string.IsNullOrEmpty(URL_AQ3_GOOGLE_PLAY))
                {
                    Application.OpenURL(URL_AQ3_GOOGLE_PLAY);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("ERROR: " + ex);
            }
        }

        /// <summary>
        /// Same pattern as the first handler, for the second store page.
        /// </summary>
        public void ButtonAQ2Clicked()
        {
            try
            {
                if (!string.IsNullOrEmpty(URL_AQ2_GOOGLE_PLAY))
                {
                    Application.OpenURL(URL_AQ2_GOOGLE_PLAY);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("ERROR: " + ex);
            }
        }

        /// <summary>
        /// Same pattern again, for the third store page.
        /// </summary>
        public void ButtonAQAClicked()
        {
            try
            {
                if (!string.IsNullOrEmpty(URL_AQA_GOOGLE_PLAY))
                {
                    Application.OpenURL(URL_AQA_GOOGLE_PLAY);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("ERROR: " + ex);
            }
        }
    }
}
