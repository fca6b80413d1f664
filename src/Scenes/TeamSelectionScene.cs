/*
 * Lets the player build a team of heroes before a quest starts, then creates and saves a new game
 * slot from that team. One details panel is created for each hero; its select and deselect events
 * both go to a single handler that toggles the hero in an ordered selection list, capped at the
 * quest's team size. Every change refreshes the Continue button, the leaderboard bonus text and a
 * row of icons for the chosen heroes. Heroes with free spell categories open a dialog for choosing
 * them as they are selected.
 */
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Panels;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Scenes
{
    public class TeamSelectionScene : BaseUIScene
    {
        // UI
        public Text txtHeroesCount;
        public Button BtnContinue;
        public GameObject GridHeroes;
        public GameObject HeroDetailsPrefab;

        //
        private List<Hero> heroes;
        /// <summary>
        /// Heroes in the order they were picked; this order drives the icon row and is passed to
        /// the new game slot.
        /// </summary>
        private List<Hero> selectedHeroes;
        private List<HeroDetailsPanel> detailsPanels;
        /// <summary>
        /// Upper limit of heroes that can be selected; it also feeds the leaderboard bonus.
        /// </summary>
        private int questHeroesCount;
        public CharIconDatabase iconsDb;

        private EditorQuestInfo questInfo;
        private bool hasLeaderboards;
        /// <summary>
        /// Chooses whether the title shows a range ("1-N") or a fixed count.
        /// </summary>
        private bool isFreeHeroesCount;

        public Transform leaderboardBar;
        public Text txtLeaderboardBonus;
        public Text txtLeaderboardInfo;

        public SpellsCategoriesSelectionWindow spellsSelectionDlg;
        public List<HeroIconPanel> selectedIcons;

        public override void Start()
        {
            base.Start();
            InitUIWindow();
        }

        public override void ButtonBackClicked()
        {
            // Back is ignored while the spell category dialog is open, so the selection cannot be
            // left half done.
            if (spellsSelectionDlg != null && spellsSelectionDlg.IsOpen)
                return;

            base.ButtonBackClicked();
            InputContext.IsEscKeyConsumed = true;
        }

        private void InitUIWindow()
        {
            try
            {
                // Heroes must be loaded before the panels are built and before the
                // selection-dependent UI is refreshed.
                LoadHeroes();
                InitHeroesList();
                EnableContinue();
                UpdateSelectedHeroesIcons();

                InitLeaderboard();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void InitLeaderboard()
        {
            try
            {
                SetActive(leaderboardBar, hasLeaderboards);
                SetActive(txtLeaderboardInfo, hasLeaderboards);

                if (txtLeaderboardBonus != null)
                    txtLeaderboardBonus.text = string.Empty;

                if (txtLeaderboardInfo != null)
                    txtLeaderboardInfo.text = XRes.GetString("leaderboardBonusInfo");
            }
            catch (Exception ex)
            {
                // A failure here is only logged at debug level and does not go to HandleException,
                // so the rest of the window stays usable.
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        // Load heroes
        private void LoadHeroes()
        {
            questInfo = XQContext.TmpQuest.QuestInfo;

            // Set to true unconditionally here, so the title always shows a range.
            isFreeHeroesCount = true;

            hasLeaderboards = XQContext.TmpQuest.HasLeaderboard;
            heroes = XQContext.GetAllHeroes();
            heroes.Sort();
            questHeroesCount = questInfo.SuggestedTeamSize;

            // A suggested size of 0 falls back to 4; with SuggestedTeamSize 3 the title gets
            // "1-3", with 0 it gets "1-4".
            if (questHeroesCount == 0)
                questHeroesCount = 4;

            selectedHeroes = new List<Hero>();

            if (txtHeroesCount != null)
            {
                if (isFreeHeroesCount)
                    txtHeroesCount.text = XQHelper.FormatString(XRes.GetString("teamSelectionTitle"), "1-" + questHeroesCount);
                else
                    txtHeroesCount.text = XQHelper.FormatString(XRes.GetString("teamSelectionTitle"), questHeroesCount);
            }
        }

        // Hero list
        private void InitHeroesList()
        {
            // Old panels are removed first, so rebuilding does not duplicate heroes.
            GridHeroes.transform.DestroyChildren();

            // Fix horizontal alignment
            var glg = GridHeroes.GetComponent<GridLayoutGroup>();
            if (glg != null)
            {
                int rtWidth = 1280; // RT_WIDTH
                // Centres a cell in a 1280-wide area: with a 200-wide cell, padding is 640 - 100 =
                // 540 on each side; the result is cast to int.
                int paddingX = (int)(rtWidth / 2 - glg.cellSize.x / 2);

                glg.padding = new RectOffset(paddingX, paddingX, 0, 0);
            }

            detailsPanels = new List<HeroDetailsPanel>();

            for (int i = 0; i < heroes.Count; i++)
            {
                var element = heroes[i];
                var go = Instantiate(HeroDetailsPrefab).GetComponent<HeroDetailsPanel>();

                go.SetCurrentCharacter(heroes[i], XQConsts.HeroesModes.TeamSelection);
                go.OnSelectHeroClicked += HeroDetails_OnSelectHeroClicked;
                // Deselect uses the same handler, which toggles based on hero.IsSelected instead
                // of on which event fired.
                go.OnDeselectHeroClicked += HeroDetails_OnSelectHeroClicked;

                go.transform.SetParent(GridHeroes.transform);
                // Scale is reset to 1 after reparenting under the grid.
                go.transform.localScale = new Vector3(1, 1, 1);

                detailsPanels.Add(go);
            }
        }

        // Continue
        private void EnableContinue()
        {
            // Continue is hidden until at least one hero is chosen, so a slot is never created
            // with an empty team.
            BtnContinue.gameObject.SetActive(selectedHeroes.Count > 0);

            if (hasLeaderboards)
                UpdateLeaderboardBonus();
        }

        public void ButtonContinueClicked()
        {
            try
            {
                XQContext.CreateNewGameSlot(XQContext.TmpGameMode, XQContext.TmpQuest, selectedHeroes);
                XQContext.SaveCurrentSlot();

                // The temporary quest and mode are cleared only after the slot has been created
                // and saved from them.
                XQContext.TmpQuest = null;
                XQContext.TmpGameMode = XQConsts.GameModes.None;

                // QuestListScene is removed from the scene stack before moving to the hub.
                RemoveScenesFromStack("QuestListScene");

                NavigateTo("QuestHubScene", false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void UpdateLeaderboardBonus()
        {
            try
            {
                if (hasLeaderboards && txtLeaderboardBonus != null)
                {
                    if (selectedHeroes.Count > 0)
                    {
                        // The bonus is a fraction: 0.15 shows "+15%", -0.1 shows "-10%", and 0
                        // shows "0%" with no sign.
                        float bonus = QuestsHelper.GetLeaderboardBonus(selectedHeroes.Count, questHeroesCount);
                        txtLeaderboardBonus.text = XRes.GetString("leaderboardBonusScore") + ": " +
                             (bonus > 0 ? "+" : string.Empty) + (bonus * 100).ToString("0") + "%";
                    }
                    else
                        txtLeaderboardBonus.text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error update leaderboard: " + ex);
            }
        }

        // Heroes panel

        private void HeroDetails_OnSelectHeroClicked(HeroDetailsPanel panel, Hero hero)
        {
            try
            {
                // Clicks that arrive during a scene transition are ignored.
                if (!isInTransition)
                {
                    if (hero.IsSelected)
                    {
                        selectedHeroes.Remove(hero);
                        hero.IsSelected = false;
                    }
                    else
                    {
                        // When the team is full, selecting another hero does nothing; a hero must
                        // be deselected first.
                        if (selectedHeroes.Count < questHeroesCount)
                        {
                            selectedHeroes.Add(hero);
                            hero.IsSelected = true;

                            if (hero.FreeSpellCategories > 0)
                            {
                                // The hero's earlier categories are cleared before the dialog
                                // opens. The hero is already in selectedHeroes, but its empty list
                                // adds nothing, so the dialog receives only categories taken by
                                // the other selected heroes.
                                hero.SpellsCategories = new List<XQConsts.SpellCategories>();
                                spellsSelectionDlg.ShowSpellSelection(hero, GetSelectedSpellCategories(), hero.FreeSpellCategories);
                            }
                        }
                    }
                    // The panel's button is refreshed even when the selection was refused.
                    panel.EnableSelectButton();

                    EnableContinue();
                    UpdateSelectedHeroesIcons();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private List<XQConsts.SpellCategories> GetSelectedSpellCategories()
        {
            // Concatenates every selected hero's categories; duplicates are kept and heroes with a
            // null list are skipped.
            List<XQConsts.SpellCategories> list = new List<XQConsts.SpellCategories>();
            foreach (var hero in selectedHeroes)
            {
                if (hero.SpellsCategories != null)
                    list.AddRange(hero.SpellsCategories);
            }

            return list;
        }

        // Selected heroes icons
        private void UpdateSelectedHeroesIcons()
        {
            try
            {
                // Fills icon slots in selection order; if more heroes are selected than there are
                // slots, the extra heroes get no icon.
                for (int i = 0; i < selectedHeroes.Count; i++)
                {
                    if (i < selectedIcons.Count)
                    {
                        selectedIcons[i].SetMode(HeroIconPanel.CharIconPanelModes.TeamSelection);
                        selectedIcons[i].SetCharacter(iconsDb, selectedHeroes[i]);
                        selectedIcons[i].gameObject.SetActive(true);
                    }
                }
                // Slots beyond the selection count are hidden, so a slot left over from a
                // deselected hero is cleared.
                for (int i = selectedHeroes.Count; i < selectedIcons.Count; i++)
                {
                    selectedIcons[i].gameObject.SetActive(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

    }
}
