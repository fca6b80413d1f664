/*
 * Drives the in-game action bar. It shows or hides the inventory, search, end-turn, pause,
 * follow-hero and spell buttons for the selected hero and target, and turns button taps into
 * events that other code subscribes to. One live instance is published through the static Instance
 * field between Awake and OnDestroy. Button visibility is decided in UpdateEnabledActions, which
 * combines whether the game is playing, whether it is the player's turn, and the state of
 * SelectedChar1. SetCharacter1, SetCharacter2, the IsPlayerTurn setter and the public Update
 * methods refresh the bar after game state changes.
 */
using Assets.Scripts.Domain.Database;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GameActionBarPanel : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and reset to null in OnDestroy, so it is null before the panel wakes and
        /// after it is destroyed.
        /// </summary>
        public static GameActionBarPanel Instance;
        /// <summary>
        /// Raised by SpellButtonClicked with the slot's spell, and only once SelectedChar1 can cast
        /// that spell.
        /// </summary>
        public delegate void SpellTappedDelegate(GameCardSpell spell);
        public event SpellTappedDelegate SpellTapped;
        public delegate void SearchTappedDelegate();
        public event SearchTappedDelegate SearchTapped;
        public delegate void EndTurnTappedDelegate();
        public event EndTurnTappedDelegate EndTurnTapped;
        public delegate void InventoryTappedDelegate();
        public event InventoryTappedDelegate InventoryTapped;
        public delegate void PauseTappedDelegate();
        public event PauseTappedDelegate PauseTapped;

        private const int SPELLS_COUNT = 9;
        private const int TAG_SPELLS_ICON = 500;
        private const int TAG_SPELLS_DISABLED = 501;
        private const int TAG_SPELLS_MAGIC_COST = 502;
        /// <summary>
        /// The character the action buttons and spell slots act for; it is set through
        /// SetCharacter1.
        /// </summary>
        public LevelCharacter SelectedChar1;
        /// <summary>
        /// The target shown in the enemy info panel; it is set through SetCharacter2.
        /// </summary>
        public LevelCharacter SelectedChar2;

        /// <summary>
        /// Spells loaded into the slots by UpdateCharacterSpells; it is an empty list when no
        /// character is selected.
        /// </summary>
        private List<GameCardSpell> currentSpells;
        public CharIconDatabase heroIconsDb;
        public SpellsDatabase spellsDb;

        public Button btnPauseGame;
        public Button btnInventory;
        public Button btnSearch;
        public Button btnEndTurn;
        public Button btnFollowHero;
        public Button btnFollowHeroDisabled;
        public CharsListPanel heroesListPanel;
        public EnemyInfoPanel enemyInfoPanel;
        public GameObject spellsPanel;
        public List<GameSpellSlotPanel> spellsSlots;
        public Text txtInventoryCount;
        public GameObject turnCountPanel;
        public Text txtTurnsCount;

        /// <summary>
        /// Toggled by the two follow-hero buttons; during the player's turn exactly one of those
        /// buttons is shown.
        /// </summary>
        public bool IsFollowHeroEnabled;
        private bool _isPlayerTurn;

        private void Awake()
        {
            GameActionBarPanel.Instance = this;
            this.InitGUI();
        }

        private void OnDestroy()
        {
            GameActionBarPanel.Instance = null;
        }

        /// <summary>
        /// This property is write-only. Each assignment refreshes every action button, so callers
        /// need no separate update call.
        /// </summary>
        public bool IsPlayerTurn
        {
            set
            {
                this._isPlayerTurn = value;
                this.UpdateEnabledActions();
            }
        }

        private bool IsPlaying
        {
            get
            {
                return GameScene.Instance.IsGamePlaying();
            }
        }

        /// <summary>
        /// Starts with the enemy panel and all spell slots hidden. Instance is assigned before this
        /// runs, and exceptions here are logged rather than thrown, so the singleton stays set even
        /// if this setup fails.
        /// </summary>
        private void InitGUI()
        {
            try
            {
                this.enemyInfoPanel.gameObject.SetActive(false);
                this.enemyInfoPanel.CharIconEffectClicked += EnemyInfoPanel_CharIconEffectClicked;
                foreach (GameSpellSlotPanel item in this.spellsSlots)
                {
                    item.gameObject.SetActive(false);
                }
                this.UpdateFollowHeroIcon();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Only spell cards react: clicking an enemy's spell effect icon opens that spell's dialog.
        /// Other card types and null arguments are ignored, and errors are logged at debug level.
        /// </summary>
        private void EnemyInfoPanel_CharIconEffectClicked(int charIdx, LevelCharacter character, bool isSpell, Domain.Cards.GameCard card, int cardIdx)
        {
            try
            {
                if (character != null && card != null)
                {
                    if (card is GameCardSpell)
                    {
                        GameScene.Instance.OpenEnemySpellDialog((GameCardSpell)card, false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Errro: " + ex);
            }
        }

        /// <summary>
        /// buttonIdx indexes spellsSlots, and an out-of-range index throws inside the try and is
        /// only logged. The tap is dropped when nobody listens, no character is selected, the slot
        /// is empty, or SelectedChar1 cannot cast the spell.
        /// </summary>
        public void SpellButtonClicked(int buttonIdx)
        {
            try
            {
                if (this.SpellTapped != null && this.SelectedChar1 != null && this.spellsSlots[buttonIdx].Spell != null)
                {
                    GameCardSpell spell = this.spellsSlots[buttonIdx].Spell;
                    if (spell.IsCastableInGame(this.SelectedChar1))
                    {
                        this.SpellTapped.Invoke(spell);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        public void ButtonEndTurnClicked()
        {
            if (this.EndTurnTapped != null)
            {
                this.EndTurnTapped.Invoke();
            }
        }

        /// <summary>
        /// Unlike end turn and pause, search and inventory taps are ignored while no character is
        /// selected.
        /// </summary>
        public void ButtonSearchClicked()
        {
            if (this.SearchTapped != null && this.SelectedChar1 != null)
            {
                this.SearchTapped.Invoke();
            }
        }

        public void ButtonInventoryClicked()
        {
            if (this.InventoryTapped != null && this.SelectedChar1 != null)
            {
                this.InventoryTapped.Invoke();
            }
        }

        public void ButtonPauseClicked()
        {
            if (this.PauseTapped != null)
            {
                this.PauseTapped.Invoke();
            }
        }

        /// <summary>
        /// The visible button reflects the current state, so tapping it switches to the other state
        /// and swaps which button is shown.
        /// </summary>
        public void ButtonFollowHeroClicked()
        {
            this.IsFollowHeroEnabled = false;
            this.UpdateFollowHeroIcon();
        }

        public void ButtonFollowHeroDisabledClicked()
        {
            this.IsFollowHeroEnabled = true;
            this.UpdateFollowHeroIcon();
        }

        /// <summary>
        /// Refreshes the heroes list, the spell slots and all action buttons for the new character.
        /// </summary>
        public void SetCharacter1(LevelCharacter character)
        {
            this.SelectedChar1 = character;
            this.UpdateCurrentCharacters(true, false);
        }

        /// <summary>
        /// Only the enemy info panel is refreshed; the panel is hidden when character is null.
        /// </summary>
        public void SetCharacter2(LevelCharacter character)
        {
            this.SelectedChar2 = character;
            this.UpdateCurrentCharacters(false, true);
        }

        private bool IsPauseEnabled()
        {
            if (!this.IsPlaying)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires a playing game, the player's turn, and a selected hero in normal status that is
        /// not transformed.
        /// </summary>
        private bool IsInventoryVisible()
        {
            if (this.IsPlaying && this._isPlayerTurn && this.SelectedChar1 != null && this.SelectedChar1.IsHero && this.SelectedChar1.Status == XQConsts.CharStatuses.Normal && !this.SelectedChar1.IsTransformed)
            {
                return true;
            }
            return false;
        }

        private bool IsEndTurnVisible()
        {
            if (this.IsPlaying && this._isPlayerTurn)
            {
                return true;
            }
            return false;
        }

        private bool IsCastSpellVisible()
        {
            // Also requires remaining attack or search actions and at least one castable spell.
            // IsTransformed is not checked here, unlike the inventory and search checks.
            if (this.IsPlaying && this._isPlayerTurn && this.SelectedChar1 != null && this.SelectedChar1.IsHero && this.SelectedChar1.Status == XQConsts.CharStatuses.Normal && this.SelectedChar1.HasAttackOrSearchActions() && this.SelectedChar1.HasCastableSpells(false))
            {
                return true;
            }
            return false;
        }

        private bool IsSearchVisible()
        {
            // Besides the hero checks, the level must allow this hero to search, and the hero must
            // still have attack or search actions.
            if (this.IsPlaying && this._isPlayerTurn && this.SelectedChar1 != null && this.SelectedChar1.IsHero && this.SelectedChar1.Status == XQConsts.CharStatuses.Normal && !this.SelectedChar1.IsTransformed && GameScene.Instance.level.IsSearchSecretsOrTreasuresAllowed(this.SelectedChar1) && this.SelectedChar1.HasAttackOrSearchActions())
            {
                return true;
            }
            return false;
        }

        public void UpdateCharsStats()
        {
            this.UpdateCurrentCharacters(true, true);
        }

        public void UpdateCharsActions()
        {
            if (this.heroesListPanel != null)
            {
                this.heroesListPanel.UpdateCharsActions();
            }
        }

        /// <summary>
        /// When isMonster is false, the heroes list stats are refreshed; when true, the enemy panel
        /// is redrawn for SelectedChar2.
        /// </summary>
        public void UpdateCharsStatsOnly(bool isMonster)
        {
            if (!isMonster)
            {
                this.heroesListPanel.UpdateCharsStats();
            }
            else
            {
                this.UpdateCharacterIcon(this.enemyInfoPanel, this.SelectedChar2);
            }
        }

        /// <summary>
        /// For the first character the order is list selection and stats, then slot contents, then
        /// button visibility, which reads SelectedChar1's castable spells again.
        /// </summary>
        private void UpdateCurrentCharacters(bool updateChar1, bool updateChar2)
        {
            if (updateChar1)
            {
                this.heroesListPanel.SetSelectedChar(this.SelectedChar1);
                this.heroesListPanel.UpdateCharsStats();
                this.UpdateCharacterSpells();
                this.UpdateEnabledActions();
            }
            if (updateChar2)
            {
                this.UpdateCharacterIcon(this.enemyInfoPanel, this.SelectedChar2);
            }
        }

        /// <summary>
        /// Fills the panel only for a non-null character and shows it only then, so a null target
        /// hides the panel but keeps its last contents.
        /// </summary>
        private void UpdateCharacterIcon(EnemyInfoPanel charPanel, LevelCharacter character)
        {
            if (character != null)
            {
                charPanel.SetCharacter(this.heroIconsDb, 0, character);
            }
            charPanel.gameObject.SetActive(character != null);
        }

        private void UpdateCharacterIcon(HeroIconPanel charPanel, LevelCharacter character)
        {
            if (character != null)
            {
                charPanel.SetCharacter(this.heroIconsDb, character);
            }
            charPanel.gameObject.SetActive(character != null);
        }

        /// <summary>
        /// Every slot is cleared first, so slots past the new spell count lose old spells; then the
        /// first min(count, 9) slots are filled. spellsSlots needs at least nine entries or
        /// indexing throws. Example: with four castable spells, slots 0 to 3 get spells and slots 4
        /// to 8 stay empty.
        /// </summary>
        private void UpdateCharacterSpells()
        {
            this.currentSpells = new List<GameCardSpell>();
            if (this.SelectedChar1 != null)
            {
                this.currentSpells = this.SelectedChar1.GetCastableSpells(false);
            }
            for (int i = 0; i < 9; i++)
            {
                this.spellsSlots[i].SetSpell(this.spellsDb, null);
                if (i < this.currentSpells.Count)
                {
                    GameCardSpell gameCardSpell = this.currentSpells[i];
                    this.spellsSlots[i].SetSpell(this.spellsDb, gameCardSpell);
                }
            }
        }

        /// <summary>
        /// Each button's enabled flag is set from its visibility check, and its GameObject's active
        /// state then copies that flag, so a hidden button is also disabled.
        /// </summary>
        public void UpdateEnabledActions()
        {
            this.btnInventory.enabled = this.IsInventoryVisible();
            this.btnSearch.enabled = this.IsSearchVisible();
            this.btnEndTurn.enabled = this.IsEndTurnVisible();
            this.UpdateFollowHeroIcon();
            this.btnInventory.gameObject.SetActive(this.btnInventory.enabled);
            this.btnSearch.gameObject.SetActive(this.btnSearch.enabled);
            this.btnEndTurn.gameObject.SetActive(this.btnEndTurn.enabled);
            this.btnPauseGame.gameObject.SetActive(this.IsPauseEnabled());
            // Shows the item count against capacity, in red once the bag is full and in white
            // otherwise; for example, 3 items with capacity 3 shows "3/3" in red. The button stays
            // visible but cannot be pressed while the hero carries no items.
            if (this.btnInventory.enabled)
            {
                int currentMaxItemsCount = this.SelectedChar1.GetCurrentMaxItemsCount();
                int count = this.SelectedChar1.Items.Count;
                this.txtInventoryCount.text = count + "/" + currentMaxItemsCount;
                if (count >= currentMaxItemsCount)
                {
                    this.txtInventoryCount.color = new Color(1f, 0f, 0f, 0.85f);
                }
                else
                {
                    this.txtInventoryCount.color = new Color(1f, 1f, 1f, 0.85f);
                }
                if (count > 0)
                {
                    this.btnInventory.interactable = true;
                }
                else
                {
                    this.btnInventory.interactable = false;
                }
            }
            // This only toggles slot visibility; the spells inside the slots come from
            // UpdateCharacterSpells. Slot i is shown when i is below the castable count, and the
            // whole spell panel is hidden when no spell is castable.
            if (this.IsCastSpellVisible())
            {
                List<GameCardSpell> castableSpells = this.SelectedChar1.GetCastableSpells(false);
                for (int i = 0; i < this.spellsSlots.Count; i++)
                {
                    GameSpellSlotPanel gameSpellSlotPanel = this.spellsSlots[i];
                    if (i < castableSpells.Count)
                    {
                        this.spellsSlots[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        this.spellsSlots[i].gameObject.SetActive(false);
                    }
                }
                this.spellsPanel.gameObject.SetActive(castableSpells.Count > 0);
            }
            else
            {
                foreach (GameSpellSlotPanel item in this.spellsSlots)
                {
                    item.gameObject.SetActive(false);
                }
                this.spellsPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the turns left, never below zero, and turns red at five or fewer. Example: with a
        /// limit of 20, turn 16 shows "4" in red and turn 25 shows "0". The panel is activated on
        /// every call.
        /// </summary>
        public void UpdateTurnsLimit(int currentTurn, int turnLimit)
        {
            try
            {
                int value = Math.Max(0, turnLimit - currentTurn);
                this.turnCountPanel.gameObject.SetActive(true);
                this.txtTurnsCount.text = value.ToString();
                if (value <= 5)
                {
                    this.txtTurnsCount.color = new Color(1f, 0f, 0f, 0.85f);
                }
                else
                {
                    this.txtTurnsCount.color = new Color(1f, 1f, 1f, 0.85f);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Outside a playing game or the player's turn, both follow-hero buttons are hidden;
        /// otherwise IsFollowHeroEnabled decides which one shows.
        /// </summary>
        private void UpdateFollowHeroIcon()
        {
            try
            {
                if (this.IsPlaying && this._isPlayerTurn)
                {
                    this.btnFollowHero.gameObject.SetActive(this.IsFollowHeroEnabled);
                    this.btnFollowHeroDisabled.gameObject.SetActive(!this.IsFollowHeroEnabled);
                }
                else
                {
                    this.btnFollowHero.gameObject.SetActive(false);
                    this.btnFollowHeroDisabled.gameObject.SetActive(false);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogException(e);
            }
        }
    }
}
