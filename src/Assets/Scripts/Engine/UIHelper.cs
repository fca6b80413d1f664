using System;
using System.Globalization;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Items.Music;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Engine
{
    /// <summary>
    /// Helpers shared by the screens and panels: child cleanup, interface sounds, texts and dates.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Destroys every child object of the transform (at the end of the frame, as Destroy does).
        /// </summary>
        public static void DestroyChildren(this Transform parent)
        {
            foreach (Transform child in parent)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Turns the interface sounds (button clicks and the like) of the object and its children on
        /// or off after the sound setting. Music players are left alone; nothing changes before the
        /// settings are loaded.
        /// </summary>
        public static void InitComponentSfx(this GameObject component)
        {
            if (XQContext.Settings == null)
            {
                return;
            }

            bool isSoundOn = XQContext.Settings.IsSoundOn;
            foreach (AudioSource sfx in component.GetComponentsInChildren<AudioSource>(true))
            {
                if (sfx.gameObject.GetComponents<MusicPlayer>().Length == 0)
                {
                    sfx.enabled = isSoundOn;
                }
            }
        }

        /// <summary>
        /// Applies the sound setting to the interface sounds of the whole current scene.
        /// </summary>
        public static void InitSceneSfx()
        {
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                root.InitComponentSfx();
            }
        }

        /// <summary>
        /// Reloads the texts of every ResourceText of the current scene in the current language.
        /// </summary>
        public static void LoadCurrentSceneLanguageResources()
        {
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (ResourceText resourceText in root.GetComponentsInChildren<ResourceText>(true))
                {
                    resourceText.LoadLanguageResource();
                }
            }
        }

        /// <summary>
        /// Shows or hides the object of a component; a null component is ignored.
        /// </summary>
        public static void SetActive(Component component, bool active)
        {
            if (component != null)
            {
                component.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Shows or hides an object; a null object is ignored.
        /// </summary>
        public static void SetActive(GameObject gameObj, bool active)
        {
            if (gameObj != null)
            {
                gameObj.SetActive(active);
            }
        }

        /// <summary>
        /// Sets the text of a label; a null label is ignored.
        /// </summary>
        public static void SetText(Text label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }

        /// <summary>
        /// Sets the caption (the Text inside) of a button.
        /// </summary>
        public static void SetButtonText(Button button, string text)
        {
            Text caption = button.GetComponentInChildren<Text>(true);
            if (caption != null)
            {
                caption.text = text;
            }
        }

        /// <summary>
        /// The date in the short date format of the game's language.
        /// </summary>
        public static string ToShortDateString(DateTime date)
        {
            return date.ToString("d", GetCulture());
        }

        /// <summary>
        /// The time in the short time format of the game's language.
        /// </summary>
        public static string ToShortTimeString(DateTime date)
        {
            return date.ToString("t", GetCulture());
        }

        /// <summary>
        /// The culture of the game's language, or the system one when it is not set or unknown.
        /// </summary>
        private static CultureInfo GetCulture()
        {
            try
            {
                if (!string.IsNullOrEmpty(XQContext.CurrentCulture))
                {
                    return CultureInfo.GetCultureInfo(XQContext.CurrentCulture);
                }
            }
            catch (CultureNotFoundException)
            {
            }

            return CultureInfo.CurrentCulture;
        }
    }
}
