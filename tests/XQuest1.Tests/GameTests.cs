/*
 * Plays dungeons of the test quest through the real GameScene. DungeonTest saves a new slot, marks
 * the dungeons before the chosen one as done, opens the scene, and then drives it with simulated
 * taps. After each input, Player.Run advances game time so walks, dice and enemy turns finish
 * before the asserts. GameTests builds on those helpers to check movement and sight, combat and
 * loot, spells, searching, traps, items, the enemies' turn, leaving a dungeon, a party's death,
 * and resuming from a save. A test that depends on dice sets XQGameContext.Rnd to a fixed seed
 * just before the input that rolls them.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenvodor.XQuest1;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Items.Dice;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Scenes;
using static Zenvodor.XQuest1.Common.XQConsts;
using HL = Zenvodor.XQuest1.LevelSquare.HighlightStatuses;

namespace XQuest1.Tests
{
    /// <summary>
    /// A dungeon of the test quest "PlayTest" (Data/Resources/Levels/PlayTest) played as the game does. Level 1, in
    /// tile coordinates (row, col): room A (0..2, 0..2) with the barbarian B at (0,0), the paladin P at (1,0), a goblin
    /// at (0,1), a hidden trap at (2,0) and a chest at (0,2); a door east of (1,2) into room B (0..2, 3..5), walled
    /// above and below, with a goblin at (0,5) and the exit at (1,5). Level 2 is one room (0..1, 0..2): B at (0,0), P at
    /// (1,0), a goblin boss at (0,1) and the exit at (1,2).
    /// </summary>
    public abstract class DungeonTest : GameTest
    {
        /// <summary>
        /// Each of these properties is read again on every access, so after a save is loaded and
        /// GameScene reopened they point at the new scene, level and slot. G is only usable once
        /// StartDungeon has opened GameScene.
        /// </summary>
        protected static GameScene G => GameScene.Instance;
        protected static Level L => G.level;
        /// <summary>
        /// The dungeon status of the current slot; gold, equipment finds, kill stats and the save
        /// count are checked here.
        /// </summary>
        protected static DungeonStatus Dungeon => XQContext.Slot.LevelStatus;
        /// <summary>
        /// Heroes are taken by position in the team, so with a custom team "Paladin" is simply the
        /// second hero; the assassin test reads L.Heroes[1] for that reason.
        /// </summary>
        protected static LevelCharacter Barbarian => L.Heroes[0];
        protected static LevelCharacter Paladin => L.Heroes[1];

        /// <summary>
        /// TeamSelectionScene's Continue with these heroes (barbarian and paladin by default) on a quest whose dungeons
        /// before this one are done, then the dungeon.
        /// </summary>
        protected void StartDungeon(int gameMode = 0, int dungeon = 1, params HeroesTypes[] team)
        {
            // An empty team argument means the default pair, barbarian then paladin, which sets
            // the order Barbarian and Paladin rely on.
            SaveNewSlot("PlayTest", gameMode, team.Length == 0 ? new[] { HeroesTypes.barbarian, HeroesTypes.paladin } : team);
            // Marking dungeon - 1 as completed makes the quest start at the requested dungeon:
            // StartDungeon(0, 2) sets 1 and plays level 2. The status is re-initialised and the
            // slot saved before GameScene opens from it.
            XQContext.Slot.QuestStatus.LastCompletedDungeonNumber = dungeon - 1;
            XQContext.Slot.QuestStatus.InitAfterLoad();
            XQContext.SaveCurrentSlot();
            // One second of game time lets the scene build the level before the first assert.
            Open<GameScene>("GameScene", 1f);
        }

        /// <summary>The square of a level tile (the map starts 4 cells in, tiles sit on even cells).</summary>
        protected static LevelSquare Sq(int row, int col) => L.Squares[4 + 2 * row][4 + 2 * col];

        /// <summary>
        /// Compares in cell coordinates, using the same mapping as Sq: At(c, 1, 3) is true when Row
        /// is 6 and Col is 10.
        /// </summary>
        protected static bool At(LevelCharacter c, int row, int col) => c.Row == 4 + 2 * row && c.Col == 4 + 2 * col;

        /// <summary>
        /// A single tap selects a hero or moves the selected one; 0.2 s is enough for selection and
        /// highlights, and longer walks pass their own time.
        /// </summary>
        protected static void Tap(LevelSquare square, float seconds = 0.2f)
        {
            EasyTouch.RaiseSimpleTap(square.Visual.gameObject);
            Player.Run(seconds);
        }

        /// <summary>
        /// A double tap is the action on a square (attack, open a chest, disarm). The longer
        /// default, raised to 3 s by attacking callers, lets the dice animation finish before
        /// results are read.
        /// </summary>
        protected static void DoubleTap(LevelSquare square, float seconds = 0.5f)
        {
            EasyTouch.RaiseDoubleTap(square.Visual.gameObject);
            Player.Run(seconds);
        }

        /// <summary>The selected hero's first spell: its card, Cast, then a tap on the target the spell lights.</summary>
        protected static void CastFirstSpell(LevelSquare target)
        {
            // Opens the first spell's card from the action bar, then presses Cast on it.
            G.actionBarPanel.SpellButtonClicked(0);
            Player.Run(0.2f);
            G.spellDetailsPanel.BtnCastClicked();
            Player.Run(0.2f);
            // Asserting the Spell highlight first ensures the final tap casts rather than moving
            // the hero or changing the selection.
            Assert.Equal(HL.Spell, target.HighlightStatus);
            Tap(target, 2f);
        }

        /// <summary>Selects the hero, then taps the square it walks to.</summary>
        protected static void Walk(LevelCharacter hero, int row, int col)
        {
            // Row and Col are already cell indices, so the hero's own square is indexed directly
            // rather than through Sq. Five seconds covers the longest walk these tests make.
            Tap(L.Squares[hero.Row][hero.Col]);
            Tap(Sq(row, col), 5f);
        }
    }

    /// <summary>
    /// Each test begins with StartDungeon and so plays a fresh level 1 (or the level asked for) of
    /// the PlayTest quest.
    /// </summary>
    public class GameTests : DungeonTest
    {
        [Fact]
        public void HeroWalksThroughTheDoorAndSeesTheNextRoom()
        {
            StartDungeon();
            // The goblin in room B, which is out of sight at the start.
            Enemy farGoblin = L.Enemies.Single(e => At(e, 0, 5));
            Tap(Sq(1, 0));
            // From (1,0) the paladin can reach (1,3) through the door, while (0,3) in the room
            // beyond is not offered as a move.
            Assert.Equal(HL.Movement, Sq(1, 3).HighlightStatus);
            Assert.Equal(HL.None, Sq(0, 3).HighlightStatus);
            // An enemy the heroes have not seen is not yet in play.
            Assert.False(farGoblin.IsInPlay);

            Tap(Sq(1, 3), 5f);

            Assert.True(At(Paladin, 1, 3));
            Assert.Same(Paladin, Sq(1, 3).Character);
            Assert.Null(Sq(1, 0).Character);
            // Entering room B brings its goblin into play and adds it to the playing enemies.
            Assert.True(farGoblin.IsInPlay && L.PlayingEnemies.Contains(farGoblin));
        }

        /// <summary>A normal kill leaves equipment (seed 2) or calls a monster onto the board (seed 1).</summary>
        [Theory]
        [InlineData(2, false)]
        [InlineData(1, true)]
        public void HeroKillsTheGoblinNextToItAndPicksUpItsLootOrMeetsTheMonsterItCalls(int seed, bool isMonsterCalled)
        {
            StartDungeon();
            Enemy goblin = (Enemy)Sq(0, 1).Character;
            Tap(Sq(0, 0));
            Assert.Equal(HL.Attack, Sq(0, 1).HighlightStatus);

            // The seed fixes the attack dice and what the kill yields: seed 2 drops loot, seed 1
            // calls a monster.
            XQGameContext.Rnd = new System.Random(seed);
            DoubleTap(Sq(0, 1), 3f);

            Assert.Equal(CharStatuses.Dead, goblin.Status);
            Assert.Null(Sq(0, 1).Character);
            Assert.DoesNotContain(goblin, L.PlayingEnemies);
            Assert.Equal(goblin.GoldPerKill, Dungeon.PlayerGold);
            Assert.Equal(1, Dungeon.Stats.EnemiesKilled);
            // The attack uses up the barbarian's only attack-or-search action.
            Assert.Equal(0, Barbarian.CurrentAttackOrSearchActions);
            // The other goblin is still unseen, so exactly one playing enemy means the kill called
            // a monster onto the board.
            Assert.Equal(isMonsterCalled, L.PlayingEnemies.Count == 1);
            if (isMonsterCalled)
            {
                Assert.Null(Sq(0, 1).Item);
                return;
            }
            GameCard loot = Sq(0, 1).Item.DroppedCards.Single();
            Assert.IsType<GameCardEquipment>(loot);

            // A single tap on the loot square walks the barbarian there and picks the card up into
            // the dungeon's equipment finds.
            Tap(Sq(0, 1), 3f);

            Assert.True(At(Barbarian, 0, 1));
            Assert.Null(Sq(0, 1).Item);
            Assert.Same(loot, Dungeon.Equipments.Single());
            // The same details panel shows each found card; equipment shows its allowed heroes,
            // and an item card must hide that line.
            ItemDetailsPanel card = G.itemDetailsPanel; // the axe's card, then the paladin finds a consumable
            Assert.True(card.txtEquipAllowedHeroes.gameObject.activeSelf);
            Tap(Sq(1, 0));
            // Seed 1 makes the paladin's search find a consumable item rather than equipment.
            XQGameContext.Rnd = new System.Random(1);
            G.actionBarPanel.ButtonSearchClicked();
            Player.Run(0.5f);
            Assert.IsType<GameCardItem>(card.Item);
            Assert.False(card.txtEquipAllowedHeroes.gameObject.activeSelf);
        }

        [Fact]
        public void PaladinHealsTheBarbarian()
        {
            // Barbarian drops to 2 of his health; the spell should bring him to 7, a heal of 5.
            StartDungeon();
            Barbarian.CurrentHealthPoints = 2;
            Tap(Sq(1, 0));
            // Confirms the spell CastFirstSpell will pick is the healing one.
            Assert.Equal(SpellCardTypes.Paladin1, Paladin.GetCastableSpells(false)[0].SpellType);

            CastFirstSpell(Sq(0, 0));

            Assert.Equal(7, Barbarian.CurrentHealthPoints);
            Assert.Equal(0, Paladin.CurrentAttackOrSearchActions);
        }

        [Fact]
        public void SearchingTheRoomRevealsItsTrapAndGivesAReward()
        {
            // The trap at (2,0) is hidden until someone searches the room.
            StartDungeon();
            LevelItem trap = Sq(2, 0).Item;
            Assert.False(trap.IsVisibleToHeroes);
            Tap(Sq(0, 0));

            G.actionBarPanel.ButtonSearchClicked();
            Player.Run(0.5f);

            Assert.True(trap.IsVisibleToHeroes);
            Assert.Equal(0, Barbarian.CurrentAttackOrSearchActions);
            Assert.Equal(0, Dungeon.PlayerGold);
            // The search finds a single item card and no gold, and it costs the barbarian's
            // action.
            Assert.IsType<GameCardItem>(Barbarian.Items.Single());
            // Once a hero has searched the room, the other hero may not search it again.
            Assert.False(L.IsSearchSecretsOrTreasuresAllowed(Paladin));
        }

        /// <summary>A strike with the target's defence dice after an attack shows its own dice and result alone.</summary>
        [Fact]
        public void AssassinsStrikeAfterAnAttackShowsItsOwnDiceAlone()
        {
            // Team of barbarian and assassin, so L.Heroes[1] is the assassin here.
            StartDungeon(0, 1, HeroesTypes.barbarian, HeroesTypes.assassin);
            Enemy goblin = (Enemy)Sq(0, 1).Character;
            // With 20 health the goblin survives both the attack and the strike, so the dice panel
            // still shows the strike.
            goblin.CurrentHealthPoints = 20;
            Tap(Sq(0, 0));
            // The barbarian's attack first fills the dice panel with attack and defence results;
            // the strike must then replace them.
            DoubleTap(Sq(0, 1), 3f);
            LevelCharacter assassin = L.Heroes[1];
            // (1,1) is next to the goblin at (0,1), within the strike's reach.
            Walk(assassin, 1, 1);

            CastFirstSpell(Sq(0, 1));

            DicePanel dice = G.dicePanel;
            Assert.Equal(0, assassin.CurrentAttackOrSearchActions);
            Assert.True(dice.TxtAttack.gameObject.activeSelf);
            // Only the strike's result shows: the defence text and both icons are hidden.
            Assert.False(dice.TxtDefense.gameObject.activeSelf || dice.AttackIcon.gameObject.activeSelf || dice.DefenseIcon.gameObject.activeSelf);
            Assert.DoesNotContain(dice.Row2Dices, d => d.gameObject.activeSelf);
        }

        /// <summary>The best disarm die: 2 removes the trap for gold, 1 leaves it armed, 0 sets it off on the hero.</summary>
        [Theory]
        [InlineData(2, true, 0)]
        [InlineData(13, false, 0)]
        [InlineData(5, true, 1)]
        public void PaladinDisarmsTheFoundTrap(int seed, bool isTrapGone, int damage)
        {
            StartDungeon();
            Tap(Sq(0, 0));
            // The barbarian's search reveals the trap; a hidden trap cannot be targeted for
            // disarming.
            G.actionBarPanel.ButtonSearchClicked();
            Player.Run(0.5f);
            // Closes the card the search opened, using its single button, so the next tap reaches
            // the board.
            G.itemDetailsPanel.BtnSingleClicked();
            Player.Run(0.5f);
            // Gold is read before the disarm, so only a reward from the disarm itself counts.
            int gold = Dungeon.PlayerGold;
            Tap(Sq(1, 0));
            // The paladin at (1,0) is next to the found trap, which is lit as a disarm target.
            Assert.Equal(HL.Disarm, Sq(2, 0).HighlightStatus);

            XQGameContext.Rnd = new System.Random(seed);
            DoubleTap(Sq(2, 0), 3f);

            Assert.Equal(isTrapGone, Sq(2, 0).Item == null);
            Assert.Equal(isTrapGone && damage == 0, Dungeon.PlayerGold > gold);
            // The paladin starts with 5 health: seed 5 sets the trap off for 1 damage and leaves
            // 4, while the other seeds leave 5.
            Assert.Equal(5 - damage, Paladin.CurrentHealthPoints);
            Assert.Equal(0, Paladin.CurrentAttackOrSearchActions);
            DicePanel dice = G.dicePanel; // the disarm dice alone: no attack or defence result, icon or die
            Assert.False(dice.TxtAttack.gameObject.activeSelf || dice.TxtDefense.gameObject.activeSelf || dice.DefenseIcon.gameObject.activeSelf);
            Assert.DoesNotContain(dice.Row2Dices, d => d.gameObject.activeSelf);
        }

        /// <summary>A hero killed by the trap leaves play and the other hero is selected in its place.</summary>
        [Theory]
        [InlineData(5)]
        [InlineData(1)]
        public void HiddenTrapGoesOffUnderTheHero(int health)
        {
            StartDungeon();
            // At 5 health the trap leaves the paladin at 4 and selected; at 1 it kills him and the
            // selection passes to the barbarian.
            Paladin.CurrentHealthPoints = health;

            Walk(Paladin, 2, 0);

            Assert.True(At(Paladin, 2, 0));
            Assert.Equal(health - 1, Paladin.CurrentHealthPoints);
            // A trap that goes off is removed from its square.
            Assert.Null(Sq(2, 0).Item);
            Assert.Same(health > 1 ? Paladin : Barbarian, G.SelectedHero);
            Assert.True(G.IsPlayerTurn());
        }

        [Fact]
        public void HeroDrinksAPotionAndPassesTheOther()
        {
            StartDungeon();
            Barbarian.CurrentHealthPoints = 2;
            // Two identical potions: one is drunk and the other is passed on.
            Barbarian.Items.Add(new GameCardItem(ItemCardTypes.AddLifePointsA, 0));
            Barbarian.Items.Add(new GameCardItem(ItemCardTypes.AddLifePointsA, 0));
            Tap(Sq(0, 0));
            G.actionBarPanel.ButtonInventoryClicked();
            Player.Run(0.2f);

            // The details panel's double-right button drinks the potion; health goes from 2 to 4.
            G.inventoryPanel.detailsPanel.BtnDoubleRightClicked();
            Player.Run(0.2f);
            Assert.Equal(4, Barbarian.CurrentHealthPoints);
            Assert.Single(Barbarian.Items);

            // The single button starts a pass, which lights the paladin's square as its target.
            G.inventoryPanel.detailsPanel.BtnSingleClicked();
            Player.Run(0.2f);
            Assert.Equal(HL.ItemPass, Sq(1, 0).HighlightStatus);
            Tap(Sq(1, 0));

            Assert.Empty(Barbarian.Items);
            Assert.Equal(ItemCardTypes.AddLifePointsA, Paladin.Items.Single().ItemType);
        }

        [Fact]
        public void DroppedItemLiesOnTheSquareAndLeavesTheInventoryCount()
        {
            StartDungeon();
            Barbarian.Items.Add(new GameCardItem(ItemCardTypes.AddLifePointsA, 0));
            Tap(Sq(0, 0));
            G.actionBarPanel.ButtonInventoryClicked();
            Player.Run(0.2f);

            // The double-left button drops the item onto the hero's own square as a dropped card.
            G.inventoryPanel.detailsPanel.BtnDoubleLeftClicked();
            Player.Run(0.2f);
            Assert.Empty(Barbarian.Items);
            Assert.Equal(ItemCardTypes.AddLifePointsA, ((GameCardItem)Sq(0, 0).Item.DroppedCards.Single()).ItemType);
            // The inventory count shows held items out of a limit of four, so the drop brings it
            // to 0/4.
            Assert.Equal("0/4", G.actionBarPanel.txtInventoryCount.text);
        }

        [Fact]
        public void EnemiesTakeTheirTurnAndHandBack()
        {
            StartDungeon();
            Enemy goblin = (Enemy)Sq(0, 1).Character;

            G.actionBarPanel.ButtonEndTurnClicked();
            // Runs up to thirty seconds of game time, one second at a time, until the enemies hand
            // back.
            for (int i = 0; i < 30 && !G.IsPlayerTurn(); i++) Player.Run(1f);

            Assert.True(G.IsPlayerTurn());
            Assert.Equal(1, L.CurrentTurn);
            // The goblin has moved, and the square it now reports holds it, so board and character
            // agree.
            Assert.False(At(goblin, 0, 1));
            Assert.Same(goblin, L.Squares[goblin.Row][goblin.Col].Character);
            // A new player turn refills every hero's movement steps.
            Assert.All(L.Heroes, h => Assert.True(h.CurrentMovementSteps > 0));
        }

        [Fact]
        public void BothHeroesLeaveAndTheNextDungeonStarts()
        {
            StartDungeon();
            // The paladin crosses to the door first, then walks on to the exit at (1,5).
            Walk(Paladin, 1, 3);
            Walk(Paladin, 1, 5);
            // One hero leaving marks him Exited, but play continues while another hero is still in
            // the dungeon.
            Assert.Equal(CharStatuses.Exited, Paladin.Status);
            Assert.True(G.IsGamePlaying());

            Walk(Barbarian, 1, 5);
            Player.Run(3f);
            Assert.True(G.levelEndWindow.IsOpen);
            // The 500 gold is the reward for clearing the level; nothing else in this test gives
            // gold.
            Assert.Equal(500, Dungeon.PlayerGold);

            G.levelEndWindow.ButtonContinueClicked();
            Player.Run(2f);
            Assert.Equal("QuestHubScene", ActiveScene);
            Assert.Equal(1, XQContext.Slot.QuestStatus.LastCompletedDungeonNumber);
            // Continuing carries the dungeon's gold into the quest status and records dungeon 1 as
            // completed.
            Assert.Equal(500, XQContext.Slot.QuestStatus.PlayerGold);

            Find<QuestHubScene>().ButtonPlayClicked();
            Player.Run(2f);
            Assert.Equal("GameScene", ActiveScene);
            Assert.Equal(2, Dungeon.LevelNumber);
            // Level 2 places the heroes at its own start squares, (0,0) and (1,0).
            Assert.True(At(Barbarian, 0, 0) && At(Paladin, 1, 0));
        }

        [Fact]
        public void LastHeroDiesAndTheQuestHubTakesBack()
        {
            // A one-hero team, so this hero's death ends the dungeon.
            StartDungeon(0, 1, HeroesTypes.barbarian);
            Barbarian.CurrentHealthPoints = 1;

            // Health 1 and the hidden trap at (2,0) kill the barbarian as he steps on it.
            Walk(Barbarian, 2, 0);
            Player.Run(3f);
            Assert.Equal(CharStatuses.Dead, Barbarian.Status);
            Assert.True(G.levelGameOverWindow.IsOpen);

            G.levelGameOverWindow.ButtonBackToQuestHubClicked();
            Player.Run(2f);
            Assert.Equal("QuestHubScene", ActiveScene);
            // Going back to the hub drops the dungeon in play, so the slot resumes at the hub.
            Assert.Null(XQContext.Slot.QuestStatus.PlayingDungeonStatus);
        }

        [Fact]
        public void PausedGameSavedAndResumedFromItsSlot()
        {
            StartDungeon();
            Walk(Paladin, 1, 1);
            // Steps left after the walk; the resumed game must restore them exactly.
            int steps = Paladin.CurrentMovementSteps;
            G.actionBarPanel.ButtonPauseClicked();
            Player.Run(0.2f);

            G.pausedDialog.ButtonSaveAndExitClicked();
            Player.Run(1f);
            Assert.Equal("MainMenuScene", ActiveScene);

            XQContext.LoadSavedSlot(XQContext.Slots.SavedSlotsInfos.Single());
            // Loading the slot and reopening GameScene rebuilds the level from the save rather
            // than from the level file.
            Open<GameScene>("GameScene", 1f);
            Assert.True(At(Paladin, 1, 1) && At(Barbarian, 0, 0));
            Assert.Equal(steps, Paladin.CurrentMovementSteps);
            Assert.Same(Paladin, Sq(1, 1).Character);
            // Both goblins come back, including the one still out of sight in room B.
            Assert.Equal(2, L.Enemies.Count);
            Assert.True(G.IsPlayerTurn());
        }
    }
}
