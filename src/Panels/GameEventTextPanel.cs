/*
 * Shows a character's line of event text with its icon and name, then reports completion through
 * ShowTextCompleted, either three seconds later or when the panel is tapped. A tap stops the
 * pending timer before reporting, so that display does not report a second time from the timer.
 */
using Assets.Scripts.Domain.Database;
using Zenvodor.XQuest1.Items;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GameEventTextPanel : MonoBehaviour
    {
        private const float SHOW_TIME_SEC = 3f;
        public delegate void ShowTextCompletedDelegate();
        public GameEventTextPanel.ShowTextCompletedDelegate ShowTextCompleted;
        public CharIconDatabase charIconsDb;
        public Image charIcon;
        public Text txtValue;
        public Text txtCharName;

        private void Awake()
        {
        }

        public void PanelClicked()
        {
            this.Close();
        }

        /// <summary>
        /// A null character clears the name and the icon. A character whose icon is not found in
        /// charIconsDb keeps its name but has its icon hidden. The timer starts even if setting the
        /// icon fails.
        /// </summary>
        public void SetText(LevelCharacter character, string text)
        {
            try
            {
                this.txtValue.text = text;

                if (character != null)
                {
                    CharIconDbItem byImageName = this.charIconsDb.GetByImageName(character.GetIconFileNoPath());
                    this.charIcon.sprite = ((byImageName == null) ? null : byImageName.Icon);
                    this.txtCharName.text = character.Name + ":";
                }
                else
                {
                    this.charIcon.sprite = null;
                    this.txtCharName.text = string.Empty;
                }

                this.charIcon.gameObject.SetActive(this.charIcon.sprite != null);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error setting char icon: " + ex);
            }

            base.StartCoroutine(this.AutoClose());
        }

        private IEnumerator AutoClose()
        {
            yield return new WaitForSeconds(3f);
            if (this.ShowTextCompleted != null)
            {
                this.ShowTextCompleted();
            }
            yield break;
        }

        private void Close()
        {
            base.StopAllCoroutines();
            if (this.ShowTextCompleted != null)
            {
                this.ShowTextCompleted();
            }
        }
    }
}
