/*
 * Shows movement dice for all playing heroes at once, one DicePanel per hero, and closes them
 * together. SpinMovementDice hides every panel, then assigns panels in order to characters that
 * are playing heroes, stopping when panels run out. AutoClose waits a delay from LevelHelper and
 * calls CloseImmediate, which closes each child panel before hiding itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Engine.Handlers;

namespace Zenvodor.XQuest1.Items.Dice
{
    public class MovementDicePanel : MonoBehaviour
    {
        public List<DicePanel> DicePanels; // one for each hero
        public UnityEngine.UI.CharIconDatabase heroIconsDb;

        void Awake()
        {
        }

        public bool IsActive
        {
            get { return this.gameObject.activeInHierarchy; }
        }

        public void SpinMovementDice(List<LevelCharacter> heroes)
        {
            this.gameObject.SetActive(true);

            foreach (DicePanel panel in DicePanels)
            {
                panel.gameObject.SetActive(false);
            }

            // Counts the panels used, separately from i, so skipped characters leave no gaps among
            // the panels.
            int panelIdx = 0;
            for (int i = 0; i < heroes.Count; ++i)
            {
                if (heroes[i] is Hero
                    && heroes[i].IsPlaying
                    && panelIdx < DicePanels.Count)
                {
                    DicePanels[panelIdx].SpinMovementDice(this.heroIconsDb, (Hero)heroes[i]);
                    ++panelIdx;
                }
            }

            StartCoroutine(AutoClose());
        }

        private IEnumerator AutoClose()
        {
            float autoCloseTime = Zenvodor.XQuest1.Engine.LevelHelper.GetMovementDiceAutoCloseDelay(DicePanel.SPIN_TIME_SEC);
            yield return new WaitForSeconds(autoCloseTime);

            CloseImmediate();
        }

        public void CloseImmediate()
        {
            try
            {
                if (this.gameObject.activeInHierarchy)
                {
                    foreach (DicePanel panel in DicePanels)
                    {
                        // Each child's CloseImmediate also stops that panel's own coroutines.
                        panel.CloseImmediate();
                    }

                    this.gameObject.SetActive(false);
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged instead of thrown.
                Debug.LogError("Error: " + ex);
            }
        }
    }
}
