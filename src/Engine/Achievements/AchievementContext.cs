/*
 * Keeps the player's unlocked achievements and cumulative statistics in static state shared by the
 * whole game, and turns game events into unlocks. Load reads both from two encrypted, serialized
 * files and falls back to empty values when a read fails. The static constructor sets the same
 * empty values, so the event methods work even before Load. Each event method bumps a counter in
 * Stats, unlocks a code once the counter meets its limit from AchievementConsts, and reports
 * progress through Unity's Social API. Unlocking saves the achievement list at once, while Stats
 * is written only when SaveStats is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Common.Storage;
using Zenvodor.XQuest1.Items;

namespace Zenvodor.XQuest1.Engine.Achievements
{
    public class AchievementContext
    {
        /// <summary>
        /// Both files live in this folder. The achievement list and Stats are stored separately, so
        /// one can fail to load without losing the other.
        /// </summary>
        private const string PREF_FOLDER = "settings";
        private const string PREF_ACHS_NAME = "xqacccs";
        private const string PREF_STATS_NAME = "xqatts";

        /// <summary>
        /// UnlockAchievment adds a code only if Contains, which compares Code through
        /// Achievement.Equals, finds no match.
        /// </summary>
        public static List<Achievement> UnlockedAchievements;
        public static AchievementStats Stats; // Statistics since begining of the game, saved and loadded

        /// <summary>
        /// Set only when a code is newly added and never cleared here, so it keeps pointing at the
        /// latest unlock until the next one.
        /// </summary>
        public static Achievement LastUnlockedAchievement;

        static AchievementContext()
        {
            AchievementContext.Stats = new AchievementStats();
            AchievementContext.UnlockedAchievements = new List<Achievement>();
        }

        public AchievementContext()
        {
        }

        public static void Load()
        {
            // Reset first, so that a missing or unreadable file leaves an empty list or fresh
            // Stats rather than the values held before this call.
            AchievementContext.UnlockedAchievements = new List<Achievement>();
            AchievementContext.Stats = new AchievementStats();

            // Load Accomplished
            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_ACHS_NAME))
                {
                    byte[] enc = StorageEngine.ReadFileBytes(PREF_FOLDER, PREF_ACHS_NAME);
                    string decrypted = EncryptionHelper.DecryptFromBytes_AesToString(enc);
                    // A null result is caught by the checks after both blocks and replaced with an
                    // empty list.
                    AchievementContext.UnlockedAchievements = ObjectHelper<List<Achievement>>.JSonDeserialize(decrypted);
                }
            }
            catch (Exception exc)
            {
                Debug.LogError("Error loading achievemnts: " + exc);
            }

            // Load statistices
            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_STATS_NAME))
                {
                    byte[] enc = StorageEngine.ReadFileBytes(PREF_FOLDER, PREF_STATS_NAME);
                    string decrypted = EncryptionHelper.DecryptFromBytes_AesToString(enc);
                    // Each file has its own try block, so a corrupt stats file still leaves the
                    // loaded achievements in place.
                    AchievementContext.Stats = ObjectHelper<AchievementStats>.JSonDeserialize(decrypted);
                }
            }
            catch (Exception exc)
            {
                Debug.LogError("Error loading achievemnts stats: " + exc);
            }

            if (AchievementContext.UnlockedAchievements == null)
                AchievementContext.UnlockedAchievements = new List<Achievement>();

            if (AchievementContext.Stats == null)
                AchievementContext.Stats = new AchievementStats();

            // Title and Description are not serialized, so they are rebuilt from each code after
            // loading.
            foreach (var ach in AchievementContext.UnlockedAchievements)
            {
                ach.Init();
            }
        }


        /// <summary>
        /// Serializes and encrypts the whole list on every call. Any exception is swallowed, so
        /// callers get no sign of a failed write.
        /// </summary>
        public static void SaveAchievements()
        {
            try
            {
                string achStr = ObjectHelper<List<Achievement>>.JSonSerialize(UnlockedAchievements);
                byte[] enc = EncryptionHelper.EncryptToBytes_Aes(achStr);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_ACHS_NAME, enc);
            }
            catch
            {
            }
        }

        /// <summary>
        /// No event method in this class calls this, so counter changes are saved only when other
        /// code calls SaveStats.
        /// </summary>
        public static void SaveStats()
        {
            try
            {
                string achStr = ObjectHelper<AchievementStats>.JSonSerialize(Stats);
                byte[] enc = EncryptionHelper.EncryptToBytes_Aes(achStr);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_STATS_NAME, enc);
            }
            catch
            {
            }
        }

        // Achievement unlocking area
        //
        private static void UnlockAchievment(string code)
        {
            // A repeated unlock of the same code adds nothing and does not save, but still reports
            // 100 percent again. Once a threshold is passed, every later event re-reports it.
            try
            {
                // The temporary Achievement exists only for the Equals comparison on Code, and its
                // constructor also runs Init.
                if (!UnlockedAchievements.Contains(new Achievement(code)))
                {
                    LastUnlockedAchievement = new Achievement(code);
                    UnlockedAchievements.Add(LastUnlockedAchievement);
                    SaveAchievements();
                }

                ReportAchievementProgress(code);
            }
            catch
            {
            }
        }

        public static bool IsAchievementUnlocked(string code)
        {
            return UnlockedAchievements.Contains(new Achievement(code));
        }

        public static void EnemyKilled(Enemy enemy)
        {
            try
            {
                // A non-empty EvokerCharId marks an evoked creature. Such a kill counts toward
                // both the evoked counter and the total below.
                if (!String.IsNullOrEmpty(enemy.EvokerCharId))
                {
                    Stats.evokedCreaturesKilled++;
                    if (Stats.evokedCreaturesKilled >= AchievementConsts.KILLED_EVOKED_LIMIT)
                        UnlockAchievment(AchievementConsts.KILLED_EVOKED_CODE);

                    ReportAchievementProgress(AchievementConsts.KILLED_EVOKED_CODE, 1, AchievementConsts.KILLED_EVOKED_LIMIT);
                }

                Stats.creaturesKilled++;

                // The tiers are checked independently: at 500 kills all three conditions hold, and
                // the tiers already unlocked only re-report 100 percent.
                if (Stats.creaturesKilled >= AchievementConsts.KILLED_CREATURES_LOW_LIMIT)
                    UnlockAchievment(AchievementConsts.KILLED_CREATURES_LOW_CODE);
                if (Stats.creaturesKilled >= AchievementConsts.KILLED_CREATURES_MED_LIMIT)
                    UnlockAchievment(AchievementConsts.KILLED_CREATURES_MED_CODE);
                if (Stats.creaturesKilled >= AchievementConsts.KILLED_CREATURES_HIGH_LIMIT)
                    UnlockAchievment(AchievementConsts.KILLED_CREATURES_HIGH_CODE);

                // Each kill reports one step of each tier, whether or not that tier is already
                // unlocked. For example, 1 of 50 is 2 percent and 1 of 500 is 0.2 percent.
                ReportAchievementProgress(AchievementConsts.KILLED_CREATURES_LOW_CODE, 1, AchievementConsts.KILLED_CREATURES_LOW_LIMIT);
                ReportAchievementProgress(AchievementConsts.KILLED_CREATURES_MED_CODE, 1, AchievementConsts.KILLED_CREATURES_MED_LIMIT);
                ReportAchievementProgress(AchievementConsts.KILLED_CREATURES_HIGH_CODE, 1, AchievementConsts.KILLED_CREATURES_HIGH_LIMIT);
            }
            catch
            {
            }
        }

        public static void DiceRolled()
        {
            try
            {
                Stats.diceRolled++;
                if (Stats.diceRolled >= AchievementConsts.DICE_ROLLED_LIMIT)
                    UnlockAchievment(AchievementConsts.DICE_ROLLED_CODE);

                ReportAchievementProgress(AchievementConsts.DICE_ROLLED_CODE, 1, AchievementConsts.DICE_ROLLED_LIMIT);
            }
            catch
            {
            }
        }

        public static void EquipmentPurchased(GameCardEquipment equipment)
        {
            try
            {
                // Adds the item's GoldCost, so progress follows gold amounts: a 500-gold purchase
                // reports 0.5 percent of the 100000 limit.
                Stats.totalGoldSpent += equipment.GoldCost;
                if (Stats.totalGoldSpent >= AchievementConsts.GOLD_SPENT_LIMIT)
                    UnlockAchievment(AchievementConsts.GOLD_SPENT_CODE);

                // The list is created on demand because Stats may hold null for it here.
                if (Stats.purchasedEquipments == null)
                    Stats.purchasedEquipments = new List<XQConsts.EquipCardTypes>();
                // Only an unseen EquipmentType is added, so repeat purchases of one type leave the
                // count unchanged.
                if (!Stats.purchasedEquipments.Contains(equipment.EquipmentType))
                    Stats.purchasedEquipments.Add(equipment.EquipmentType);
                if (Stats.purchasedEquipments.Count >= AchievementConsts.PURCHASED_EQUIPS_TYPES_LIMIT)
                    UnlockAchievment(AchievementConsts.PURCHASED_EQUIPS_TYPES_CODE);

                ReportAchievementProgress(AchievementConsts.GOLD_SPENT_CODE, equipment.GoldCost, AchievementConsts.GOLD_SPENT_LIMIT);
            }
            catch
            {
            }
        }

        public static void IAPPurchased()
        {
            try
            {
                // Every call unlocks the same code with no counter; only the first call adds and
                // saves it.
                UnlockAchievment(AchievementConsts.PURCHASED_IAP_ITEM_CODE);
            }
            catch
            {
            }
        }

        public static void EquipmentSold(GameCardEquipment equipment)
        {
            try
            {
                // Adds the item's SellCost, so a SellCost of 250 reports 0.5 percent of the 50000
                // limit.
                Stats.totalGoldFromSales += equipment.SellCost;
                if (Stats.totalGoldFromSales >= AchievementConsts.GOLD_FROM_SALES_LIMIT)
                    UnlockAchievment(AchievementConsts.GOLD_FROM_SALES_CODE);

                ReportAchievementProgress(AchievementConsts.GOLD_FROM_SALES_CODE, equipment.SellCost, AchievementConsts.GOLD_FROM_SALES_LIMIT);
            }
            catch
            {
            }
        }

        public static void EquipmentRepaired(GameCardEquipment equipment)
        {
        }

    
        public static void QuestCompleted(QuestStatus questStatus, int gameMode, List<Hero> playerHeroes)
        {
            try
            {
                // Quests whose system file name starts with Tutorial unlock nothing, and the check
                // is case-sensitive.
                if (!questStatus.QuestSystemFileName.StartsWith("Tutorial"))
                {
                    // Only Primary quests unlock here. A gameMode of 1 selects the HC code, and
                    // any other value selects the normal one.
                    if (questStatus.Quest.QuestType == XQConsts.QuestTypes.Primary)
                    {
                        if (gameMode == 1)
                            UnlockAchievment(AchievementConsts.QUEST_COMPLETE_PRIMARY_HC_CODE);
                        else
                            UnlockAchievment(AchievementConsts.QUEST_COMPLETE_PRIMARY_CODE);
                    }
                }
            }
            catch
            {
            }
        }

        public static void DungeonCompleted(QuestStatus questStatus, DungeonStatus dungeonStatus)
        {
            try
            {
                if (!questStatus.QuestSystemFileName.StartsWith("Tutorial"))
                {
                    // Every non-tutorial dungeon calls the unlock, so the first one unlocks and
                    // saves, and later ones only re-report.
                    UnlockAchievment(AchievementConsts.DUNGEON_COMPLETE_CODE);
                }
            }
            catch
            {
            }
        }

        public static void TrapDiscovered()
        {
            try
            {
                Stats.trapsDiscovered++;
                // The 50th discovery reaches TRAPS_DISCOVERED_LIMIT and unlocks, and each
                // discovery reports 2 percent.
                if (Stats.trapsDiscovered >= AchievementConsts.TRAPS_DISCOVERED_LIMIT)
                    UnlockAchievment(AchievementConsts.TRAPS_DISCOVERED_CODE);

                ReportAchievementProgress(AchievementConsts.TRAPS_DISCOVERED_CODE, 1, AchievementConsts.TRAPS_DISCOVERED_LIMIT);
            }
            catch
            {
            }
        }

        public static void TrapArmed()
        {
            try
            {
                // Armed and disarmed traps keep separate counters, each with a limit of 25, so
                // each step reports 4 percent.
                Stats.trapsArmed++;
                if (Stats.trapsArmed >= AchievementConsts.TRAPS_ARMED_LIMIT)
                    UnlockAchievment(AchievementConsts.TRAPS_ARMED_CODE);

                ReportAchievementProgress(AchievementConsts.TRAPS_ARMED_CODE, 1, AchievementConsts.TRAPS_ARMED_LIMIT);
            }
            catch
            {
            }
        }

        public static void TrapDisarmed()
        {
            try
            {
                Stats.trapsDisarmed++;
                if (Stats.trapsDisarmed >= AchievementConsts.TRAPS_DISARMED_LIMIT)
                    UnlockAchievment(AchievementConsts.TRAPS_DISARMED_CODE);

                ReportAchievementProgress(AchievementConsts.TRAPS_DISARMED_CODE, 1, AchievementConsts.TRAPS_DISARMED_LIMIT);
            }
            catch
            {
            }
        }

        public static void SpellCasted()
        {
            try
            {
                // Each cast reports 0.5 percent, one step of the 200 limit.
                Stats.spellsCasted++;
                if (Stats.spellsCasted >= AchievementConsts.SPELLS_CASTED_LIMIT)
                    UnlockAchievment(AchievementConsts.SPELLS_CASTED_CODE);

                ReportAchievementProgress(AchievementConsts.SPELLS_CASTED_CODE, 1, AchievementConsts.SPELLS_CASTED_LIMIT);
            }
            catch
            {
            }
        }

        public static void GoldFound(int goldAmount)
        {
            try
            {
                // Progress is by amount: finding 100 gold reports 0.5 percent of the 20000 limit.
                Stats.totalGoldFromSearch += goldAmount;
                if (Stats.totalGoldFromSearch >= AchievementConsts.GOLD_FOUND_LIMIT)
                    UnlockAchievment(AchievementConsts.GOLD_FOUND_CODE);

                ReportAchievementProgress(AchievementConsts.GOLD_FOUND_CODE, goldAmount, AchievementConsts.GOLD_FOUND_LIMIT);
            }
            catch
            {
            }
        }

        public static void ItemSearched()
        {
            try
            {
                // Counts searches, while empty results have their own counter in EmptyItemFound.
                Stats.itemsSearched++;
                if (Stats.itemsSearched >= AchievementConsts.ITEMS_SEARCHED_LIMIT)
                    UnlockAchievment(AchievementConsts.ITEMS_SEARCHED_CODE);

                ReportAchievementProgress(AchievementConsts.ITEMS_SEARCHED_CODE, 1, AchievementConsts.ITEMS_SEARCHED_LIMIT);
            }
            catch
            {
            }
        }

        public static void EmptyItemFound()
        {
            try
            {
                Stats.itemsEmptyFound++;
                if (Stats.itemsEmptyFound >= AchievementConsts.ITEMS_EMPTY_FOUND_LIMIT)
                    UnlockAchievment(AchievementConsts.ITEMS_EMPTY_FOUND_CODE);

                ReportAchievementProgress(AchievementConsts.ITEMS_EMPTY_FOUND_CODE, 1, AchievementConsts.ITEMS_EMPTY_FOUND_LIMIT);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reports to the social platform: an unlock as 100 %, a progress step as progress/total
        /// in percent. Every unlock and progress report passes through here and any error is only
        /// logged.
        /// </summary>
        private static void ReportAchievementProgress(string achievementCode)
        {
            try
            {
                // The callback ignores the success flag, so a rejected report is neither retried
                // nor logged.
                Social.ReportProgress(achievementCode, 100.0, (bool success) => { });
            }
            catch (Exception exc)
            {
                LogHelper.LogDebug("Error: " + exc);
            }
        }

        private static void ReportAchievementProgress(string achievementCode, int progress, int total)
        {
            try
            {
                // Multiplying by 100.0 before dividing keeps the result fractional: 1 of 1000
                // gives 0.1 instead of an integer 0.
                Social.ReportProgress(achievementCode, progress * 100.0 / total, (bool success) => { });
            }
            catch (Exception exc)
            {
                LogHelper.LogDebug("Error: " + exc);
            }
        }
    }
}
