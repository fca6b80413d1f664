/*
 * Defines the achievement codes and the thresholds that unlock them. Each code is the identifier
 * stored in Achievement.Code and reported to the social platform. Each LIMIT is compared with >=
 * against a running counter, so the counter reaching the limit exactly is enough to unlock it.
 */
namespace Zenvodor.XQuest1.Engine.Achievements
{
    public class AchievementConsts
    {
        /// <summary>
        /// For example, DICE_ROLLED_LIMIT of 1000 means the 1000th counted roll unlocks
        /// DICE_ROLLED_CODE, and each roll reports 0.1 percent of progress.
        /// </summary>
        public const int DICE_ROLLED_LIMIT = 1000;
        public const int KILLED_EVOKED_LIMIT = 25;
        /// <summary>
        /// The three KILLED_CREATURES limits share one kill counter, so at 200 kills both the low
        /// and the medium tiers are met.
        /// </summary>
        public const int KILLED_CREATURES_LOW_LIMIT = 50;
        public const int KILLED_CREATURES_MED_LIMIT = 200;
        public const int KILLED_CREATURES_HIGH_LIMIT = 500;
        /// <summary>
        /// Gold limits are summed amounts, not event counts: GOLD_SPENT_LIMIT adds each item's
        /// GoldCost, so 200 purchases at 500 gold reach it.
        /// </summary>
        public const int GOLD_SPENT_LIMIT = 100000;
        public const int GOLD_FROM_SALES_LIMIT = 50000;
        public const int TRAPS_DISCOVERED_LIMIT = 50;
        public const int TRAPS_ARMED_LIMIT = 25;
        public const int TRAPS_DISARMED_LIMIT = 25;
        public const int SPELLS_CASTED_LIMIT = 200;
        public const int GOLD_FOUND_LIMIT = 20000;
        public const int ITEMS_SEARCHED_LIMIT = 100;
        public const int ITEMS_EMPTY_FOUND_LIMIT = 50;
        /// <summary>
        /// Counts distinct equipment types bought, not purchases, so buying the same type twice
        /// counts once.
        /// </summary>
        public const int PURCHASED_EQUIPS_TYPES_LIMIT = 25;
        public const int QUEST_COMPLETE_SIDES_LIMIT = 5;
        public const int FOUND_ARCANE_LOW_LIMIT = 5;
        public const int FOUND_ARCANE_HIGH_LIMIT = 20;

        public const string KILLED_EVOKED_CODE = "aq3_killedevoked";
        public const string KILLED_CREATURES_LOW_CODE = "aq3_killedcreatlow";
        public const string KILLED_CREATURES_MED_CODE = "aq3_killedcreatmed";
        public const string KILLED_CREATURES_HIGH_CODE = "aq3_killedcreathigh";
        public const string DICE_ROLLED_CODE = "aq3_diceroll";
        public const string GOLD_SPENT_CODE = "aq3_goldspent";
        public const string GOLD_FROM_SALES_CODE = "aq3_goldfromsales";
        public const string TRAPS_DISCOVERED_CODE = "aq3_trapsdiscovered";
        public const string TRAPS_ARMED_CODE = "aq3_trapsarmed";
        public const string TRAPS_DISARMED_CODE = "aq3_trapsdisarmed";
        public const string SPELLS_CASTED_CODE = "aq3_spellscasted";
        public const string GOLD_FOUND_CODE = "aq3_goldfound";
        public const string ITEMS_SEARCHED_CODE = "aq3_itemsearched";
        public const string ITEMS_EMPTY_FOUND_CODE = "aq3_itemsempty";
        
        /// <summary>
        /// Codes without a paired limit, such as DUNGEON_COMPLETE_CODE, are unlocked by one event
        /// rather than by reaching a count.
        /// </summary>
        public const string DUNGEON_COMPLETE_CODE = "aq3_dungeoncompleted";
        public const string PURCHASED_EQUIPS_TYPES_CODE = "aq3_purchequiptypes";
        public const string PURCHASED_IAP_ITEM_CODE = "aq3_purchiapitem";
        public const string REACHED_HERO_LEVEL_2_CODE = "aq3_rcherolvl2";
        public const string REACHED_HERO_LEVEL_10_CODE = "aq3_rcherolvl10";
        public const string REACHED_HERO_LEVEL_15_CODE = "aq3_rcherolvl15";
        public const string KILLED_BOSS_1_CODE = "aq3_klboss1";
        public const string KILLED_BOSS_2_CODE = "aq3_klboss2";
        public const string KILLED_BOSS_3_CODE = "aq3_klboss3";
        public const string KILLED_BOSS_4_CODE = "aq3_klboss4";
        public const string KILLED_BOSS_5_CODE = "aq3_klboss5";
        public const string QUEST_COMPLETE_PRIMARY_CODE = "aq3_questprim";
        public const string QUEST_COMPLETE_SIDES_CODE = "aq3_questside";
        public const string QUEST_COMPLETE_MULTIPLAYER_CODE = "aq3_questmulti";
        public const string QUEST_COMPLETE_PRIMARY_HC_CODE = "aq3_questprimhc";
        public const string QUEST_COMPLETE_SIDES_HC_CODE = "aq3_questsidehc";
        public const string FOUND_ARCANE_LOW_CODE = "aq3_arcanelow";
        public const string FOUND_ARCANE_HIGH_CODE = "aq3_arcanehigh";
    }
}
