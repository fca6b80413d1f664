/*
 * Central static state for the game, shared by every screen: loaded settings, save slots, unlocked
 * purchases, leaderboards and the currently open save slot with its quest and dungeon progress.
 * Initialize runs LoadAll once, which loads the persisted objects before any step that reads them,
 * then sets up frame rate, quality, language, achievements, screen shape and ad state. A quest is
 * played through a save slot: CreateNewGameSlot or LoadSavedSlot fills Slot,
 * CreateNewDungeonStatus copies the quest's heroes, equipment and stats into a working dungeon
 * status, the StatsIncrease methods count events there, and ConfirmDungeonStatus merges the result
 * back and saves. SaveCurrentSlot writes both the slot index and the slot file.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common.Decorators;
using Zenvodor.XQuest1.Domain;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Achievements;
using Zenvodor.XQuest1.Engine.Leaderboards;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;
using UnityEngine;

namespace Zenvodor.XQuest1.Common
{

    public class XQContext
    {

        /// <summary>
        /// Set by Initialize after LoadAll finishes, so later calls to Initialize do nothing.
        /// </summary>
        public static bool IsInitialized;

        /// <summary>
        /// Starts true in CheckAdsEnabled and turns false only when the ad-removal product is found
        /// among the durable purchases.
        /// </summary>
        public static bool IsAdsEnabled;

        public static bool IsDemoVersion;

        public static bool IsPaidVersion;

        // Niestandardowy format ekranu (np. 4:3, 3:2, 16:10)
        public static bool IsDisplay43;

        /// <summary>
        /// Nothing in this class sets IsMediumScreen or IsLargeScreen.
        /// </summary>
        public static bool IsMediumScreen;

        public static bool IsLargeScreen;

        /// <summary>
        /// Holds the language code used by the text resources; InitLanguage copies it from
        /// Settings.AppLanguage and LoadTestEnvironment forces "en".
        /// </summary>
        public static string CurrentCulture;

        public static GameSettings Settings;

        public static HelpMessages HelpMsgs;

        public static GameGlobalResults GlobalResults;

        public static bool IsInterstitialRequested;

        public static bool IsInterstitialEndQuest;

        public static string MusicFilePlaying;

        public static GameSlots Slots;

        public static GameStatus GameStatus;

        /// <summary>
        /// The save slot being played; null until CreateNewGameSlot, LoadSavedSlot or the test
        /// setup assigns it, and most quest methods below dereference it without a null check.
        /// </summary>
        public static SaveSlotStatus Slot;

        public static GameUnlockedItems UnlockedItems;

        public static LeaderboardsLocal LeaderboardsLocalScores;

        /// <summary>
        /// TmpCompletedQuest and TmpQuestStats are filled by ConfirmDungeonStatus when the last
        /// dungeon of a quest is confirmed; LoadTestEnvironment fills all three with sample data.
        /// </summary>
        public static QuestSystemQuest TmpQuest;

        public static int TmpGameMode;

        public static QuestSystemQuest TmpCompletedQuest;

        public static QuestStats TmpQuestStats;

        public static XQConsts.HeroesModes HeroesManagementMode;

        public static string HeroesManagementCharId;

        /// <summary>
        /// Created with the class, so it is never null on first use.
        /// </summary>
        public static StackList<string> ScenesStack = new StackList<string>();

        // autostart testing

        public static bool IsTestAutoStart;

        public static string AutoStartReport;

        public static int AutoStartDungeonNumber;

        public static bool IsTestAutoStartCleanup;

        public static float XASHeroAtk;

        public static float XASHeroDef;

        public static float XASMonsterCount;

        public static float XASMonsterAtkMin;

        public static float XASMonsterAtkMax;

        public static float XASMonsterAtkAvg;

        public static float XASMonsterAtkSum;

        public static float XASMonsterDefMin;

        public static float XASMonsterDefMax;

        public static float XASMonsterDefAvg;

        public static float XASMonsterDefSum;

        public static float XASHeroDeaths;

        /// <summary>
        /// Has no initializer, so it stays null until something assigns it.
        /// </summary>
        public static Dictionary<string, int> XASKilledEnemies;

        /// <summary>
        /// Mode 1 is the only game mode treated as hardcore; CreateNewGameSlot stores the mode
        /// given by its caller, and the test setup uses 0.
        /// </summary>
        public static bool IsHardcoreMode
        {
            get { return XQContext.Slot.GameMode == 1; }
        }

        /// <summary>
        /// The loadOrigCulture argument does not change what this method does. An empty stored
        /// language is replaced with the application language from XQHelper and written back to
        /// Settings, so the next run keeps it.
        /// </summary>
        public static void InitLanguage(bool loadOrigCulture)
        {
            try
            {
                if (string.IsNullOrEmpty(XQContext.Settings.AppLanguage))
                {
                    XQContext.Settings.AppLanguage = XQHelper.GetApplicationLanguage();
                }
                XQContext.CurrentCulture = XQContext.Settings.AppLanguage;
                // Resets every text resource set so that strings are read again in the new
                // culture.
                CultureChanged();
                LogHelper.LogDebug("Loaded culture: " + XQContext.CurrentCulture);
            }
            catch (System.Exception ex)
            {
                // Any failure, including a null Settings, is only logged, leaving CurrentCulture
                // as it was before the failing step.
                Debug.Log("Error loading language: " + ex);
            }
        }

        /// <summary>
        /// Safe to call repeatedly; only the first call loads anything. The flag is set after
        /// LoadAll, so an exception thrown inside LoadAll leaves it false and a later call tries
        /// again.
        /// </summary>
        public static void Initialize()
        {
            if (!XQContext.IsInitialized)
            {
                XQContext.LoadAll();
                XQContext.IsInitialized = true;
            }
        }

        /// <summary>
        /// Re-evaluates ad state from UnlockedItems, so it must run after UnlockedItems is loaded.
        /// The AdsEngine is told only when ads become disabled; nothing here re-enables it.
        /// </summary>
        public static void CheckAdsEnabled()
        {
            try
            {
                XQContext.IsAdsEnabled = true;
                if (XQContext.IsProductPurchased("aq1_adspack1"))
                {
                    XQContext.IsAdsEnabled = false;
                    AdsEngine.Instance.OnAdsDisabled();
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        /// <summary>
        /// The product id is not inspected; any completed purchase triggers a full ad-state
        /// recheck.
        /// </summary>
        public static void IAPPurchased(string productId)
        {
            CheckAdsEnabled();
        }

        public static void LoadSlots()
        {
            XQContext.Slots = GameSlots.Load();
        }

        /// <summary>
        /// Order matters: Settings must be loaded before ApplyQualitySettings and InitLanguage read
        /// it, and UnlockedItems before CheckAdsEnabled looks up purchases.
        /// </summary>
        private static void LoadAll()
        {
            XQContext.Settings = GameSettings.Load();
            XQContext.HelpMsgs = HelpMessages.Load();
            XQContext.Slots = GameSlots.Load();
            XQContext.UnlockedItems = GameUnlockedItems.Load();
            XQContext.GlobalResults = GameGlobalResults.Load();
            XQContext.LeaderboardsLocalScores = LeaderboardsLocal.Load();
            XQContext.GameStatus = GameStatus.Load();

            XQContext.InitApplication();
            XQContext.CheckDeviceMemory();
            XQContext.ApplyQualitySettings();
            XQContext.InitLanguage(true);
            AchievementContext.Load();
            // 1920 x 1080 - widescreen 16:9; iPhone 4S -> 3:2; iPad -> 4:3
            // 1024/768=1.33
            try
            {
                // A tablet at 4:3 gives 1.33, below the 1.35 cut, so IsDisplay43 becomes true; a
                // 16:9 display gives about 1.78 and leaves it false. The flag is only ever set to
                // true here.
                float screenSizeRatio = ((float) Screen.width)/((float) Screen.height);
                if (screenSizeRatio < 1.35f)
                {
                    IsDisplay43 = true;
                }
            }
            catch
            {
            }
            // Runs last so the ad state reflects the purchases loaded above.
            XQContext.CheckAdsEnabled();
        }

        /// <summary>
        /// vSync is switched off because Unity ignores targetFrameRate while vSyncCount is above
        /// zero; with it off the game is capped at 35 frames per second.
        /// </summary>
        private static void InitApplication()
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 35;
        }

        /// <summary>
        /// Each listed resource set is reset so its strings are reloaded in CurrentCulture on next
        /// use. An exception in one reset is logged and skips the resets after it.
        /// </summary>
        public static void CultureChanged()
        {
            try
            {
                XAchievRes.Reset();
                XCardsRes.Reset();
                XHelpRes.Reset();
                XIAPRes.Reset();
                XRes.Reset();
                XUIRes.Reset();
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        /// <summary>
        /// Builds a fixed sandbox: fixed settings, English text, no purchases, ads on, the first
        /// quest from the list as both current and completed quest, and sample quest stats.
        /// </summary>
        private static void LoadTestEnvironment()
        {
            XQContext.Settings.IsMusicOn = true;
            XQContext.Settings.IsSoundOn = true;
            XQContext.Settings.IsMovementsFast = true;
            XQContext.Settings.IsMovementsSuper = false;
            XQContext.Settings.IsGameCameraControlsEnabled = false;
            XQContext.Settings.IsEnemyCameraStatic = false;
            XQContext.Settings.IsDiceHidden = false;
            XQContext.Settings.IsDiceLongDisplay = false;
            XQContext.CurrentCulture = "en";
            CultureChanged();
            XQContext.UnlockedItems = new GameUnlockedItems();
            XQContext.IsAdsEnabled = true;
            List<QuestSystemQuest> all = QuestsHelper.GetAllQuestsForList();
            XQContext.TmpQuest = QuestsHelper.GetLoadedQuest(all[0]);
            XQContext.TmpCompletedQuest = QuestsHelper.GetLoadedQuest(all[0]);
            QuestStats tmpStats = new QuestStats();
            tmpStats.EnemiesKilled = 24;
            tmpStats.DamageDone = 124;
            tmpStats.DamageTaken = 32;
            tmpStats.ItemsFound = 6;
            tmpStats.ItemsUsed = 3;
            tmpStats.GoldFound = 7800;
            tmpStats.SpellsUsed = 6;
            tmpStats.TotalTurns = 14;
            tmpStats.HeroesCount = 4;
            XQContext.TmpQuestStats = tmpStats;
            // The slot list is emptied first, so the else branch below builds a fresh test slot.
            XQContext.Slots.SavedSlotsInfos.Clear();
            if (XQContext.Slots.SavedSlotsInfos != null && XQContext.Slots.SavedSlotsInfos.Count > 0)
            {
                XQContext.Slot = SaveSlotStatus.Load(XQContext.Slots.SavedSlotsInfos.First());
                Slot.InitAfterLoad();
            }
            else
            {
                //TEST PROPS
                List<Hero> allHeroes = XQContext.GetAllHeroes();
                List<Hero> testHeroesGroup = new List<Hero>();
                testHeroesGroup.Add(
                    allHeroes.Where(x => (x).HeroType == XQConsts.HeroesTypes.barbarian).FirstOrDefault()
                );
                testHeroesGroup.Add(
                    allHeroes.Where(x => (x).HeroType == XQConsts.HeroesTypes.dwarf).FirstOrDefault()
                );
                testHeroesGroup.Add(
                    allHeroes.Where(x => (x).HeroType == XQConsts.HeroesTypes.druid).FirstOrDefault()
                );
                testHeroesGroup.Add(
                    allHeroes.Where(x => (x).HeroType == XQConsts.HeroesTypes.wizard).FirstOrDefault()
                );
                // Replaces the spell categories of any wizard with water, nature and fire, and of
                // any warmage with poison alone.
                foreach (Hero h in testHeroesGroup)
                {
                    if (h.HeroType == XQConsts.HeroesTypes.wizard) {
                        h.SpellsCategories = new List<XQConsts.SpellCategories>();
                        h.SpellsCategories.Add(XQConsts.SpellCategories.water);
                        h.SpellsCategories.Add(XQConsts.SpellCategories.nature);
                        h.SpellsCategories.Add(XQConsts.SpellCategories.fire);
                    } else if (h.HeroType == XQConsts.HeroesTypes.warmage) {
                        h.SpellsCategories = new List<XQConsts.SpellCategories>();
                        h.SpellsCategories.Add(XQConsts.SpellCategories.poison);
                    }
                }
                // Mode 0 creates a non-hardcore slot; the heroes are cloned into the slot, so the
                // edits below act on the slot's copies.
                CreateNewGameSlot(0, XQContext.TmpQuest, testHeroesGroup);
                XQContext.Slot.QuestStatus.PlayerGold = 15750;
                
                // Adds every equipment card of the six categories to the party stash, so all of
                // them are available during testing.
                XQContext.Slot.QuestStatus.Equipments.AddRange(
                    CardsHelper.GetAllEquipmentCards().Where(
                        x => x.EquipmentCategory == XQConsts.EquipCategories.Weapon
                    )
                );
                XQContext.Slot.QuestStatus.Equipments.AddRange(
                    CardsHelper.GetAllEquipmentCards().Where(
                        x => x.EquipmentCategory == XQConsts.EquipCategories.Armor
                    )
                ); 
                XQContext.Slot.QuestStatus.Equipments.AddRange(
                    CardsHelper.GetAllEquipmentCards().Where(
                        x => x.EquipmentCategory == XQConsts.EquipCategories.Shield
                    )
                ); 
                XQContext.Slot.QuestStatus.Equipments.AddRange(
                    CardsHelper.GetAllEquipmentCards().Where(
                        x => x.EquipmentCategory == XQConsts.EquipCategories.Helmet
                    )
                );
                XQContext.Slot.QuestStatus.Equipments.AddRange(
                    CardsHelper.GetAllEquipmentCards().Where(
                        x => x.EquipmentCategory == XQConsts.EquipCategories.Belt
                    )
                );
                XQContext.Slot.QuestStatus.Equipments.AddRange(
                    CardsHelper.GetAllEquipmentCards().Where(
                        x => x.EquipmentCategory == XQConsts.EquipCategories.Accessories
                    )
                );
                // Three item cards go to the first hero only.
                XQContext.Slot.QuestStatus.Heroes[0].Items.Add(new GameCardItem(XQConsts.ItemCardTypes.AddLifePointsA, 0));
                XQContext.Slot.QuestStatus.Heroes[0].Items.Add(new GameCardItem(XQConsts.ItemCardTypes.DoubleMovement, 0));
                XQContext.Slot.QuestStatus.Heroes[0].Items.Add(new GameCardItem(XQConsts.ItemCardTypes.IncreaseAttackTurnB, 0));                

                // Gives each hero a random starting set of gear, replacing whatever it had.
                foreach (Hero hero in XQContext.Slot.QuestStatus.Heroes)
                {
                    RandomizeHero(hero);
                }

                // Prepares the loaded slot before saving, as LoadSavedSlot does after a load.
                Slot.InitAfterLoad();
                XQContext.SaveCurrentSlot();
            }
        }

        private static void CheckDeviceMemory()
        {
        }

        /// <summary>
        /// A negative stored level falls back to 1 and is written back to Settings. The
        /// anti-aliasing value is assigned after SetQualityLevel so it overrides the one that comes
        /// with the chosen quality level.
        /// </summary>
        public static void ApplyQualitySettings()
        {
            if (XQContext.Settings.QualityLevel < 0)
            {
                XQContext.Settings.QualityLevel = 1;
            }
            QualitySettings.SetQualityLevel(
                (int)XQContext.Settings.QualityLevel, true
            );
            QualitySettings.antiAliasing = XQContext.Settings.QualityAALevel;
        }

        // create new save file
        public static void CreateNewGameSlot(int gameMode, QuestSystemQuest quest, List<Hero> teamHeroes)
        {
            XQContext.Slot = new SaveSlotStatus();
            XQContext.Slot.IsNewSlot = true;
            XQContext.Slot.GameMode = gameMode;
            XQContext.Slot.IsDownloadedQuest = quest.IsDownloaded;
            XQContext.Slot.LoadTime = System.DateTime.Now;
            XQContext.Slot.QuestStatus = new QuestStatus(); // force dispose old quest status
            XQContext.Slot.QuestStatus.QuestSystemFileName = quest.FileName;
            XQContext.Slot.QuestStatus.IsDownloadedQuest = quest.IsDownloaded;
            // The team is deep-cloned so later changes to slot heroes do not reach the list the
            // caller passed in.
            XQContext.Slot.QuestStatus.Heroes = ObjectHelper<List<Hero>>.Clone(teamHeroes);
            XQContext.Slot.QuestStatus.InitAfterLoad();
            // Any quest whose file name starts with "Tutorial" clears the stored help messages.
            if (quest.FileName.StartsWith("Tutorial"))
            {
                XQContext.HelpMsgs.Clear();
            }
        }

        /// <summary>
        /// Does nothing when no slot is open. A new slot gets a fresh SaveSlotInfo added to the
        /// slot list, with file name built from its id; an existing one reuses the entry found by
        /// id. Titles, dungeon progress and the playing flag are then refreshed from the quest
        /// status, the elapsed session time is added, and both the slot list and the slot file are
        /// written.
        /// </summary>
        public static void SaveCurrentSlot()
        {
            if (XQContext.Slot != null)
            {
                SaveSlotInfo slotInfo = null;
                if (XQContext.Slot.IsNewSlot)
                {
                    slotInfo = new SaveSlotInfo();
                    slotInfo.SlotId = XQContext.Slot.SlotId;
                    slotInfo.SlotFileName = "aqss_" + slotInfo.SlotId + ".xqqs";
                    slotInfo.GameMode = XQContext.Slot.GameMode;
                    slotInfo.IsDownloadedQuest = XQContext.Slot.IsDownloadedQuest;
                    slotInfo.QuestFileName = XQContext.Slot.QuestStatus.QuestSystemFileName;
                    XQContext.Slots.SavedSlotsInfos.Add(slotInfo);
                }
                else
                {
                    slotInfo = XQContext.Slots.GetSlotById(XQContext.Slot.SlotId);
                }
                // Titles are cleared first so a quest or level without translated data does not
                // keep stale text from an earlier save.
                slotInfo.QuestTitle = string.Empty;
                slotInfo.LevelTitle = string.Empty;
                if (
                    XQContext.Slot.QuestStatus != null &&
                    XQContext.Slot.QuestStatus.Quest != null &&
                    XQContext.Slot.QuestStatus.Quest.QuestInfo != null
                )
                {
                    EditorQuestInfo questInfo = XQContext.Slot.QuestStatus.Quest.QuestInfo;
                    EditorQuestTranslatedData qttd = questInfo.GetCurrentTranslatedData();
                    if (qttd != null)
                    {
                        slotInfo.QuestTitle = qttd.Title;
                        if (questInfo.LevelsFileNames != null)
                        {
                            slotInfo.DungeonNumber = XQContext.Slot.QuestStatus.GetNextDungeonNumber();
                            slotInfo.TotalDungeons = questInfo.LevelsFileNames.Count;
                        }
                    }
                    if (XQContext.Slot.QuestStatus.CurrentLevelInfo != null)
                    {
                        EditorLevelInfo levelInfo = XQContext.Slot.QuestStatus.CurrentLevelInfo;
                        qttd = levelInfo.GetCurrentTranslatedData();
                        if (qttd != null)
                        {
                            slotInfo.LevelTitle = qttd.Title;
                        }
                    }
                    if (XQContext.Slot.QuestStatus.PlayingDungeonStatus != null)
                    {
                        slotInfo.IsPlayingDungeon = true;
                    }
                    else
                    {
                        slotInfo.IsPlayingDungeon = false;
                    }
                }
                // A slot whose quest title could not be resolved shows "?" instead of an empty
                // title.
                if (string.IsNullOrEmpty(slotInfo.QuestTitle))
                {
                    slotInfo.QuestTitle = "?";
                }
                // Time since LoadTime is added to the running total; a gap of ten days or more is
                // not counted. LoadTime is then reset to now, so the next save adds only the time
                // since this one.
                System.TimeSpan slotPlayTime = System.DateTime.Now.Subtract(XQContext.Slot.LoadTime);
                if (slotPlayTime.TotalDays < 10)
                {
                    slotInfo.TotalPlayTimeTicks += slotPlayTime.Ticks;
                }
                slotInfo.SaveTime = System.DateTime.Now;
                // Clearing IsNewSlot makes later saves look the entry up by id instead of adding
                // it again to the list.
                XQContext.Slot.IsNewSlot = false;
                XQContext.Slot.LoadTime = System.DateTime.Now;
                // The slot list is saved before the slot file, both using the same SaveSlotInfo.
                XQContext.Slots.Save();
                XQContext.Slot.Save(slotInfo);
            }
        }

        public static void DeleteGameSlot(string slotId)
        {
            XQContext.Slots.DeleteSlotById(slotId);
        }

        /// <summary>
        /// LoadTime is reset after InitAfterLoad so play time counts from the moment loading
        /// finished.
        /// </summary>
        public static void LoadSavedSlot(SaveSlotInfo slotInfo)
        {
            XQContext.Slot = SaveSlotStatus.Load(slotInfo);
            Slot.InitAfterLoad();
            XQContext.Slot.LoadTime = System.DateTime.Now;
        }

        /// <summary>
        /// The dungeon works on deep copies of the quest's gold, heroes, equipment and stats, so
        /// losses in the dungeon leave the quest status unchanged until ConfirmDungeonStatus copies
        /// results back.
        /// </summary>
        public static void CreateNewDungeonStatus(int levelNumber)
        {
            XQContext.Slot.QuestStatus.PlayingDungeonStatus = new DungeonStatus();
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.LevelNumber = levelNumber;
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.PlayerGold = XQContext.Slot.QuestStatus.PlayerGold;
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.Heroes =
                ObjectHelper<List<Hero>>.Clone(XQContext.Slot.QuestStatus.Heroes);
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.Equipments =
                ObjectHelper<List<GameCardEquipment>>.Clone(XQContext.Slot.QuestStatus.Equipments);
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats =
                ObjectHelper<QuestStats>.Clone(XQContext.Slot.QuestStatus.Stats);
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.InitAfterLoad();
        }

        /// <summary>
        /// True when the playing level number reaches the number of level files, for example level
        /// 5 with 5 files. Requires a playing dungeon and a loaded quest, since none of these
        /// references is checked.
        /// </summary>
        public static bool IsLastDungeonInQuest()
        {
            return Slot.QuestStatus.PlayingDungeonStatus.LevelNumber >=
                   Slot.QuestStatus.Quest.QuestInfo.LevelsFileNames.Count;
        }

        /// <summary>
        /// The prize starts at 500 and grows by 50 for each level after the first: level 3 gives
        /// 500 + 2 × 50 = 600. Hardcore adds 20 percent, truncated to whole gold: 600 / 100 × 20 =
        /// 120, giving 720. The amount goes to the dungeon's gold, is stored as ResultBonusGold and
        /// is counted as gold found for the leaderboard score.
        /// </summary>
        public static void AssignPrizeForDungeonCompleted()
        {
            int levelNumber = XQContext.Slot.QuestStatus.PlayingDungeonStatus.LevelNumber;
            int prizeAmount = 500;
            if (levelNumber > 1)
            {
                prizeAmount += ((levelNumber - 1) * 50);
            }
            if (XQContext.IsHardcoreMode)
            {                
                int increaseAmount = (int)((prizeAmount / 100f) * 20);
                prizeAmount += increaseAmount;
            }
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.PlayerGold += prizeAmount;
            XQContext.Slot.QuestStatus.PlayingDungeonStatus.ResultBonusGold = prizeAmount;
            XQContext.StatsIncreaseGoldAmount(prizeAmount);
        }

        /// <summary>
        /// Requires Slot, a loaded quest and a playing dungeon. Achievements see the dungeon before
        /// the quest status changes. Returns true when the dungeon was the last one, in which case
        /// the quest is recorded as completed in GameStatus.
        /// </summary>
        public static bool ConfirmDungeonStatus()
        {
            bool completedWithSuccess = false;
            int levelNumber = XQContext.Slot.QuestStatus.PlayingDungeonStatus.LevelNumber;
            // Reaching or passing the last level number ends the quest; the dungeon's gold, stats
            // and record join the quest status either way.
            if (levelNumber >= XQContext.Slot.QuestStatus.Quest.QuestInfo.LevelsFileNames.Count)
            {
                completedWithSuccess = true;
            }
            AchievementContext.DungeonCompleted(
                XQContext.Slot.QuestStatus,
                XQContext.Slot.QuestStatus.PlayingDungeonStatus
            );
            XQContext.Slot.QuestStatus.PlayerGold = XQContext.Slot.QuestStatus.PlayingDungeonStatus.PlayerGold;
            XQContext.Slot.QuestStatus.CompletedDungeonStatuses.Add(
                new CompletedDungeonStatus(XQContext.Slot.QuestStatus.PlayingDungeonStatus)
            );
            // The quest stats are replaced by a clone of the dungeon stats, which began as a clone
            // of the quest stats, so they carry the running total.
            XQContext.Slot.QuestStatus.Stats =
                ObjectHelper<QuestStats>.Clone(XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats);
            if (!completedWithSuccess)
            {
                XQContext.Slot.QuestStatus.LastCompletedDungeonNumber = levelNumber;
                List<Hero> teamHeroes = XQContext.Slot.QuestStatus.PlayingDungeonStatus.Heroes;
				// Each hero is prepared for saving before the team is cloned back, so the quest
				// status stores the prepared copies.
				foreach (Hero hero in teamHeroes) {
                    hero.PrepareForSave(false);
				}
                XQContext.Slot.QuestStatus.Heroes =
                    ObjectHelper<List<Hero>>.Clone(XQContext.Slot.QuestStatus.PlayingDungeonStatus.Heroes);
                XQContext.Slot.QuestStatus.Equipments =
                    ObjectHelper<List<GameCardEquipment>>.Clone(XQContext.Slot.QuestStatus.PlayingDungeonStatus.Equipments);
                // The dungeon status is cleared before saving so the slot list records that no
                // dungeon is in progress.
                XQContext.Slot.QuestStatus.PlayingDungeonStatus = null;
                XQContext.SaveCurrentSlot();
                XQContext.Slot.QuestStatus.InitAfterLoad();
            }
            else
            {
                XQContext.TmpCompletedQuest = XQContext.Slot.QuestStatus.Quest;
                XQContext.TmpQuestStats = XQContext.Slot.QuestStatus.Stats;
                // The hero count comes from the quest-level heroes, which are not replaced by the
                // dungeon heroes on this path.
                XQContext.TmpQuestStats.HeroesCount = XQContext.Slot.QuestStatus.Heroes.Count;
                XQContext.Slot.QuestStatus.PlayingDungeonStatus = null;
                XQContext.SaveCurrentSlot();
                try
                {
                    if (XQContext.GameStatus != null)
                    {               
                        // A failure while storing the completed quest is logged and does not stop
                        // the method, so achievement stats are still saved and the result still
                        // returned.
                        XQContext.GameStatus.StoreQuestCompletedStatus(
                            new CompletedQuestStatus(XQContext.Slot.QuestStatus)
                        );
                    }   
                }
                catch (System.Exception ex)
                {
                    LogHelper.LogDebug("Error saving global status: " + ex);
                }
            }
            AchievementContext.SaveStats();
            return completedWithSuccess;
        }

        /// <summary>
        /// Removes only the first stash entry with the same AssignedCardId. Gold is added and the
        /// slot saved only if such an entry was found, but any hero equipping the item unequips it
        /// and the achievement is reported either way.
        /// </summary>
        public static void SellEquipment(GameCardEquipment item)
        {
            List<GameCardEquipment> equipmentsGroup = XQContext.Slot.QuestStatus.Equipments;
            bool mustSave = false;
            for (int i = 0; i < equipmentsGroup.Count; i++) {
                if (equipmentsGroup[i].AssignedCardId == item.AssignedCardId) {
                    equipmentsGroup.RemoveAt(i);
                    mustSave = true;
                    break;
                }
            }
            Hero heroEquipping = CardsHelper.GetHeroEquippingItem(item, XQConsts.HeroesModes.Quest);
            if (heroEquipping != null) {
                heroEquipping.UnequipItem(item);
            }
            if (mustSave) {
                XQContext.Slot.QuestStatus.PlayerGold += item.SellCost;
                XQContext.SaveCurrentSlot();
            }
            AchievementContext.EquipmentSold(item);            
        }

        /// <summary>
        /// Affordability is not checked here, so callers must confirm PlayerGold covers GoldCost
        /// first. The item object itself is added to the stash and the slot is saved at once.
        /// </summary>
        public static void BuyEquipment(GameCardEquipment item)
        {
            XQContext.Slot.QuestStatus.PlayerGold -= item.GoldCost;
            XQContext.Slot.QuestStatus.Equipments.Add(item);
            XQContext.SaveCurrentSlot();
            AchievementContext.EquipmentPurchased(item);            
        }

        /// <summary>
        /// Returns false when UnlockedItems or its product list has not been loaded yet.
        /// </summary>
        public static bool IsProductPurchased(string productId)
        {
            return XQContext.UnlockedItems != null && XQContext.UnlockedItems.IAPDurableProducts != null && 
					XQContext.UnlockedItems.IAPDurableProducts.Contains(productId);
        }

        /// <summary>
        /// Returns the slot's own list, so changes to it change the quest status directly.
        /// </summary>
        public static List<Hero> GetQuestHeroes()
        {
            List<Hero> heroes = XQContext.Slot.QuestStatus.Heroes;
            return heroes;
        }

        public static List<Hero> GetAllHeroes()
        {
            List<Hero> heroes = HeroStatsHelper.GetAllHeroes();
            return heroes;
        }

        /// <summary>
        /// Walking each hero's equipment from the end keeps the remaining indexes valid if an item
        /// is removed from hero.Equipments during the loop.
        /// </summary>
        public static void CheckHeroesEquipment()
        {
            List<Hero> heroes = XQContext.Slot.QuestStatus.Heroes;
            foreach (Hero hero in heroes)
            {
                for (int i = hero.Equipments.Count - 1; i >= 0; i--)
                {
                    GameCardEquipment equip = hero.Equipments[i];
                    if (!CardsHelper.IsEquipmentEquippable(equip, hero))
                    {
                        hero.UnequipItem(equip);
                        LogHelper.LogDebug("Force unequip item: " + equip.EquipmentType);
                    }
                }
            }
        }

        /// <summary>
        /// Needs an exact file name of "Tutorial", while CreateNewGameSlot clears help for any name
        /// starting with it.
        /// </summary>
        public static bool IsPlayingIntroQuest()
        {
            if (
                XQContext.Slot != null &&
                XQContext.Slot.QuestStatus != null &&
                XQContext.Slot.QuestStatus.QuestSystemFileName == "Tutorial"
            )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when no quest is loaded or when reading the flag throws.
        /// </summary>
        public static bool IsPlayingLeaderboardQuest()
        {
            try
            {
                if (XQContext.Slot != null && XQContext.Slot.QuestStatus != null && XQContext.Slot.QuestStatus.Quest != null)
                {
                    return IsLeaderboardQuest(XQContext.Slot.QuestStatus.Quest);
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
            return false;
        }

        /// <summary>
        /// A null quest throws inside the try, is logged, and yields false.
        /// </summary>
        public static bool IsLeaderboardQuest(QuestSystemQuest quest)
        {
            try
            {
                return quest.HasLeaderboard;                    
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
            return false;
        }

        /// <summary>
        /// Kills give 500 each, damage surplus 30 per point, gold 3 per unit, items found 250;
        /// items used cost 200 and spells 25; each turn under 100 adds 100. Using the test stats:
        /// 12000 + 2760 + 23400 + 1500 − 600 − 150 + 8600 = 47510. The score is raised to 0 if
        /// negative and then grows by the hero-count bonus fraction. The score is reported only
        /// when a leaderboard id exists, but it is returned in every case.
        /// </summary>
        public static int CalculateAndSubmitLeaderboardScore(QuestSystemQuest quest, QuestStats stats)
        {
            int score = 0;
            score += stats.EnemiesKilled * 500;
            if (stats.DamageDone > stats.DamageTaken)
            {
                score += ((stats.DamageDone - stats.DamageTaken) * 30);
            }
            score += (int)(stats.GoldFound * 3);
            score += stats.ItemsFound * 250;
            score -= stats.ItemsUsed * 200;
            score -= stats.SpellsUsed * 25;
            if (stats.TotalTurns < 100)
            {
                score += (100 - stats.TotalTurns) * 100;
            }                
            if (score < 0)
            {
                score = 0;      // Nie puszczamy w ogole niepoprawnego wyniku do leaderboard-i   
            }
            float heroesCountBonus = QuestsHelper.GetLeaderboardBonus(
                stats.HeroesCount, quest.QuestInfo.SuggestedTeamSize
            );
            score += (int)(score * heroesCountBonus);
            string leaderboardId = LeaderboardsHelper.GetLeaderboardId(quest);
            if (!string.IsNullOrEmpty(leaderboardId))
            {
                LeaderboardsHelper.ReportScore(
                    score, leaderboardId, (bool result) => {}
                );
            }
            else
            {
                LogHelper.LogDebug("ERROR LEADERBOARD ID IS NULL: " + quest.FileName);
            }
            return score;
        }

        /// <summary>
        /// Each StatsIncrease method updates the playing dungeon's stats, not the quest's; they are
        /// merged in ConfirmDungeonStatus. With no open slot or no dungeon in progress the null
        /// reference is caught and only logged, so the event is not counted.
        /// </summary>
        public static void StatsIncreaseEnemiesKilled()
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.EnemiesKilled++;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }            
        }

        public static void StatsIncreaseDamageDone(int amount)
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.DamageDone += amount;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }
        }

        public static void StatsIncreaseDamageTaken(int amount)
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.DamageTaken += amount;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }
        }

        public static void StatsIncreaseGoldAmount(int amount)
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.GoldFound += amount;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }
        }

        public static void StatsIncreaseItemsFound()
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.ItemsFound++;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }
        }

        public static void StatsIncreaseItemsUsed()
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.ItemsUsed++;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }
        }

        public static void StatsIncreaseSpellsUsed()
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.SpellsUsed++;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }
        }

        public static void StatsIncreaseTurns()
        {
            try
            {
                XQContext.Slot.QuestStatus.PlayingDungeonStatus.Stats.TotalTurns++;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("Leaderboard error: " + ex);
            }
        }

        /// <summary>
        /// Automatic saving on pause follows hardcore mode and nothing else.
        /// </summary>
        public static bool IsAutoSaveOnPaused()
        {
            return XQContext.IsHardcoreMode;
        }

        /// <summary>
        /// Randomization currently covers equipment only.
        /// </summary>
        public static void RandomizeHero(Hero hero)
        {
            XQContext.RandomizeHeroEquipment(hero);
        }

        /// <summary>
        /// Clears the hero's equipment, then picks at most one item per category from purchasable,
        /// equippable cards rated 0 to 5. The shield category is skipped for heroes that cannot use
        /// shields, and a category with no candidates is left empty.
        /// </summary>
        private static void RandomizeHeroEquipment(Hero hero)
        {
            hero.Equipments = new List<GameCardEquipment>();
            XQConsts.EquipCategories[] cats = new XQConsts.EquipCategories[]
            {
                XQConsts.EquipCategories.Weapon,
                XQConsts.EquipCategories.Armor,
                XQConsts.EquipCategories.Shield,
                XQConsts.EquipCategories.Helmet,
                XQConsts.EquipCategories.Belt,
                XQConsts.EquipCategories.Accessories
            };
            int ratingMin = 0;
            int ratingMax = 5;
            foreach (XQConsts.EquipCategories cat in cats)
            {
                if ((hero.IsShieldForbidden()) && (cat == XQConsts.EquipCategories.Shield))
                {
                    continue;
                }
                List<GameCardEquipment> opts = CardsHelper.GetAllEquipmentCards(cat).Where(
                    x => x.IsPurchasable && 
                        CardsHelper.IsEquipmentEquippable(x, hero) &&
                        x.Rating >= ratingMin && x.Rating <= ratingMax
                ).ToList();
                if (opts.Count > 0)
                {
                    int ofertPredef = 0;
                    // Rnd.Next(n) returns 0 to n − 1; with ofertPredef at 0 every index lands
                    // inside opts, so one candidate is picked with equal chance.
                    int itemIndex = XQGameContext.Rnd.Next((opts.Count + ofertPredef));
                    if (itemIndex < opts.Count)
                    {
                        hero.EquipItem(opts[itemIndex], true);
                    }
                }
            }
        }

    }
    
}
