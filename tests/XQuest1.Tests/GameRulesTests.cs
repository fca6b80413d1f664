using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Autogen;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Scenes;
using static Zenvodor.XQuest1.Common.XQConsts;
using HL = Zenvodor.XQuest1.LevelSquare.HighlightStatuses;

namespace XQuest1.Tests
{
    /// <summary>The rules the dungeon's jobs rest on: the generated dungeon, then the test quest's levels (see DungeonTest).</summary>
    public class GameRulesTests : DungeonTest
    {
        [Fact]
        public void RandomDungeonHoldsStartSquaresAnExitAndEnemies()
        {
            var level = new EditorLevelInfo { AutogenOptions = new GeneratorOptions { RoomsCount = 9, DifficultyLevel = 1, CorridorsFactor = 1 } };

            LevelHelper.LoadRandomLevel(level);

            var items = level.MapItems.SelectMany(r => r).Where(m => m.Item != null).Select(m => m.Item).ToList();
            Assert.Equal(4, items.Count(i => i.ItemType == EditorItem.EditorItemTypes.Character && i.Name.StartsWith("start")));
            Assert.Single(items, i => i.Name == "exit01");
            Assert.Contains(items, i => i.ItemType == EditorItem.EditorItemTypes.Character && !i.Name.StartsWith("start"));
        }

        /// <summary>The damage dealt is the attack result shown less the defence result shown, never below zero.</summary>
        [Theory]
        [InlineData(2, true)]
        [InlineData(16, false)]
        public void AttackDamageIsAttackLessDefence(int seed, bool isHit)
        {
            StartDungeon();
            Enemy goblin = (Enemy)Sq(0, 1).Character;
            goblin.CurrentHealthPoints = 20;
            Tap(Sq(0, 0));

            XQGameContext.Rnd = new System.Random(seed);
            DoubleTap(Sq(0, 1));

            int attack = int.Parse(G.dicePanel.TxtAttack.text), defence = int.Parse(G.dicePanel.TxtDefense.text);
            Assert.Equal(isHit, attack > defence);
            Assert.Equal(Math.Max(0, attack - defence), 20 - goblin.CurrentHealthPoints);
        }

        /// <summary>A chest's prize card gives its equipment to the dungeon's finds; an id no card has gives nothing.</summary>
        [Theory]
        [InlineData(100, EquipCardTypes.BladeOfImmortals)]
        [InlineData(999, EquipCardTypes.unknown)]
        public void ChestPrizeCardIsFoundAndAnUnknownOneGivesNothing(int prizeCardId, EquipCardTypes found)
        {
            StartDungeon();
            LevelItem chest = Sq(0, 2).Item;
            chest.PrizeCardId = prizeCardId;
            Walk(Paladin, 1, 2);
            Assert.Equal(HL.Search, Sq(0, 2).HighlightStatus);

            DoubleTap(Sq(0, 2));

            Assert.True(chest.HasBeenSearched);
            Assert.Equal(found == EquipCardTypes.unknown ? new EquipCardTypes[0] : new[] { found }, Dungeon.Equipments.Select(e => e.EquipmentType));
            Assert.Equal(0, Dungeon.PlayerGold);
            Assert.Empty(Paladin.Items);
        }

        /// <summary>A locked chest takes the hero's key and gives what a chest gives: equipment for this roll.</summary>
        [Fact]
        public void LockedChestTakesTheKeyAndGivesAFind()
        {
            StartDungeon();
            LevelItem chest = Sq(0, 2).Item;
            chest.RequiredKeyType = 1;
            Paladin.Items.Add(new GameCardItem { KeyType = 1 });
            Walk(Paladin, 1, 2);
            Assert.Equal(HL.Key, Sq(0, 2).HighlightStatus);

            XQGameContext.Rnd = new System.Random(1);
            DoubleTap(Sq(0, 2));

            Assert.True(chest.HasBeenSearched);
            Assert.Empty(Paladin.Items);
            Assert.Single(Dungeon.Equipments);
        }

        /// <summary>
        /// A boss in sight stops the game while its message shows and keeps the exit shut until it dies; leaving the
        /// quest's last dungeon ends the quest.
        /// </summary>
        [Fact]
        public void BossHoldsTheExitAndTheLastDungeonEndsTheQuest()
        {
            StartDungeon(0, 2);
            LevelItem exit = Sq(1, 2).Item;
            Assert.False(G.IsGamePlaying());
            Assert.True(exit.IsExitDisabled);

            Player.Run(3f);
            Assert.True(G.IsPlayerTurn());
            Tap(Sq(1, 0));
            Assert.NotEqual(HL.Movement, Sq(1, 2).HighlightStatus);
            Tap(Sq(0, 0));
            XQGameContext.Rnd = new System.Random(1);
            DoubleTap(Sq(0, 1), 4f);

            Assert.False(exit.IsExitDisabled);
            Walk(Paladin, 1, 2);
            Walk(Barbarian, 1, 2);
            Player.Run(3f);
            G.levelEndWindow.ButtonContinueClicked();
            Player.Run(2f);
            Assert.Equal("QuestEndScene", ActiveScene);
            Assert.Single(XQContext.GameStatus.CompletedQuests);
        }

        /// <summary>A hardcore game saves as it pauses, and the dungeon plays on afterwards.</summary>
        [Fact]
        public void HardcorePauseSavesAndPlayGoesOn()
        {
            StartDungeon(1);
            G.actionBarPanel.ButtonPauseClicked();
            Player.Run(0.2f);
            Assert.Equal(1, Dungeon.SavesCount);
            Assert.NotNull(Dungeon.Level);

            G.pausedDialog.ButtonCloseClicked();
            Player.Run(0.5f);
            Walk(Paladin, 1, 3);

            Assert.True(At(Paladin, 1, 3));
            Assert.Equal(2, L.PlayingEnemies.Count);
        }

        /// <summary>A game saved during the enemies' turn resumes in it and hands back to the heroes.</summary>
        [Fact]
        public void SaveDuringTheEnemiesTurnResumesIntoIt()
        {
            StartDungeon();
            G.actionBarPanel.ButtonEndTurnClicked();
            Player.Run(0.2f);
            Assert.False(G.IsPlayerTurn());
            G.actionBarPanel.ButtonPauseClicked();
            Player.Run(0.2f);
            G.pausedDialog.ButtonSaveAndExitClicked();
            Player.Run(1f);

            XQContext.LoadSavedSlot(XQContext.Slots.SavedSlotsInfos.Single());
            Open<GameScene>("GameScene");
            Assert.False(G.IsPlayerTurn());
            for (int i = 0; i < 30 && !G.IsPlayerTurn(); i++) Player.Run(1f);

            Assert.True(G.IsPlayerTurn());
            Assert.Equal(1, L.CurrentTurn);
        }
    }
}
