using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenvodor.XQuest1;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Achievements;
using Zenvodor.XQuest1.Engine.Handlers;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Items.Dice;
using Zenvodor.XQuest1.Items.Music;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Scenes;

/// <summary>
/// The scene that runs a dungeon: it builds the level from the slot (a new dungeon or a saved
/// one), keeps whose turn it is, turns the player's taps and the action bar's buttons into the
/// heroes' moves, attacks, spells, searches, disarms and item uses, drives the enemies' turn
/// together with Level and AIEngine, and ends the dungeon with its completed or failed window.
/// Loaded by LoadingGameScene as the scene "GameScene".
/// </summary>
public class GameScene : BaseUIScene, ISceneBuiltHandler
{
    /// <summary>
    /// The running game scene (set in Awake, cleared in OnDestroy).
    /// </summary>
    public static GameScene Instance;

    /// <summary>
    /// The dungeon: squares, characters and the rules of movement and sight.
    /// </summary>
    public Level level;

    /// <summary>
    /// The bar of the selected hero: heroes list, enemy info, spells and the action buttons.
    /// </summary>
    public GameActionBarPanel actionBarPanel;

    /// <summary>
    /// The inventory of a hero (use, drop and pass items).
    /// </summary>
    public GameInventoryPanel inventoryPanel;

    /// <summary>
    /// The card of an item or equipment just found.
    /// </summary>
    public ItemDetailsPanel itemDetailsPanel;

    /// <summary>
    /// The card of a spell: a hero's spell to cast, an enemy's spell, or an active effect.
    /// </summary>
    public SpellDetailsPanel spellDetailsPanel;

    /// <summary>
    /// The dice of an attack, a spell or a disarm.
    /// </summary>
    public DicePanel dicePanel;

    /// <summary>
    /// The heroes' movement dice at the start of their turn.
    /// </summary>
    public MovementDicePanel movementDicePanel;

    /// <summary>
    /// Short messages.
    /// </summary>
    public GameToastPanel toastPanel;

    /// <summary>
    /// The messages of the dungeon's events (boss, special item).
    /// </summary>
    public GameEventTextPanel eventTextPanel;

    /// <summary>
    /// The title and objective shown as the dungeon starts.
    /// </summary>
    public GameStartPanel gameStartPanel;

    /// <summary>
    /// The pause menu.
    /// </summary>
    public GamePausedDialog pausedDialog;

    /// <summary>
    /// The summary of a completed dungeon.
    /// </summary>
    public LevelEndWindow levelEndWindow;

    /// <summary>
    /// The window of a failed dungeon.
    /// </summary>
    public LevelGameOverWindow levelGameOverWindow;

    /// <summary>
    /// The settings, opened from the pause menu.
    /// </summary>
    public SettingsDialog settingsDialog;

    /// <summary>
    /// The heroes screen opened over the game (an object carrying HeroesManagementScene).
    /// </summary>
    public GameObject heroesManagementPrefab;

    /// <summary>
    /// The floating texts over the characters (damage, gold, effects).
    /// </summary>
    public bl_HUDText HudText;

    /// <summary>
    /// The shared source of the characters' steps.
    /// </summary>
    public AudioSource StepsAudio;

    /// <summary>
    /// The shared source of the one-shot sounds (spells, attacks, searches).
    /// </summary>
    public AudioSource SpellsAudio;

    /// <summary>
    /// The models, materials and sounds of the dungeon.
    /// </summary>
    public LevelPrefabs levelPrefabs;

    /// <summary>
    /// The particle effects of the dungeon.
    /// </summary>
    public ParticlesPrefabs particlesPrefabs;

    /// <summary>
    /// The game's own music (the menus' music manager is faded out).
    /// </summary>
    public MusicPlayer musicPlayer;

    private const string GAME_MUSIC = "game-dungeon";
    private const float GAME_MUSIC_VOLUME = 0.8f;
    private const float SFX_VOLUME = 0.95f;
    private const int SPELL_SLOTS_COUNT = 9;
    private const int DICE_PER_ROW = 5;
    private const int HEROES_PANELS_COUNT = 4;
    private const float START_HELP_DELAY_SEC = 2.5f;
    private const float HELP_DELAY_SEC = 0.6f;
    private const float LEVEL_END_DELAY_SEC = 2.2f;
    private const float LEVEL_FAILED_DELAY_SEC = 3f;
    private const float CPU_NEXT_ACTION_SEC = 0.1f;
    private const float TOAST_TIME_SEC = 2.5f;

    /// <summary>
    /// True during the heroes' turn, false during the enemies' turn.
    /// </summary>
    private bool isPlayerTurn;

    /// <summary>
    /// True once the dungeon is set up (its first turn is about to begin).
    /// </summary>
    private bool isStarted;

    /// <summary>
    /// True once the dungeon is completed or failed.
    /// </summary>
    private bool isGameEnded;

    /// <summary>
    /// True while the pause menu, the settings or the heroes screen is open.
    /// </summary>
    private bool isPaused;

    /// <summary>
    /// True while an event message that stops the game (a boss appearing) is shown.
    /// </summary>
    private bool isEventShowing;

    private readonly Queue<KeyValuePair<LevelCharacter, string>> eventTexts = new Queue<KeyValuePair<LevelCharacter, string>>();

    /// <summary>
    /// The spell of the selected hero waiting for its target.
    /// </summary>
    private GameCardSpell pendingSpell;

    /// <summary>
    /// The item waiting for the hero it is passed to, and its giver.
    /// </summary>
    private GameCardItem pendingItem;
    private Hero pendingItemGiver;

    /// <summary>
    /// True while the selected hero's highlights offer a search or a disarm.
    /// </summary>
    private bool hasSearchOrDisarmHighlight;

    /// <summary>
    /// The hero (or hero creature) selected for the player's actions.
    /// </summary>
    public LevelCharacter SelectedHero { get; private set; }

    /// <summary>
    /// The character whose steps StepsAudio plays (null when none).
    /// </summary>
    public string StepsAudioCharId { get; set; }

    private DungeonStatus Dungeon
    {
        get { return XQContext.Slot.LevelStatus; }
    }

    #region Unity Functions

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // The achievement stats gathered in the dungeon are kept however the game is left (a
        // completed dungeon saves them too).
        AchievementContext.SaveStats();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Lays out the parts of the scene that are lists or hidden at start (the scene's data): the
    /// action bar's spell slots, the dice of the dice panels, a dice panel per hero, the heroes'
    /// panels of the end window, and the detail cards working as windows.
    /// </summary>
    void ISceneBuiltHandler.OnSceneBuilt()
    {
        FillSceneList(actionBarPanel.spellsSlots, SPELL_SLOTS_COUNT, actionBarPanel.spellsPanel.transform, "SpellSlot");
        FillDiceRows(dicePanel);
        FillSceneList(movementDicePanel.DicePanels, HEROES_PANELS_COUNT, movementDicePanel.transform, "HeroDicePanel");
        movementDicePanel.DicePanels.ForEach(FillDiceRows);
        FillSceneList(levelEndWindow.HeroPanels, HEROES_PANELS_COUNT, levelEndWindow.transform, "HeroPanel");

        itemDetailsPanel.IsWindow = true;
        spellDetailsPanel.IsWindow = true;

        dicePanel.gameObject.SetActive(false);
        movementDicePanel.gameObject.SetActive(false);
        eventTextPanel.gameObject.SetActive(false);
        helpPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets up the dungeon (new or saved), the panels and the music, then begins the turn the
    /// dungeon is at.
    /// </summary>
    public override void Start()
    {
        base.Start();

        try
        {
            MusicFadeOut();
            InitPanels();
            InitDungeon();
            PlayGameMusic();
            isStarted = true;

            if (Dungeon.Level != null && Dungeon.GameStatus == XQConsts.GameStatuses.CpuTurn)
            {
                StartCpuTurn(true);
            }
            else
            {
                StartPlayerTurn(Dungeon.Level != null);
            }

            CheckGameHelp(START_HELP_DELAY_SEC, "gamestart", "gamecommands", "gamedice");
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// The back key opens the pause menu while the game is playing and no window is open.
    /// </summary>
    public override void ButtonBackClicked()
    {
        if (!IsGamePlaying() || IsAnyWindowOpen())
        {
            return;
        }

        PauseGame();
    }

    #endregion

    #region Start-up

    private void InitPanels()
    {
        actionBarPanel.SpellTapped += ActionBar_SpellTapped;
        actionBarPanel.SearchTapped += ActionBar_SearchTapped;
        actionBarPanel.EndTurnTapped += ActionBar_EndTurnTapped;
        actionBarPanel.InventoryTapped += ActionBar_InventoryTapped;
        actionBarPanel.PauseTapped += ActionBar_PauseTapped;
        actionBarPanel.heroesListPanel.SetMode(CharsListPanel.CharsListPanelUIModes.Game);
        actionBarPanel.heroesListPanel.CharsListCharClicked += HeroesList_CharClicked;

        spellDetailsPanel.ButtonCastClicked += SpellDetails_ButtonCastClicked;
        eventTextPanel.ShowTextCompleted = ShowNextEventText;
        settingsDialog.SettingsDialogClosed += SettingsDialog_Closed;

        pausedDialog.onTransitionComplete.AddListener(PausedDialog_TransitionCompleted);
        levelEndWindow.onTransitionComplete.AddListener(LevelEndWindow_TransitionCompleted);
        levelGameOverWindow.onTransitionComplete.AddListener(LevelGameOverWindow_TransitionCompleted);
        inventoryPanel.onTransitionComplete.AddListener(Window_TransitionCompleted);
        itemDetailsPanel.onTransitionComplete.AddListener(Window_TransitionCompleted);
        spellDetailsPanel.onTransitionComplete.AddListener(Window_TransitionCompleted);
    }

    /// <summary>
    /// A new dungeon gets its status and a generated or loaded level; a saved one is rebuilt from
    /// the slot.
    /// </summary>
    private void InitDungeon()
    {
        CameraEngine.InitializeForGame();

        if (Dungeon == null)
        {
            XQContext.CreateNewDungeonStatus(XQContext.Slot.QuestStatus.GetNextDungeonNumber());
        }

        if (Dungeon.Level == null)
        {
            level.InitNewGame();
        }
        else
        {
            level.LoadFromSavedStatus(Dungeon.Level);
            level.InitSavedGame();
        }

        UpdateHeroesList();
        ShowStartPanel();
    }

    private void ShowStartPanel()
    {
        string title = null;
        string objective = null;

        EditorLevelInfo levelInfo = XQContext.Slot.LevelInfo;
        EditorQuestTranslatedData levelTexts = levelInfo != null ? levelInfo.GetCurrentTranslatedData() : null;
        if (levelTexts != null)
        {
            QuestsHelper.PrepareQuestTexts(levelTexts);
            title = levelTexts.Title;
            objective = levelTexts.Description;
        }

        if (string.IsNullOrEmpty(title) && XQContext.Slot.QuestInfo != null)
        {
            EditorQuestTranslatedData questTexts = XQContext.Slot.QuestInfo.GetCurrentTranslatedData();
            if (questTexts != null)
            {
                title = questTexts.Title;
            }
        }

        gameStartPanel.SetTitle(title ?? string.Empty);
        gameStartPanel.SetObjective(objective);
        gameStartPanel.FadeOutDelayed();
    }

    #endregion

    #region Game State

    /// <summary>
    /// True during the heroes' turn while the game is playing: the player may act.
    /// </summary>
    public bool IsPlayerTurn()
    {
        return isPlayerTurn && IsGamePlaying();
    }

    /// <summary>
    /// True while the dungeon runs: started, not ended, not paused and no stopping event shown.
    /// </summary>
    public bool IsGamePlaying()
    {
        return isStarted && !isGameEnded && !isPaused && !isEventShowing && !isInTransition;
    }

    /// <summary>
    /// This game runs the enemies (a single player game always does).
    /// </summary>
    public bool IsCpuHandled()
    {
        return true;
    }

    /// <summary>
    /// The player can select and command a playing hero or hero creature.
    /// </summary>
    public bool IsCharacterSelectable(LevelCharacter character)
    {
        return character != null && character.IsPlaying && (character.IsHero || character.IsHeroCreature);
    }

    /// <summary>
    /// The other heroes follow the moving one (action bar toggle).
    /// </summary>
    public bool IsFollowHeroEnabled()
    {
        return actionBarPanel.IsFollowHeroEnabled;
    }

    /// <summary>
    /// A window over the playing game (the pause menu and the end windows stop the game anyway).
    /// </summary>
    private bool IsAnyWindowOpen()
    {
        return inventoryPanel.IsOpen || itemDetailsPanel.IsOpen || spellDetailsPanel.IsOpen || alertDlg != null ||
            helpPanel.gameObject.activeInHierarchy;
    }

    #endregion

    #region Turns

    /// <summary>
    /// Begins the heroes' turn: the movement dice (not when resuming a save, whose steps are
    /// kept), then Level's start of turn, which selects the first hero.
    /// </summary>
    private void StartPlayerTurn(bool isFromSavedGame)
    {
        isPlayerTurn = true;
        Dungeon.GameStatus = XQConsts.GameStatuses.PlayerTurn;
        ClearPending();

        if (!isFromSavedGame)
        {
            RollMovementDice();
        }

        level.BeginPlayerTurn(isFromSavedGame);
        if (isGameEnded)
        {
            return;
        }

        actionBarPanel.IsPlayerTurn = true;
        actionBarPanel.UpdateCharsStats();
        UpdateTurnsCount();
    }

    private void RollMovementDice()
    {
        MovementHandler.CalculateResult(level.GetPlayingHeroes());

        if (!XQContext.Settings.IsDiceHidden)
        {
            movementDicePanel.SpinMovementDice(level.Heroes);
        }
        AchievementContext.DiceRolled();
    }

    /// <summary>
    /// Begins the enemies' turn through Level (a resumed save skips their start of turn).
    /// </summary>
    private void StartCpuTurn(bool isFromSavedGame)
    {
        isPlayerTurn = false;
        Dungeon.GameStatus = XQConsts.GameStatuses.CpuTurn;
        ClearPending();
        actionBarPanel.IsPlayerTurn = false;
        level.BeginCpuTurn(isFromSavedGame);
    }

    /// <summary>
    /// Level's enemies have all acted: the heroes' turn begins with their movement dice.
    /// </summary>
    public void EndCpuTurn()
    {
        if (isGameEnded)
        {
            return;
        }

        actionBarPanel.SetCharacter2(null);
        StartPlayerTurn(false);
    }

    private void ActionBar_EndTurnTapped()
    {
        try
        {
            if (!IsPlayerTurn())
            {
                return;
            }

            isPlayerTurn = false;
            actionBarPanel.IsPlayerTurn = false;
            level.UnselectAllCharacters(true, false);
            level.ClearTileHighlights();
            StartCoroutine(EndPlayerTurnWhenStill());
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// Ends the heroes' turn once nobody walks any more; a turn limit reached fails the dungeon,
    /// otherwise the enemies' turn begins.
    /// </summary>
    private IEnumerator EndPlayerTurnWhenStill()
    {
        while (level.IsAnyCharacterMoving())
        {
            yield return null;
        }

        try
        {
            level.EndPlayerTurn();
            if (isGameEnded)
            {
                yield break;
            }

            UpdateTurnsCount();
            if (level.TurnsLimit > 0 && level.CurrentTurn >= level.TurnsLimit)
            {
                LevelFailed();
                yield break;
            }

            StartCpuTurn(false);
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    private void UpdateTurnsCount()
    {
        if (level.TurnsLimit > 0)
        {
            actionBarPanel.UpdateTurnsLimit(level.CurrentTurn, level.TurnsLimit);
        }
        else
        {
            SetActive(actionBarPanel.turnCountPanel, false);
        }
    }

    /// <summary>
    /// Calls Level's next enemy action after the delay, once the game is playing again.
    /// </summary>
    private void ContinueCpuTurn(float delay)
    {
        StartCoroutine(RunWhenPlaying(delay, () =>
        {
            if (!isPlayerTurn)
            {
                level.ContinueCpuTurnAction();
            }
        }));
    }

    /// <summary>
    /// True when an enemy's action can run now; otherwise the action is run once the pause or the
    /// event ends.
    /// </summary>
    private bool IsCpuActionReady(Action action)
    {
        if (isPaused || isEventShowing)
        {
            StartCoroutine(RunWhenPlaying(0f, action));
            return false;
        }

        return !isGameEnded;
    }

    /// <summary>
    /// Runs the action after the delay, once no pause or event holds the game (not once it ended).
    /// </summary>
    private IEnumerator RunWhenPlaying(float delay, Action action)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        while (isPaused || isEventShowing)
        {
            yield return null;
        }

        if (!isGameEnded)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
    }

    #endregion

    #region Selection

    /// <summary>
    /// Selects a hero (its actions are highlighted, the action bar shows it; when centered, as at
    /// the start of a turn or from the heroes list, the camera goes to it) or shows an enemy in
    /// the enemy panel.
    /// </summary>
    public void SelectCharacter(LevelCharacter character, bool isCentered)
    {
        if (character == null)
        {
            return;
        }

        if (character.IsMonster)
        {
            level.UnselectAllCharacters(false, true);
            character.IsSelected = true;
            actionBarPanel.SetCharacter2(character);
            return;
        }

        if (!IsCharacterSelectable(character))
        {
            return;
        }

        level.UnselectAllCharacters(true, false);
        SelectedHero = character;
        character.IsSelected = true;
        actionBarPanel.SetCharacter1(character);
        level.HighlightPlayerActions(character);

        if (isCentered)
        {
            level.CenterOnCharacter(character);
        }
    }

    /// <summary>
    /// A character left play (dead or exited): it is deselected, and during the heroes' turn the
    /// next playing hero is selected in its place.
    /// </summary>
    public void UnselectCharacter(LevelCharacter character)
    {
        if (character == null)
        {
            return;
        }

        character.IsSelected = false;
        level.StopFollowingCharacter(character);

        if (actionBarPanel.SelectedChar2 == character)
        {
            actionBarPanel.SetCharacter2(null);
        }

        if (SelectedHero == character)
        {
            SelectedHero = null;
            LevelCharacter next = level.GetPlayingHeroes().FirstOrDefault();
            if (next != null && isPlayerTurn && !isGameEnded)
            {
                SelectCharacter(next, false);
            }
            else
            {
                actionBarPanel.SetCharacter1(null);
            }
        }
    }

    private void HeroesList_CharClicked(LevelCharacter character)
    {
        try
        {
            if (IsPlayerTurn() && IsCharacterSelectable(character))
            {
                // A tap on the selected hero opens the heroes screen over the game.
                if (character == SelectedHero && character is Hero)
                {
                    OpenHeroesManagement(character);
                }
                else
                {
                    SelectCharacter(character, true);
                }
            }
            else
            {
                actionBarPanel.heroesListPanel.SetSelectedChar(SelectedHero);
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// The highlights were cleared: nothing waits for a target any more.
    /// </summary>
    public void HighlightsCleared()
    {
        hasSearchOrDisarmHighlight = false;
        ClearPending();
    }

    /// <summary>
    /// The selected hero's highlights offer a search or a disarm (the search help is shown once).
    /// </summary>
    public void HighlightedSearchOrDisarm()
    {
        if (!hasSearchOrDisarmHighlight)
        {
            hasSearchOrDisarmHighlight = true;
            CheckGameHelp(HELP_DELAY_SEC, "gamesearch");
        }
    }

    private void ClearPending()
    {
        pendingSpell = null;
        pendingItem = null;
        pendingItemGiver = null;
    }

    /// <summary>
    /// After an action of the selected hero: its highlights and the action bar are refreshed.
    /// </summary>
    private void RefreshSelectedHero()
    {
        if (isGameEnded)
        {
            return;
        }

        if (SelectedHero != null && SelectedHero.IsPlaying && isPlayerTurn)
        {
            level.HighlightPlayerActions(SelectedHero);
        }
        else
        {
            level.ClearTileHighlights();
        }

        actionBarPanel.UpdateCharsStats();
    }

    #endregion

    #region Movement

    /// <summary>
    /// Moves the selected hero along the highlighted path to the square.
    /// </summary>
    public void MoveCharacter(LevelSquare square)
    {
        if (!IsPlayerTurn() || SelectedHero == null || !SelectedHero.IsMovementAllowed())
        {
            return;
        }

        level.MoveCharacter(SelectedHero, square);
        // The highlights belong to the square the hero leaves; they come back when it stops.
        level.ClearTileHighlights();
        actionBarPanel.UpdateEnabledActions();
    }

    /// <summary>
    /// Moves an enemy along the path its AI chose; Level goes on when it stops.
    /// </summary>
    public void MoveEnemy(Enemy enemy)
    {
        if (!IsCpuActionReady(() => MoveEnemy(enemy)))
        {
            return;
        }

        List<int[]> path = enemy.AI.GetMovePath();
        if (path != null && path.Count > 0)
        {
            level.ClearTileHighlights();
            enemy.MoveCharacter(path);
        }
        else
        {
            ContinueCpuTurn(CPU_NEXT_ACTION_SEC);
        }
    }

    #endregion

    #region Combat

    /// <summary>
    /// The selected hero attacks the enemy (melee, ranged or wand).
    /// </summary>
    public void AttackEnemy(LevelCharacter target, string attackerAnimation, XQConsts.AttackTypes attackType)
    {
        LevelCharacter attacker = SelectedHero;
        if (!IsPlayerTurn() || attacker == null || target == null || !attacker.HasAttackOrSearchActions())
        {
            return;
        }

        level.ClearTileHighlights();
        ResolveAttack(attacker, target, attackerAnimation, attackType);
        attacker.SetHasAttacked(false);
        CheckGameHelp(HELP_DELAY_SEC, "gamecombat");
        RefreshSelectedHero();
    }

    /// <summary>
    /// An enemy attacks a hero; the enemies' turn goes on once the result has been shown.
    /// </summary>
    public void AttackEnemy(Enemy enemy, LevelCharacter target, string attackerAnimation, XQConsts.AttackTypes attackType)
    {
        if (!IsCpuActionReady(() => AttackEnemy(enemy, target, attackerAnimation, attackType)))
        {
            return;
        }

        level.ClearTileHighlights();
        float delay = CPU_NEXT_ACTION_SEC;
        if (target != null && target.IsPlaying)
        {
            delay = ResolveAttack(enemy, target, attackerAnimation, attackType);
        }
        enemy.SetHasAttacked(false);

        ContinueCpuTurn(delay);
    }

    /// <summary>
    /// One attack: a defence effect may block it; otherwise the combat dice are rolled and shown,
    /// the damage (attack minus defence, none when dodged) is dealt, and the critical, miss, dodge
    /// and stun effects are played. Returns the seconds the result takes to be shown.
    /// </summary>
    private float ResolveAttack(LevelCharacter attacker, LevelCharacter defender, string attackerAnimation, XQConsts.AttackTypes attackType)
    {
        bool isBlocked = defender.IsDefendingAttack(attacker, attackerAnimation);
        attacker.Attack(defender, attackerAnimation);
        if (isBlocked)
        {
            return GetResultDelay(false);
        }

        CombatHandler combat = new CombatHandler(attacker, defender, attackType);
        if (!XQContext.Settings.IsDiceHidden)
        {
            dicePanel.SpinAttackDice(combat);
        }
        AchievementContext.DiceRolled();

        int damage = 0;
        if (!combat.IsDodgeAttack)
        {
            damage = Math.Max(0, combat.AttackResult - combat.DefenseResult);
        }

        if (combat.IsCriticalHit)
        {
            defender.CreateEffectCritical(attackerAnimation);
        }
        else if (combat.IsMissHit)
        {
            defender.CreateEffectMiss(attackerAnimation);
        }
        else if (combat.IsDodgeAttack)
        {
            defender.CreateEffectDodge(attackerAnimation);
        }

        level.RemoveCharacterLife(defender, attacker, damage, attackerAnimation);

        if (damage > 0)
        {
            level.HandleSuccessfulAttackEffects(attacker, defender, damage, attackerAnimation);
        }

        if (combat.IsDefenderStunned && defender.IsPlaying)
        {
            defender.Stun(attackerAnimation);
        }

        return GetResultDelay(true);
    }

    /// <summary>
    /// Seconds until a result is shown: the dice stay until they close by themselves.
    /// </summary>
    private float GetResultDelay(bool hasDice)
    {
        if (hasDice && !XQContext.Settings.IsDiceHidden)
        {
            return LevelHelper.GetDiceAutoCloseDelay(DicePanel.SPIN_TIME_SEC);
        }

        return LevelHelper.GetAttackResultDelay(false);
    }

    /// <summary>
    /// A killed enemy leaves its reward: an item or equipment dropped where it fell, or a monster.
    /// </summary>
    public void DropRewardForKill(LevelCharacter attacker, Enemy enemy)
    {
        try
        {
            LevelCharacter finder = attacker != null ? attacker : enemy;
            ItemSearchHandlerResult reward = ItemSearchHandler.GetRewardForKill(finder, level, !enemy.IsEnemyBoss, enemy.IsEnemyBoss, enemy.RewardCardId);
            if (reward.FoundCardType == XQConsts.ItemCardTypes.SpawnMonster && !reward.IsEquipmentFound)
            {
                level.SpawnCreature(null, enemy, LevelHelper.GetRandomSpawnEnemyType(), false, 0f, null);
            }
            else
            {
                if (reward.IsEquipmentFound || LevelHelper.IsItemAddedToInventory(reward.FoundCardType))
                {
                    XQContext.StatsIncreaseItemsFound();
                }
                level.DropRewardItem(enemy.Row, enemy.Col, reward);
            }
        }
        catch (Exception ex)
        {
            HandleException(ex, null, false);
        }
    }

    #endregion

    #region Spells

    private void ActionBar_SpellTapped(GameCardSpell spell)
    {
        try
        {
            if (!IsPlayerTurn() || SelectedHero == null || !SelectedHero.HasAttackOrSearchActions())
            {
                return;
            }

            spellDetailsPanel.SetCurrentMode(SpellDetailsPanel.SpellDetailsModes.GameHeroSpell);
            spellDetailsPanel.IsAutoClosed = false;
            spellDetailsPanel.SetCurrentItem(spell, 0);
            spellDetailsPanel.Show();
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// The spell's card was confirmed: a spell cast on or around the caster goes at once, any other
    /// waits for a highlighted target.
    /// </summary>
    private void SpellDetails_ButtonCastClicked(GameCardSpell spell)
    {
        try
        {
            spellDetailsPanel.Hide();
            LevelCharacter caster = SelectedHero;
            if (!IsPlayerTurn() || caster == null || spell == null || !caster.HasAttackOrSearchActions())
            {
                return;
            }

            if (spell.IsSelfCastedOnly())
            {
                CastSpell(caster, caster, spell);
                RefreshSelectedHero();
            }
            else if (level.HighlightSpellTargets(caster, spell))
            {
                pendingSpell = spell;
            }
            else
            {
                ShowToastMessage(XRes.GetString("gameSpellNoTargets"), TOAST_TIME_SEC, true);
                level.HighlightPlayerActions(caster);
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// The waiting spell is cast on the tapped character.
    /// </summary>
    public void CastSpellOnTarget(LevelCharacter target)
    {
        if (!IsPlayerTurn() || pendingSpell == null || SelectedHero == null || !SelectedHero.IsPlaying)
        {
            return;
        }

        CastSpell(SelectedHero, target, pendingSpell);
        RefreshSelectedHero();
    }

    /// <summary>
    /// An enemy casts a spell (its card is shown); the enemies' turn goes on after the result.
    /// </summary>
    public void CastEnemySpell(Enemy enemy, LevelCharacter target, GameCardSpell spell)
    {
        if (!IsCpuActionReady(() => CastEnemySpell(enemy, target, spell)))
        {
            return;
        }

        float delay = CPU_NEXT_ACTION_SEC;
        if (spell != null)
        {
            OpenEnemySpellDialog(spell, true, true);
            delay = CastSpell(enemy, target, spell);
        }
        else
        {
            enemy.SetHasCastSpell(false);
        }

        ContinueCpuTurn(delay);
    }

    /// <summary>
    /// Casts a spell through SpellHandler: its dice (shown when rolled), its effects, the cast
    /// action used, the caster's on-spell effects; a hero's spell is used up with its casts.
    /// Returns the seconds the result takes to be shown.
    /// </summary>
    private float CastSpell(LevelCharacter caster, LevelCharacter target, GameCardSpell spell)
    {
        level.ClearTileHighlights();

        SpellHandlerDiceResult dice = SpellHandler.GetSpellDiceResult(caster, target, spell);
        SpellHandler handler = new SpellHandler();
        SpellHandler.SpellHandlerResults result = handler.HandleSpellEffects(level, caster, target, spell, dice);

        bool hasDice = (result == SpellHandler.SpellHandlerResults.RollDices);
        if (hasDice)
        {
            if (!XQContext.Settings.IsDiceHidden)
            {
                dicePanel.SpinSpellDice(handler);
            }
            AchievementContext.DiceRolled();
        }

        caster.SetHasCastSpell(handler.IsAllowedMoreMovements);
        level.HandleSuccessfulSpellEffects(caster, target, spell.CharAnimation);

        if (caster.IsHero)
        {
            // A spell card is cast once per dungeon (the heroes' spells are dealt again for the
            // next one), unless it still has casts left.
            if (spell.CurrentCastCount <= 0)
            {
                caster.RemoveCastedSpell(spell);
            }
            AchievementContext.SpellCasted();
            XQContext.StatsIncreaseSpellsUsed();
        }

        float delay = GetResultDelay(hasDice);
        return Math.Max(delay, LevelHelper.GetCharacterAnimationLength(caster, spell.CharAnimation));
    }

    /// <summary>
    /// Summons a creature next to the caster through Level; returns its id (null when no room).
    /// </summary>
    public string EvokeCreature(LevelCharacter evoker, XQConsts.EnemiesTypes enemyType, int evokeTurns, List<string> targetEffects, string evokerAnimation)
    {
        return level.EvokeCreature(null, evoker, enemyType, evokeTurns, targetEffects, evokerAnimation);
    }

    /// <summary>
    /// Shows a spell's card: an enemy's spell being cast, or an active effect (auto-closed or not).
    /// </summary>
    public void OpenEnemySpellDialog(GameCardSpell spell, bool isCastByEnemy, bool isAutoClosed)
    {
        try
        {
            if (spellDetailsPanel.IsOpen)
            {
                spellDetailsPanel.Hide();
            }

            spellDetailsPanel.SetCurrentMode(isCastByEnemy ? SpellDetailsPanel.SpellDetailsModes.GameEnemySpell : SpellDetailsPanel.SpellDetailsModes.GameInfoSpell);
            spellDetailsPanel.IsAutoClosed = isAutoClosed;
            spellDetailsPanel.SetCurrentItem(spell, 0);
            spellDetailsPanel.Show();
        }
        catch (Exception ex)
        {
            HandleException(ex, null, false);
        }
    }

    #endregion

    #region Searching

    /// <summary>
    /// The selected hero searches the room or the area around it: secret doors and traps are
    /// revealed, and unsearched ground may give a reward.
    /// </summary>
    private void ActionBar_SearchTapped()
    {
        try
        {
            LevelCharacter hero = SelectedHero;
            if (!IsPlayerTurn() || hero == null || !hero.IsHero || hero.IsTransformed ||
                !hero.HasAttackOrSearchActions() || !level.IsSearchSecretsOrTreasuresAllowed(hero))
            {
                return;
            }

            List<int[]> newSearchedTiles = level.SearchSecretsAndTreasures(hero);
            hero.SetHasSearchedArea();
            if (newSearchedTiles.Count > 0)
            {
                ItemSearchHandlerResult reward = ItemSearchHandler.GetRewardForSearchArea(hero, level);
                GiveSearchReward(hero, reward, false);
            }

            RefreshSelectedHero();
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// The selected hero searches a chest, armory, special item or searchable decoration (a key it
    /// holds for the lock is used up).
    /// </summary>
    public void SearchItem(LevelItem item)
    {
        LevelCharacter hero = SelectedHero;
        if (!IsPlayerTurn() || hero == null || !hero.IsHero || item == null || item.HasBeenSearched)
        {
            return;
        }

        hero.RotateTowards(item);
        if (item.RequiredKeyType > 0)
        {
            GameCardItem key = hero.GetItemByRequiredKey(item.RequiredKeyType);
            if (key == null)
            {
                return;
            }
            hero.Items.Remove(key);
        }

        ItemSearchHandlerResult reward = ItemSearchHandler.GetRewardForSearchItem(hero, level, item);
        hero.SetHasSearchedItem();
        GiveSearchReward(hero, reward, true);
        RefreshSelectedHero();
    }

    /// <summary>
    /// Hands a search's reward to the hero: equipment to the dungeon's chest, gold to the purse, a
    /// consumable to the inventory (dropped at its feet when full), a monster next to it; the
    /// card found is shown (an empty find only when isEmptyShown).
    /// </summary>
    private void GiveSearchReward(LevelCharacter hero, ItemSearchHandlerResult reward, bool isEmptyShown)
    {
        GameCard found;
        if (reward.IsEquipmentFound)
        {
            GameCardEquipment equipment = new GameCardEquipment(reward.FoundEquipmentType, reward.IsEquipmentBaseVersion);
            Dungeon.Equipments.Add(equipment);
            XQContext.StatsIncreaseItemsFound();
            found = equipment;
        }
        else
        {
            GameCardItem card = new GameCardItem(reward.FoundCardType, reward.FoundGoldAmount);
            found = card;
            if (reward.FoundCardType == XQConsts.ItemCardTypes.GoldChest || reward.FoundCardType == XQConsts.ItemCardTypes.GoldPurse)
            {
                hero.IncreasePlayerGold(hero, reward.FoundGoldAmount, 0f);
                AchievementContext.GoldFound(reward.FoundGoldAmount);
            }
            else if (reward.FoundCardType == XQConsts.ItemCardTypes.SpawnMonster)
            {
                level.SpawnCreature(null, hero, LevelHelper.GetRandomSpawnEnemyType(), false, 0f, null);
            }
            else if (LevelHelper.IsItemAddedToInventory(reward.FoundCardType))
            {
                XQContext.StatsIncreaseItemsFound();
                if (hero.HasSpaceForMoreItems())
                {
                    hero.Items.Add(card);
                }
                else
                {
                    level.DropRewardItem(hero.Row, hero.Col, reward);
                }
            }
        }

        bool isEmpty = (reward.FoundCardType == XQConsts.ItemCardTypes.EmptyChest && !reward.IsEquipmentFound);
        if (!isEmpty)
        {
            PlaySfx("sfx-game-item-found");
        }
        if (!isEmpty || isEmptyShown)
        {
            OpenItemDialog(found);
        }
    }

    /// <summary>
    /// Shows the card of an item or equipment just found.
    /// </summary>
    public void OpenItemDialog(GameCard card)
    {
        try
        {
            if (itemDetailsPanel.IsOpen)
            {
                itemDetailsPanel.Hide();
            }

            itemDetailsPanel.SetCurrentMode(XQConsts.ItemDetailsModes.GamePickup, XQConsts.HeroesModes.Game);
            itemDetailsPanel.SetCurrentHero(SelectedHero as Hero);
            itemDetailsPanel.SetCurrentItem(card, 0);
            itemDetailsPanel.Show();
        }
        catch (Exception ex)
        {
            HandleException(ex, null, false);
        }
    }

    #endregion

    #region Traps

    /// <summary>
    /// The selected hero tries to disarm a visible trap with its disarm dice: the best die scoring
    /// 2 disarms it (with gold), 1 leaves it armed, 0 sets it off on the hero.
    /// </summary>
    public void DisarmTrap(LevelItem item)
    {
        LevelCharacter hero = SelectedHero;
        if (!IsPlayerTurn() || hero == null || !hero.IsHero || item == null || !hero.HasAttackOrSearchActions())
        {
            return;
        }

        hero.RotateTowards(item);
        TrapHandler disarm = new TrapHandler(hero);
        if (!XQContext.Settings.IsDiceHidden)
        {
            dicePanel.SpinDisarmDice(disarm);
        }
        AchievementContext.DiceRolled();
        hero.SetHasAttacked(false);

        if (disarm.DisarmResult.Result >= 2)
        {
            AutoDisarmTrap(hero, item, false, GetResultDelay(true));
        }
        else if (disarm.DisarmResult.Result == 1)
        {
            ShowToastMessage(XRes.GetString("gameTrapDisarmFailed"), TOAST_TIME_SEC, true);
        }
        else
        {
            TriggerTrap(hero, item, true);
        }

        RefreshSelectedHero();
    }

    /// <summary>
    /// A character stepped on a hidden trap, or a hero's disarm set it off: it goes off and hurts
    /// the character.
    /// </summary>
    public void TriggerTrap(LevelCharacter character, LevelItem item, bool isExplodedOnDisarm = false)
    {
        level.RemoveTrap(item, true);
        character.CreateEffectTrap();
        level.RemoveCharacterLife(character, null, LevelHelper.GetTrapDamage(isExplodedOnDisarm), null);
        if (!character.IsMonster)
        {
            AchievementContext.TrapArmed();
        }
    }

    /// <summary>
    /// A trap is disarmed for gold: a character able to pass over traps stepped on it (auto, a
    /// little less gold), or a hero's disarm dice won (the gold shown after goldDelay seconds).
    /// </summary>
    public void AutoDisarmTrap(LevelCharacter character, LevelItem item, bool isAutoDisarm = true, float goldDelay = 0f)
    {
        level.RemoveTrap(item, false);
        character.CreateEffectDisarmTrap();
        character.IncreasePlayerGold(character, LevelHelper.GetGoldPerDisarmTrap(character, isAutoDisarm), goldDelay);
        AchievementContext.TrapDisarmed();
    }

    #endregion

    #region Items

    private void ActionBar_InventoryTapped()
    {
        try
        {
            Hero hero = SelectedHero as Hero;
            if (!IsPlayerTurn() || hero == null || hero.IsTransformed)
            {
                return;
            }

            inventoryPanel.SetCurrentHero(hero);
            inventoryPanel.Show();
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// The hero uses an item on itself (heal, gold, extra action, trap detection, a lasting
    /// effect, or a monster let out); the item is used up.
    /// </summary>
    public void UseItemOnTarget(Hero hero, GameCardItem item)
    {
        if (!IsPlayerTurn() || hero == null || item == null || !hero.Items.Contains(item))
        {
            return;
        }

        ItemHandler.ItemHandlerResults result = ItemHandler.HandleItemEffects(level, hero, item);
        hero.Items.Remove(item);
        hero.SetHasUsedItem();
        XQContext.StatsIncreaseItemsUsed();

        if (result == ItemHandler.ItemHandlerResults.SpawnEnemy)
        {
            level.SpawnCreature(null, hero, item.SpawnEnemyType, false, 0f, null);
        }
        else if (result == ItemHandler.ItemHandlerResults.PlayEffect)
        {
            hero.CreateParticle("EffectRitualBless");
            PlaySfx("sfx-spell-buff1");
        }

        RefreshSelectedHero();
    }

    /// <summary>
    /// The hero drops an item on its square; false when something else lies there.
    /// </summary>
    public bool DropCharacterItem(Hero hero, GameCardItem item)
    {
        if (!IsPlayerTurn() || hero == null || item == null)
        {
            return false;
        }

        bool isDropped = level.DropCardItem(hero.Row, hero.Col, item);
        if (isDropped)
        {
            hero.Items.Remove(item);
            actionBarPanel.UpdateEnabledActions();
        }
        return isDropped;
    }

    /// <summary>
    /// Highlights the heroes next to the giver who can take the item; the item then waits for
    /// one of them to be tapped.
    /// </summary>
    public bool HighlightItemTargets(Hero hero, GameCardItem item)
    {
        if (!IsPlayerTurn() || hero == null || item == null)
        {
            return false;
        }

        bool hasTargets = level.HighlightItemTargets(hero);
        if (hasTargets)
        {
            pendingItem = item;
            pendingItemGiver = hero;
        }
        return hasTargets;
    }

    /// <summary>
    /// The waiting item goes to the tapped hero.
    /// </summary>
    public void PassItemToTarget(LevelCharacter target)
    {
        if (!IsPlayerTurn() || pendingItem == null || pendingItemGiver == null || target == null || !target.HasSpaceForMoreItems())
        {
            return;
        }

        GameCardItem item = pendingItem;
        Hero giver = pendingItemGiver;
        ClearPending();

        if (giver.Items.Remove(item))
        {
            target.Items.Add(item);
            giver.SetHasUsedItem();
            PlaySfx("sfx-game-item-found");
        }

        RefreshSelectedHero();
    }

    #endregion

    #region Dungeon Events

    /// <summary>
    /// An enemy came into the heroes' sight.
    /// </summary>
    public void EnemyDiscovered(Enemy enemy)
    {
        CheckGameHelp(HELP_DELAY_SEC, "gamecombat");
    }

    /// <summary>
    /// The boss came into sight: its message stops the game while it is shown.
    /// </summary>
    public void BossDiscovered(Enemy enemy)
    {
        isEventShowing = true;
        ShowEventText(enemy, XRes.GetString("gameBossDiscovered"));
        CheckGameHelp(HELP_DELAY_SEC, "gamecombat");
    }

    /// <summary>
    /// The boss is dead (Level opens the exit when nothing else holds it).
    /// </summary>
    public void BossKilled(Enemy enemy)
    {
        ShowEventText(null, XRes.GetString("gameBossKilled"));
    }

    /// <summary>
    /// The special item of the dungeon was found (Level opens the exit when nothing else holds it).
    /// </summary>
    public void SpecialItemFound()
    {
        ShowEventText(null, XRes.GetString("gameSpecialItemFound"));
    }

    /// <summary>
    /// The last enemy in play died.
    /// </summary>
    public void AllEnemiesKilled()
    {
        ShowToastMessage(XRes.GetString("gameAllEnemiesKilled"), TOAST_TIME_SEC, true);
    }

    private void ShowEventText(LevelCharacter character, string text)
    {
        eventTexts.Enqueue(new KeyValuePair<LevelCharacter, string>(character, text));
        if (!eventTextPanel.gameObject.activeSelf)
        {
            ShowNextEventText();
        }
    }

    private void ShowNextEventText()
    {
        if (eventTexts.Count > 0)
        {
            KeyValuePair<LevelCharacter, string> next = eventTexts.Dequeue();
            eventTextPanel.gameObject.SetActive(true);
            eventTextPanel.SetText(next.Key, next.Value);
        }
        else
        {
            isEventShowing = false;
            eventTextPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a short message; with overwrite false it waits for no toast to be on screen.
    /// </summary>
    public void ShowToastMessage(string message, float length, bool overwrite)
    {
        if (overwrite || !toastPanel.IsOpen)
        {
            toastPanel.Show(message, length);
        }
    }

    #endregion

    #region Level End

    /// <summary>
    /// Every hero left play and at least one went out: the dungeon's prize is given and its
    /// summary shown.
    /// </summary>
    public void LevelCompleted()
    {
        if (isGameEnded)
        {
            return;
        }

        EndGame();
        Dungeon.IsCompleted = true;
        XQContext.AssignPrizeForDungeonCompleted();
        StartCoroutine(ShowLevelEndWindow());
    }

    private IEnumerator ShowLevelEndWindow()
    {
        yield return new WaitForSeconds(LEVEL_END_DELAY_SEC);
        levelEndWindow.Initialize();
        levelEndWindow.Show();
    }

    /// <summary>
    /// The summary was closed: the dungeon joins the quest, and the game goes on to the quest hub,
    /// or to the quest's end after its last dungeon.
    /// </summary>
    private void LevelEndWindow_TransitionCompleted(UIWindow window, UIWindow.VisualState state)
    {
        if (state != UIWindow.VisualState.Hidden || isInTransition)
        {
            return;
        }

        try
        {
            bool isLastDungeon = XQContext.IsLastDungeonInQuest();
            XQContext.ConfirmDungeonStatus();
            if (isLastDungeon)
            {
                AchievementContext.QuestCompleted(XQContext.Slot.QuestStatus, XQContext.Slot.GameMode, XQContext.Slot.QuestStatus.Heroes);
                NavigateTo("QuestEndScene", false);
            }
            else
            {
                NavigateTo("QuestHubScene", false);
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// Every hero died (or the turns ran out): the game over window is shown.
    /// </summary>
    public void LevelFailed()
    {
        if (isGameEnded)
        {
            return;
        }

        EndGame();
        StartCoroutine(ShowLevelGameOverWindow());
    }

    private IEnumerator ShowLevelGameOverWindow()
    {
        yield return new WaitForSeconds(LEVEL_FAILED_DELAY_SEC);
        // Reloading is offered only when the dungeon was saved before.
        levelGameOverWindow.Initialize(Dungeon.SavesCount == 0);
        levelGameOverWindow.Show();
    }

    /// <summary>
    /// The game over window was closed: back to the quest hub (the dungeon is given up) or the
    /// last save of the slot is loaded again.
    /// </summary>
    private void LevelGameOverWindow_TransitionCompleted(UIWindow window, UIWindow.VisualState state)
    {
        if (state != UIWindow.VisualState.Hidden || isInTransition)
        {
            return;
        }

        try
        {
            if (levelGameOverWindow.Result == LevelGameOverWindow.LevelGameOverWindowResults.ReloadLastSave)
            {
                ReloadLastSave();
            }
            else
            {
                AbandonDungeon();
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    private void EndGame()
    {
        isGameEnded = true;
        isPlayerTurn = false;
        ClearPending();
        level.ClearTileHighlights();
        actionBarPanel.IsPlayerTurn = false;
        musicPlayer.StopOrFadeOut(false);
    }

    private void ReloadLastSave()
    {
        SaveSlotInfo slotInfo = XQContext.Slots.GetSlotById(XQContext.Slot.SlotId);
        XQContext.LoadSavedSlot(slotInfo);
        if (XQContext.Slot.LevelStatus != null)
        {
            NavigateToGameScene(false);
        }
        else
        {
            NavigateTo("QuestHubScene", false);
        }
    }

    /// <summary>
    /// Gives the dungeon up: the quest is saved as it was before it, and the game goes back to the
    /// quest hub.
    /// </summary>
    private void AbandonDungeon()
    {
        XQContext.Slot.QuestStatus.PlayingDungeonStatus = null;
        XQContext.SaveCurrentSlot();
        NavigateTo("QuestHubScene", false);
    }

    #endregion

    #region Pause and Save

    private void ActionBar_PauseTapped()
    {
        try
        {
            if (IsGamePlaying())
            {
                PauseGame();
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// Opens the pause menu (a hardcore game is saved as it pauses).
    /// </summary>
    private void PauseGame()
    {
        isPaused = true;
        if (XQContext.IsAutoSaveOnPaused())
        {
            SaveDungeon();
        }

        ShowPausedDialog();
    }

    private void ShowPausedDialog()
    {
        pausedDialog.DialogResult = GamePausedDialog.GamePausedDialogResults.None;
        pausedDialog.Show();
    }

    private void PausedDialog_TransitionCompleted(UIWindow window, UIWindow.VisualState state)
    {
        if (state != UIWindow.VisualState.Hidden)
        {
            return;
        }

        try
        {
            InputContext.IsEscKeyConsumed = true;
            switch (pausedDialog.DialogResult)
            {
                case GamePausedDialog.GamePausedDialogResults.SaveAndExit:
                    SaveDungeon();
                    NavigateTo("MainMenuScene", false);
                    break;
                case GamePausedDialog.GamePausedDialogResults.ExitWithoutSave:
                    NavigateTo("MainMenuScene", false);
                    break;
                case GamePausedDialog.GamePausedDialogResults.AbandonDungeon:
                    isGameEnded = true;
                    AbandonDungeon();
                    break;
                case GamePausedDialog.GamePausedDialogResults.Settings:
                    settingsDialog.Show();
                    break;
                default:
                    isPaused = false;
                    actionBarPanel.UpdateEnabledActions();
                    break;
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    private void SettingsDialog_Closed(bool result)
    {
        InputContext.IsEscKeyConsumed = true;
        if (isPaused && !isInTransition)
        {
            ShowPausedDialog();
        }
    }

    /// <summary>
    /// Saves the dungeon in the slot: the level's state (prepared for saving on a copy of the
    /// grid, so the game can go on) and, with the dungeon's status, whose turn it is and the heroes.
    /// </summary>
    private void SaveDungeon()
    {
        LevelSquare[][] liveSquares = level.Squares;
        try
        {
            level.Squares = ObjectHelper<LevelSquare[][]>.Clone(liveSquares);
            level.PrepareForSave();
            Dungeon.Level = level.GetSaveStatus();
        }
        finally
        {
            level.Squares = liveSquares;
        }

        Dungeon.SavesCount++;
        XQContext.SaveCurrentSlot();
    }

    #endregion

    #region Heroes Screen

    /// <summary>
    /// Opens the heroes screen (HeroesManagementScene in Game mode) over the game, which is hidden
    /// and paused until the screen's Back.
    /// </summary>
    private void OpenHeroesManagement(LevelCharacter hero)
    {
        XQContext.HeroesManagementMode = XQConsts.HeroesModes.Game;
        XQContext.HeroesManagementCharId = hero.CharId;

        dicePanel.CloseImmediate();
        movementDicePanel.CloseImmediate();
        musicPlayer.PauseMusic();
        isPaused = true;

        // A blank placeholder prefab gains its HeroesManagementScene here; the real one carries it.
        Instantiate(heroesManagementPrefab).GetComponent<HeroesManagementScene>();
        SetActive(false);
    }

    /// <summary>
    /// Shows or hides the game (hidden while the heroes screen is over it).
    /// </summary>
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// The heroes screen was closed: the heroes' equipment models, stats and actions are brought up
    /// to date, and the game goes on.
    /// </summary>
    public void HandleHeroesManagementClosed()
    {
        try
        {
            isPaused = false;
            level.RemoveDeadCharacters();
            foreach (LevelCharacter character in level.Heroes)
            {
                if (character.IsPlaying)
                {
                    character.InitEquipmentVisual();
                }
            }

            UpdateHeroesList();
            if (SelectedHero != null && SelectedHero.IsPlaying)
            {
                SelectCharacter(SelectedHero, false);
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    #endregion

    #region Panels

    /// <summary>
    /// Refreshes the stats of a character's panel (the heroes list, or the enemy panel).
    /// </summary>
    public void UpdateCharStatsOnly(LevelCharacter character)
    {
        actionBarPanel.UpdateCharsStatsOnly(character.IsMonster);
    }

    /// <summary>
    /// Refreshes the heroes' action icons.
    /// </summary>
    public void UpdateCharsActions()
    {
        actionBarPanel.UpdateCharsActions();
    }

    /// <summary>
    /// Refreshes the action bar's buttons.
    /// </summary>
    public void UpdateEnabledActions()
    {
        actionBarPanel.UpdateEnabledActions();
    }

    /// <summary>
    /// Rebuilds the heroes list: every hero (the dead ones shown as such) and the playing hero
    /// creatures.
    /// </summary>
    public void UpdateHeroesList()
    {
        List<LevelCharacter> characters = level.Heroes.Where(c => c.IsHero || c.IsPlaying).ToList();
        actionBarPanel.heroesListPanel.SetChars(characters);
        actionBarPanel.heroesListPanel.SetSelectedChar(SelectedHero);
        actionBarPanel.heroesListPanel.UpdateCharsStats();
        actionBarPanel.heroesListPanel.UpdateCharsActions();
    }

    private void Window_TransitionCompleted(UIWindow window, UIWindow.VisualState state)
    {
        if (state == UIWindow.VisualState.Hidden)
        {
            InputContext.IsEscKeyConsumed = true;
            if (isStarted)
            {
                actionBarPanel.UpdateEnabledActions();
            }
        }
    }

    #endregion

    #region Music and Sound

    /// <summary>
    /// Plays a one-shot sound effect (when sound is on).
    /// </summary>
    public void PlaySfx(string sfxName)
    {
        if (XQContext.Settings.IsSoundOn && !string.IsNullOrEmpty(sfxName))
        {
            AudioClip clip = levelPrefabs.GetSfxClip(sfxName);
            if (clip != null)
            {
                SpellsAudio.PlayOneShot(clip, SFX_VOLUME);
            }
        }
    }

    /// <summary>
    /// Plays the game's music (when music is on).
    /// </summary>
    public void PlayGameMusic()
    {
        musicPlayer.PlayMusic(GAME_MUSIC, GAME_MUSIC_VOLUME);
    }

    /// <summary>
    /// Stops the game's music.
    /// </summary>
    public void StopGameMusic()
    {
        musicPlayer.StopMusic();
    }

    /// <summary>
    /// Resumes the game's music where it was paused.
    /// </summary>
    public void ResumeGameMusic()
    {
        musicPlayer.ResumeMusic();
    }

    #endregion

    #region Scene Data

    private static void FillDiceRows(DicePanel panel)
    {
        FillSceneList(panel.Row1Dices, DICE_PER_ROW, panel.transform, "Die1_");
        FillSceneList(panel.Row2Dices, DICE_PER_ROW, panel.transform, "Die2_");
    }

    #endregion
}
