/*
 * Intro panel for a level, built on SceneFader. It shows the title, an optional objective and, in
 * multiplayer, a message with a leave button. The multiplayer text and button may be unassigned
 * and are null-checked, and both start hidden. FadeOutDelayed keeps the panel up for two seconds
 * before starting the fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GameStartPanel : SceneFader
    {
        private const float SHOW_TIME_SEC = 2f;

        public Text txtTitle;
        public Text txtObjective;
        public Text txtMultiplayer;
        public Button btnMultiplayerLeave;

        private void Awake()
        {
            // A fade duration of zero is replaced with three seconds.
            if (this.duration == 0f)
            {
                this.duration = 3f;
            }
            if (this.txtMultiplayer != null)
            {
                this.txtMultiplayer.gameObject.SetActive(false);
            }
            if (this.btnMultiplayerLeave != null)
            {
                this.btnMultiplayerLeave.gameObject.SetActive(false);
            }
            this.txtObjective.gameObject.SetActive(false);
        }

        public void SetMultiplayerText(string text)
        {
            if (this.txtMultiplayer != null)
            {
                this.txtMultiplayer.gameObject.SetActive(true);
                this.txtMultiplayer.text = text;
            }
            if (this.btnMultiplayerLeave != null)
            {
                this.btnMultiplayerLeave.gameObject.SetActive(true);
            }
        }

        public void SetTitle(string title)
        {
            this.txtTitle.text = title;
        }

        public void SetObjective(string objective)
        {
            // A null or empty objective hides the line; it stays hidden from Awake until a
            // non-empty text arrives.
            if (string.IsNullOrEmpty(objective))
            {
                this.txtObjective.gameObject.SetActive(false);
            }
            else
            {
                this.txtObjective.text = objective;
                this.txtObjective.gameObject.SetActive(true);
            }
        }

        public void FadeOutDelayed()
        {
            base.StartCoroutine(StartFadeOut());
        }

        private IEnumerator StartFadeOut()
        {
            yield return new WaitForSeconds(2f);
            this.FadeOut();
            yield break;
        }
    }
}
