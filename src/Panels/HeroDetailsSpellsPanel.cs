/*
 * Builds a grid of clickable spell icons for a hero and opens a details dialog for the spell
 * tapped. SetCurrentHero clears the grid and reads the hero's spells. For each spell it creates an
 * icon from the prefab under GridItems and subscribes to its click. A click initializes
 * spellsDetailsDlg with the mode, hero and spell, then shows it.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using UnityEngine;

namespace Zenvodor.XQuest1.Panels
{
    // XQ: J #5(1/2)
    public class HeroDetailsSpellsPanel : BaseUI
    {
        private Hero currentHero;
        private List<GameCardSpell> spells;
        private Common.XQConsts.HeroesModes mode;

        public UnityEngine.UI.SpellsDatabase iconsDb;
        private List<ItemSelectableIconPanel> spellsIcons;
        public SpellsInventoryListPanel spellsDetailsDlg;

        public GameObject GridItems;
        public GameObject ItemIconPrefab;


        /// <summary>
        /// Make the parent window aware of the details dialog, so it doesn't allow
        /// switching between heroes while the dialog is on.
        /// </summary>
        public bool IsDialogOpen()
        {
            return (spellsDetailsDlg != null && spellsDetailsDlg.IsOpen);
        }


        private void Awake()
        {
            InitGUI();
        }


        /// <summary>
        /// spellsIcons is still null when Awake runs, so normally nothing is subscribed here. Icons
        /// subscribe as SetCurrentHero creates them.
        /// </summary>
        private void InitGUI()
        {
            if (spellsIcons != null)
            {
                for (int i = 0; i < spellsIcons.Count; i++)
                {
                    spellsIcons[i].OnItemButtonClicked += SpellPanel_OnItemButtonClicked;
                }
            }
        }


        public void SetCurrentHero(Hero hero, Common.XQConsts.HeroesModes mode)
        {
            try
            {
                currentHero = hero;
                this.mode = mode;

                // Old icons are destroyed first so repeated calls do not pile up in the grid.
                Assets.Scripts.Engine.UIHelper.DestroyChildren(GridItems.transform);

                spells = GameCardSpellHelper.GetHeroSpells(hero);
                spellsIcons = new List<ItemSelectableIconPanel>();

                for (int i = 0; i < spells.Count; i++)
                {
                    GameCardSpell s = spells[i];

                    // The prefab must carry an ItemSelectableIconPanel. Otherwise the exception is
                    // logged and the grid is left partly built.
                    var gridItem = Instantiate(ItemIconPrefab).GetComponent<ItemSelectableIconPanel>();

                    gridItem.SetCurrentItem(s, i);
                    gridItem.transform.SetParent(GridItems.transform);
                    // SetParent keeps the world position by default, which can change the local
                    // scale, so the scale is reset to 1.
                    gridItem.transform.localScale = new Vector3(1f, 1f, 1f);
                    gridItem.OnItemButtonClicked += SpellPanel_OnItemButtonClicked;

                    var iconImage = iconsDb.GetByImageName(s.GetImageFileNameNoPath());
                    gridItem.DisplayIcon(iconImage == null ? null : iconImage.Icon, true);

                    spellsIcons.Add(gridItem);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        private void SpellPanel_OnItemButtonClicked(Domain.Cards.GameCard item, int itemIdx)
        {
            try
            {
                // The cast assumes every icon here holds a spell card, which holds because only
                // spells are added.
                spellsDetailsDlg.Initialize(mode, currentHero, (GameCardSpell)item);
                spellsDetailsDlg.Show();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
    }
}
