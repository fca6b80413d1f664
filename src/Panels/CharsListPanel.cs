using System.Collections.Generic;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// A row of character portraits (one HeroIconPanel per character): the heroes list of the
    /// heroes screen and of the game's action bar. A click on a portrait selects it and raises
    /// CharsListCharClicked.
    /// </summary>
    public class CharsListPanel : MonoBehaviour
    {
        public delegate void CharsListCharClickedDelegate(LevelCharacter character);

        /// <summary>
        /// Raised when the player picks a character (by a click, or by SelectCharById).
        /// </summary>
        public event CharsListCharClickedDelegate CharsListCharClicked;

        /// <summary>
        /// Where the list is shown.
        /// </summary>
        public enum CharsListPanelUIModes
        {
            HeroesManagement,
            Game
        }

        public GameObject GridItems;
        public GameObject CharIconPrefab;
        public CharIconDatabase iconsDb;

        private CharsListPanelUIModes mode;
        private List<HeroIconPanel> iconPanels = new List<HeroIconPanel>();

        /// <summary>
        /// Sets where the list is shown; call before SetChars.
        /// </summary>
        public void SetMode(CharsListPanelUIModes mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// Replaces the portraits with one per character, in order; none is selected.
        /// </summary>
        public void SetChars(IEnumerable<LevelCharacter> characters)
        {
            GridItems.transform.DestroyChildren();
            iconPanels = new List<HeroIconPanel>();

            HeroIconPanel.CharIconPanelModes iconMode = mode == CharsListPanelUIModes.Game
                ? HeroIconPanel.CharIconPanelModes.Game
                : HeroIconPanel.CharIconPanelModes.HeroesManagement;

            foreach (LevelCharacter character in characters)
            {
                GameObject iconObj = Instantiate(CharIconPrefab);
                HeroIconPanel iconPanel = iconObj.GetComponent<HeroIconPanel>();
                iconPanel.SetMode(iconMode);
                iconPanel.SetCharacter(iconsDb, character);
                iconPanel.CharIconClicked += IconPanel_CharIconClicked;

                iconPanel.transform.SetParent(GridItems.transform);
                iconPanel.transform.localScale = new Vector3(1, 1, 1);

                iconPanels.Add(iconPanel);
            }
        }

        /// <summary>
        /// Selects the character with the id (the first one when the id is null or not listed) and
        /// raises CharsListCharClicked for it.
        /// </summary>
        public void SelectCharById(string charId)
        {
            HeroIconPanel selected = null;
            foreach (HeroIconPanel iconPanel in iconPanels)
            {
                if (charId != null && iconPanel.CurrentChar.CharId == charId)
                {
                    selected = iconPanel;
                    break;
                }
            }

            if (selected == null && iconPanels.Count > 0)
            {
                selected = iconPanels[0];
            }

            if (selected != null)
            {
                SelectIcon(selected);
                RaiseCharClicked(selected.CurrentChar);
            }
        }

        /// <summary>
        /// Highlights the character's portrait (none for null) without raising any event.
        /// </summary>
        public void SetSelectedChar(LevelCharacter character)
        {
            HeroIconPanel selected = null;
            foreach (HeroIconPanel iconPanel in iconPanels)
            {
                if (character != null && character.Equals(iconPanel.CurrentChar))
                {
                    selected = iconPanel;
                }
            }

            SelectIcon(selected);
        }

        /// <summary>
        /// Refreshes the health bars, effects and durations of every portrait.
        /// </summary>
        public void UpdateCharsStats()
        {
            foreach (HeroIconPanel iconPanel in iconPanels)
            {
                iconPanel.UpdateStats();
            }
        }

        /// <summary>
        /// Refreshes the action icons and step counts of every portrait.
        /// </summary>
        public void UpdateCharsActions()
        {
            foreach (HeroIconPanel iconPanel in iconPanels)
            {
                iconPanel.UpdateActionIcons();
            }
        }

        /// <summary>
        /// A portrait was clicked; a disabled one takes no clicks.
        /// </summary>
        private void IconPanel_CharIconClicked(HeroIconPanel sender)
        {
            if (sender.IsDisabled)
            {
                return;
            }

            SelectIcon(sender);
            RaiseCharClicked(sender.CurrentChar);
        }

        private void SelectIcon(HeroIconPanel selected)
        {
            foreach (HeroIconPanel iconPanel in iconPanels)
            {
                iconPanel.IsSelected = (iconPanel == selected);
            }
        }

        private void RaiseCharClicked(LevelCharacter character)
        {
            CharsListCharClickedDelegate handler = CharsListCharClicked;
            if (handler != null)
            {
                handler(character);
            }
        }
    }
}
