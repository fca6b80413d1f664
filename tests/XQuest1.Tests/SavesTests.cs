using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using static Zenvodor.XQuest1.Common.XQConsts;

namespace XQuest1.Tests
{
    public class SavesTests : GameTest
    {
        private const string ShippedQuest = "GreymossCellars";

        /// <summary>Restarts the app on the same data folder and lets XQContext load it again.</summary>
        private void RestartAndInitialize()
        {
            Restart();
            XQContext.Initialize();
        }

        /// <summary>TeamSelectionScene's Continue: a slot for the shipped quest with two of the heroes, saved.</summary>
        private static void StartNewGame(int gameMode = 0)
        {
            QuestSystemQuest quest = QuestsHelper.GetAllQuestsForList().Single(q => q.FileName == ShippedQuest);
            List<Hero> selected = XQContext.GetAllHeroes()
                .Where(h => h.HeroType == HeroesTypes.barbarian || h.HeroType == HeroesTypes.dwarf).ToList();
            XQContext.CreateNewGameSlot(gameMode, quest, selected);
            XQContext.SaveCurrentSlot();
        }

        private string SlotFile(SaveSlotInfo info) => Path.Combine(DataPath, "aqsvs", info.SlotFileName);

        [Fact]
        public void FreshInstallLoadsDefaults()
        {
            XQContext.Initialize();

            Assert.True(XQContext.Settings.IsMusicOn && XQContext.Settings.IsSoundOn);
            Assert.False(XQContext.Settings.IsMovementsFast || XQContext.Settings.IsDiceHidden);
            Assert.Equal(1, XQContext.Settings.QualityLevel);
            Assert.Empty(XQContext.Slots.SavedSlotsInfos);
            Assert.Empty(XQContext.GameStatus.CompletedQuests);
        }

        [Fact]
        public void SavedSettingsReadBackAfterRestart()
        {
            XQContext.Initialize();
            XQContext.Settings.IsMusicOn = false;
            XQContext.Settings.IsMovementsSuper = true;
            XQContext.Settings.IsEnemyCameraStatic = true;
            XQContext.Settings.IsDiceLongDisplay = true;
            XQContext.Settings.QualityLevel = 0;
            XQContext.Settings.QualityAALevel = 4;
            XQContext.Settings.Save();
            XQContext.ApplyQualitySettings();

            RestartAndInitialize();

            GameSettings s = XQContext.Settings;
            Assert.False(s.IsMusicOn);
            Assert.True(s.IsMovementsSuper && s.IsEnemyCameraStaticGet() && s.IsDiceLongDisplay);
            Assert.Equal(0, s.QualityLevel);
            Assert.Equal(4, QualitySettings.antiAliasing);
        }

        [Fact]
        public void NewGameSlotIsListedAndLoadsBackWithHeroesAndQuest()
        {
            XQContext.Initialize();
            StartNewGame(gameMode: 1);

            RestartAndInitialize();

            SaveSlotInfo info = Assert.Single(XQContext.Slots.SavedSlotsInfos);
            Assert.Equal("The Greymoss Cellars", info.QuestTitle);
            Assert.Equal(1, info.DungeonNumber);
            Assert.Equal(2, info.TotalDungeons);
            XQContext.LoadSavedSlot(XQContext.Slots.GetSlotById(info.SlotId));
            Assert.True(XQContext.IsHardcoreMode);
            Assert.Equal(new[] { HeroesTypes.barbarian, HeroesTypes.dwarf },
                XQContext.GetQuestHeroes().Select(h => h.HeroType).OrderBy(t => t));
            Assert.Equal("The Greymoss Cellars", XQContext.Slot.QuestStatus.Quest.QuestTitle);
            Assert.Null(XQContext.Slot.LevelStatus);
            Assert.NotNull(XQContext.Slot.LevelInfo);
        }

        [Fact]
        public void QuestListHoldsTheShippedQuestWithItsTitle()
        {
            XQContext.Initialize();

            QuestSystemQuest quest = Assert.Single(QuestsHelper.GetAllQuestsForList());

            Assert.Equal(ShippedQuest, quest.FileName);
            Assert.Equal("The Greymoss Cellars", quest.QuestTitle);
            Assert.Equal(2, quest.QuestLevelsCount);
            Assert.False(quest.IsCompleted || quest.HasLeaderboard);
        }

        [Theory]
        [InlineData(2, 4, 1500)] // fewer heroes than suggested: +50%
        [InlineData(4, 4, 1000)] // full team: no bonus
        [InlineData(1, 0, 1750)] // no suggested size counts as 4: +75%
        public void LeaderboardScoreGetsTheTeamSizeBonus(int heroes, int suggested, int score)
        {
            XQContext.Initialize();
            QuestSystemQuest quest = QuestsHelper.GetEmbeddedQuestInfo(ShippedQuest);
            quest.QuestInfo.SuggestedTeamSize = suggested;
            var stats = new QuestStats { EnemiesKilled = 2, TotalTurns = 100, HeroesCount = heroes };

            Assert.Equal(score, XQContext.CalculateAndSubmitLeaderboardScore(quest, stats));
        }

        [Fact]
        public void CompletedQuestShowsAsCompletedInTheList()
        {
            XQContext.Initialize();
            StartNewGame();
            bool questEnded;
            do
            {
                // GameScene: a dungeon starts, is won, and its summary closes.
                XQContext.CreateNewDungeonStatus(XQContext.Slot.QuestStatus.GetNextDungeonNumber());
                XQContext.AssignPrizeForDungeonCompleted();
                questEnded = XQContext.ConfirmDungeonStatus();
            }
            while (!questEnded);

            RestartAndInitialize();

            QuestSystemQuest quest = QuestsHelper.GetAllQuestsForList().Single();
            Assert.True(quest.IsCompleted);
            Assert.Equal(1, quest.CompletedCount);
            Assert.Equal(ShippedQuest, quest.CompletedStatus.QuestSystemFileName);
        }

        [Fact]
        public void CorruptSettingsAndSlotIndexFallBackToDefaults()
        {
            XQContext.Initialize();
            XQContext.Settings.IsMusicOn = false;
            XQContext.Settings.Save();
            StartNewGame();
            File.WriteAllText(Path.Combine(DataPath, "settings", "xqsettings"), "{\"IsMusicOn\":fa");
            File.WriteAllText(Path.Combine(DataPath, "settings", "xqslots"), "not json");

            RestartAndInitialize();

            Assert.True(XQContext.Settings.IsMusicOn);
            Assert.Empty(XQContext.Slots.SavedSlotsInfos);
        }

        [Fact]
        public void DeletedSlotLeavesTheListAndItsFileGoes()
        {
            XQContext.Initialize();
            StartNewGame();
            SaveSlotInfo info = XQContext.Slots.SavedSlotsInfos.Single();
            Assert.True(File.Exists(SlotFile(info)));

            XQContext.DeleteGameSlot(info.SlotId);
            RestartAndInitialize();

            Assert.Empty(XQContext.Slots.SavedSlotsInfos);
            Assert.False(File.Exists(SlotFile(info)));
        }

        [Fact]
        public void PurchasedAdsPackStaysUnlockedAndTurnsAdsOff()
        {
            XQContext.Initialize();
            Assert.True(XQContext.IsAdsEnabled);

            // MarketplaceScene.ProcessPurchase on a validated purchase.
            XQContext.UnlockedItems.UnlockItem("aq1_adspack1");
            XQContext.IAPPurchased("aq1_adspack1");
            RestartAndInitialize();

            Assert.True(XQContext.IsProductPurchased("aq1_adspack1"));
            Assert.False(XQContext.IsAdsEnabled);
        }

        [Fact]
        public void ReviewPromptFromTheFifthStartOnceUntilAnswered()
        {
            var prompts = new List<bool>();
            for (int start = 1; start <= 6; start++)
            {
                RestartAndInitialize();
                // MainMenuScene.CheckPromptReview, opened twice in one run.
                prompts.Add(XQContext.Settings.ShouldPromptReview());
                prompts.Add(XQContext.Settings.ShouldPromptReview());
            }
            XQContext.Settings.SetReviewAnswer(-1);
            RestartAndInitialize();

            Assert.Equal(new[] { 4, 5 }, prompts.Select((p, i) => (p, i)).Where(x => x.p).Select(x => x.i / 2));
            Assert.False(XQContext.Settings.ShouldPromptReview());
        }
    }
}
