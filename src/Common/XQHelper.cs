using System;
using System.Globalization;
using Assets.Scripts.Engine;
using UnityEngine;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// Small general helpers: languages, text formatting, dates and memory cleanup.
    /// </summary>
    public class XQHelper
    {
        /// <summary>
        /// Languages the game ships texts for; the first one is the fallback.
        /// </summary>
        private static readonly string[] supportedLanguages = { "en", "it", "de", "fr", "es" };

        /// <summary>
        /// The device language as a two-letter code the game supports ("en", "it", "de", "fr",
        /// "es"); any other language gives "en".
        /// </summary>
        public static string GetApplicationLanguage()
        {
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return Array.IndexOf(supportedLanguages, language) >= 0 ? language : supportedLanguages[0];
        }

        /// <summary>
        /// The language in use as a two-letter code (XQContext.CurrentCulture cut to two
        /// letters), or "en" when none is set.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string culture = XQContext.CurrentCulture;
            if (string.IsNullOrEmpty(culture))
            {
                return supportedLanguages[0];
            }
            return culture.Length > 2 ? culture.Substring(0, 2) : culture;
        }

        /// <summary>
        /// string.Format that never throws: a malformed format string or a parameter mismatch
        /// returns the text unformatted.
        /// </summary>
        public static string FormatString(string value, params object[] parameters)
        {
            try
            {
                return string.Format(value, parameters);
            }
            catch (FormatException)
            {
                return value;
            }
            catch (ArgumentNullException)
            {
                return value;
            }
        }

        /// <summary>
        /// The date in the short date pattern of the current language, e.g. "12/31/2024" in
        /// English or "31/12/2024" in Italian.
        /// </summary>
        public static string DateToShortDateString(DateTime date)
        {
            return UIHelper.ToShortDateString(date);
        }

        /// <summary>
        /// Frees assets no scene uses any more and runs a garbage collection; called when a menu
        /// scene opens after a game.
        /// </summary>
        public static void CleanupMemory()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }
}
