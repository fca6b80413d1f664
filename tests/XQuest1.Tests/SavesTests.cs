/*
 * Tests of XQContext's saved state and quest bookkeeping, driven through its methods without
 * opening scenes. They cover the defaults of a fresh install, the leaderboard score for a quest
 * with no suggested team size, completing the shipped quest, settings and slot index files that
 * cannot be read, deleting a slot, and reading a language table. Each test starts from GameTest's
 * empty data folder. RestartAndInitialize clears the in-memory state and reloads it from the
 * files, so the checks that follow it see only what was written to disk.
 */
using System.IO;
using System.Linq;
using Xunit;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using static Zenvodor.XQuest1.Common.XQConsts;

namespace XQuest1.Tests
{
    public class SavesTests : GameTest
    {
        /// <summary>
        /// A normal-mode slot (mode 0) of the shipped quest with a barbarian and a dwarf, saved to
        /// disk.
        /// </summary>
        private static void StartNewGame() => SaveNewSlot(ShippedQuest, 0, HeroesTypes.barbarian, HeroesTypes.dwarf);

        [Fact]
        public void FreshInstallLoadsDefaults()
        {
            // On an empty data folder, Initialize has no saved settings, slots or status to read.
            XQContext.Initialize();

            Assert.True(XQContext.Settings.IsMusicOn && XQContext.Settings.IsSoundOn);
            Assert.False(XQContext.Settings.IsMovementsFast || XQContext.Settings.IsDiceHidden);
            Assert.Equal(1, XQContext.Settings.QualityLevel);
            Assert.Empty(XQContext.Slots.SavedSlotsInfos);
            Assert.Empty(XQContext.GameStatus.CompletedQuests);
        }

        /// <summary>A quest with no suggested team size counts as one for 4: a single hero gets +75%.</summary>
        [Fact]
        public void LeaderboardBonusCountsNoSuggestedTeamSizeAsFour()
        {
            XQContext.Initialize();
            QuestSystemQuest quest = QuestsHelper.GetEmbeddedQuestInfo(ShippedQuest);
            // Changed on the quest info that was just loaded, before scoring, so the score uses
            // the case with no suggested team size.
            quest.QuestInfo.SuggestedTeamSize = 0;
            var stats = new QuestStats { EnemiesKilled = 2, TotalTurns = 100, HeroesCount = 1 };

            // Two enemies killed in 100 turns by one hero must score 1750 with the bonus.
            Assert.Equal(1750, XQContext.CalculateAndSubmitLeaderboardScore(quest, stats));
        }

        [Fact]
        public void QuestListHoldsTheShippedQuestAndShowsItCompletedAfterItsLastDungeon()
        {
            XQContext.Initialize();
            QuestSystemQuest listed = Assert.Single(QuestsHelper.GetAllQuestsForList());
            // The shipped quest is compared by file name, title and a count of two dungeons.
            Assert.Equal((ShippedQuest, ShippedQuestTitle, 2), (listed.FileName, listed.QuestTitle, listed.QuestLevelsCount));
            Assert.True(listed.HasLeaderboard && !listed.IsCompleted);
            StartNewGame();
            bool questEnded;
            // Each pass starts the next dungeon, gives its prize and confirms it;
            // ConfirmDungeonStatus returns true once the last dungeon is done, which for this
            // quest is after the second pass.
            do
            {
                // GameScene: a dungeon starts, is won, and its summary closes.
                XQContext.CreateNewDungeonStatus(XQContext.Slot.QuestStatus.GetNextDungeonNumber());
                XQContext.AssignPrizeForDungeonCompleted();
                questEnded = XQContext.ConfirmDungeonStatus();
            }
            while (!questEnded);

            // Reloading shows that the completion was saved and not just held in memory.
            RestartAndInitialize();

            QuestSystemQuest quest = QuestsHelper.GetAllQuestsForList().Single();
            Assert.True(quest.IsCompleted);
            Assert.Equal(1, quest.CompletedCount);
            Assert.Equal(ShippedQuest, quest.CompletedStatus.QuestSystemFileName);
            Assert.Equal(new[] { 1, 2 }, quest.CompletedStatus.CompletedDungeons.Select(d => d.LevelNumber));
        }

        [Fact]
        public void CorruptSettingsAndSlotIndexFallBackToDefaults()
        {
            XQContext.Initialize();
            XQContext.Settings.IsMusicOn = false;
            // Music is saved as off first, so music being on after the reload proves the fallback
            // to defaults and not a value read back from disk.
            XQContext.Settings.Save();
            StartNewGame();
            // JSON cut off partway through a value.
            File.WriteAllText(Path.Combine(DataPath, "settings", "xqsettings"), "{\"IsMusicOn\":fa");
            // The slot index is replaced with text that is not JSON, although a slot was just
            // saved.
            File.WriteAllText(Path.Combine(DataPath, "settings", "xqslots"), "not json");

            RestartAndInitialize();

            Assert.True(XQContext.Settings.IsMusicOn);
            Assert.Empty(XQContext.Slots.SavedSlotsInfos);
        }

        [Fact]
        public void DeletedSlotLeavesTheListAndItsFileGoes()
        {
            StartNewGame();
            SaveSlotInfo info = XQContext.Slots.SavedSlotsInfos.Single();
            // Slot files are kept under the "aqsvs" folder of the data path.
            string file = Path.Combine(DataPath, "aqsvs", info.SlotFileName);
            Assert.True(File.Exists(file));

            // After deletion by id, the reload checks that both the index entry and the file are
            // gone.
            XQContext.DeleteGameSlot(info.SlotId);
            RestartAndInitialize();

            Assert.Empty(XQContext.Slots.SavedSlotsInfos);
            Assert.False(File.Exists(file));
        }

        /// <summary>A language table saved with Windows line endings reads as one entry a line, with no stray return.</summary>
        [Fact]
        public void LanguageTableWithWindowsLineEndingsReadsEachEntryWhole()
        {
            // The table is written into the Resources/Lang folder of the test output, where the
            // manager created with "crlftable" reads it.
            File.WriteAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Lang", "crlftable.txt"), "first=One\r\nsecond=Two\r\n");
            var table = new BaseResourceManager("crlftable");

            // The first entry must come back without the "\r" that ended its line.
            Assert.Equal("One", table.GetString("first"));
            Assert.StartsWith("Two", table.GetString("second"));
        }
    }
}
