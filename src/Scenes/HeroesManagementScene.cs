/*
 * Lets the player view a hero's stats, equipment and spells, either between quests or during a
 * running game. On Start it reads the mode and an optional character id from XQContext, fills the
 * character list from the running dungeon or from the quest, and selects that character. A click
 * in the list passes the hero to all three detail panels. Back depends on the mode: in a game it
 * tears down this scene and hands control back to GameScene; otherwise it waits until no dialog is
 * open, saves the slot and navigates back.
 */
namespace Zenvodor.XQuest1.Scenes
{
    using Assets.Scripts.Engine;
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Controls;
    using Zenvodor.XQuest1.Domain.Cards;
    using Zenvodor.XQuest1.Items;
    using Zenvodor.XQuest1.Panels;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class HeroesManagementScene : BaseUIScene
    {
        public CharsListPanel heroesListPanel;
        public HeroDetailsStatsPanel statsPanel;
        public HeroDetailsEquipmentPanel equipPanel;
        public HeroDetailsSpellsPanel spellsPanel;
        private XQConsts.HeroesModes mode;
        private List<Hero> heroes;
        private ConfirmDialog confirmSpellDlg;
        private GameCardSpell confirmingSpell;

        public override void Start()
        {
            base.Start();
            this.InitUIWindow();
        }

        public override void ButtonBackClicked()
        {
            try
            {
                // In a game, this scene object is destroyed and GameScene is reactivated, its
                // music resumed and it is notified; no save is made on this path.
                if (this.mode == XQConsts.HeroesModes.Game)
                {
                    UnityEngine.Object.Destroy(base.gameObject);
                    GameScene.Instance.SetActive(true);
                    GameScene.Instance.ResumeGameMusic();
                    GameScene.Instance.HandleHeroesManagementClosed();
                }
                else
                {
                    // Back is ignored while any detail panel has a dialog open.
                    if ((this.statsPanel.detailsPanel != null) && this.statsPanel.detailsPanel.IsDialogOpen())
                    {
                        return;
                    }
                    if ((this.equipPanel != null) && this.equipPanel.IsDialogOpen())
                    {
                        return;
                    }
                    if ((this.spellsPanel != null) && this.spellsPanel.IsDialogOpen())
                    {
                        return;
                    }
                    this.SaveData();
                    base.ButtonBackClicked();
                    // Sets the shared flag that marks the Escape key as consumed, after saving and
                    // base navigation.
                    InputContext.IsEscKeyConsumed = true;
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }

        private void InitUIWindow()
        {
            this.mode = XQContext.HeroesManagementMode;
            string selectedCharId = XQContext.HeroesManagementCharId;
            // The id is cleared once read, so it applies to this opening only.
            XQContext.HeroesManagementCharId = null;
            this.heroesListPanel.CharsListCharClicked += new CharsListPanel.CharsListCharClickedDelegate(this.ListPanel_CharsListCharClicked);
            this.heroesListPanel.SetMode(CharsListPanel.CharsListPanelUIModes.HeroesManagement);
            // A new list is filled, so the context's own hero collection is not handed to the list
            // panel.
            this.heroes = new List<Hero>();
            if (this.mode == XQConsts.HeroesModes.Game)
            {
                this.heroes.AddRange(XQContext.Slot.QuestStatus.PlayingDungeonStatus.Heroes);
            }
            else
            {
                this.heroes.AddRange(XQContext.Slot.QuestStatus.Heroes);
            }
            this.heroesListPanel.SetChars(this.heroes);
            this.heroesListPanel.SelectCharById(selectedCharId);
            this.CheckGameHelp(0.6f, new string[] { "heromanagement" });
        }

        private void ListPanel_CharsListCharClicked(LevelCharacter character)
        {
            this.RefreshData(character);
        }

        public void RefreshData(LevelCharacter character)
        {
            // The character must be a Hero; any other LevelCharacter throws InvalidCastException
            // here, and this method does not catch it.
            Hero currentHero = (Hero) character;
            this.statsPanel.SetCurrentHero(currentHero, this.mode);
            this.equipPanel.SetCurrentHero(this, currentHero, this.mode);
            this.spellsPanel.SetCurrentHero(currentHero, this.mode);
        }

        private void SaveData()
        {
            try
            {
                // Saving happens outside a game (the quest hub); in a game the data belongs to the
                // running dungeon.
                if (this.mode != XQConsts.HeroesModes.Game)
                {
                    XQContext.SaveCurrentSlot();
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception, null, true);
            }
        }
    }
}
