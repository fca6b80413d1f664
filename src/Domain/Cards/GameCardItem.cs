/*
 * Builds item cards: a constructor sets ItemType, then Init has GameCardItemHelper.InitItem fill
 * the cost, minimum level, sound and effect values for that type before the localized name and
 * description are resolved, so the description can show those values. Only ItemType and
 * IncreaseGold are written to JSON, under short keys. Every effect field is skipped by JSON and
 * XML, and calling the parameterless Init on a loaded card rebuilds them from the stored gold
 * amount. The remaining methods answer game rules (sellability, quest status, end-of-turn removal,
 * dice bonus, resale price) from those values.
 */
using System;
using System.Xml.Serialization;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using UnityEngine;
using Zenvodor.XQuest1.Engine.Language;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Domain.Cards
{
    public class GameCardItem : GameCard
    {
        /// <summary>
        /// Written to JSON as "it". It selects the InitItem case, the text resource keys and the
        /// image name.
        /// </summary>
        [JsonProperty("it")] public XQConsts.ItemCardTypes ItemType;

        /// <summary>
        /// Written to JSON as "ig". InitItem sets it for GoldChest and GoldPurse, and for other
        /// types only when the gold amount is positive.
        /// </summary>
        [JsonProperty("ig")] public int IncreaseGold;
        
        /// <summary>
        /// This field and the ones below are excluded from JSON and XML, so they are not saved and
        /// must be rebuilt by Init after loading.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsUnusable;
        
        /// <summary>
        /// Chosen at random by InitItem for SpawnMonster, so each call to Init may pick a different
        /// enemy type for the same card.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public XQConsts.EnemiesTypes SpawnEnemyType;
        
        [JsonIgnore]
        [XmlIgnore]
        public bool IsSpawnEnemy;
        
        [JsonIgnore]
        [XmlIgnore]
        public bool IsDoubleAttacksActions;
        
        /// <summary>
        /// Set to 1 or 2 by the IncreaseAttackTurn cases. GetDiceParameter reports it before the
        /// defense bonus.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int IncreaseAttackDiceOneTurn;
        
        /// <summary>
        /// A positive value keeps the card past the end of the turn (see IsRemovedEndOfTurn).
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int IncreaseDefenseDiceOneTurn;
        
        /// <summary>
        /// Set to 2 for AddLifePointsA and 4 for AddLifePointsB, and shown in their shared
        /// description text.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int IncreaseLifePointsNotOverMax;
        
        [JsonIgnore]
        [XmlIgnore]
        public int KeyType;
        
        [JsonIgnore]
        [XmlIgnore]
        public bool IsUnkillableOneTurn;
        
        [JsonIgnore]
        [XmlIgnore]
        public int DiscoverTrapsByRange;
        
        /// <summary>
        /// Leaves every field at its default and Name and Description unset until Init is called.
        /// </summary>
        public GameCardItem()
            : base()
        {

        }

        public GameCardItem(XQConsts.ItemCardTypes itemType, int goldAmount)
        {
            ItemType = itemType;
            Init(goldAmount);
        }

        public GameCardItem(XQConsts.ItemCardTypes itemType, int goldAmount, string assignedCardId)
        {
            ItemType = itemType;
            AssignedCardId = assignedCardId;
            Init(goldAmount);
        }

        /// <summary>
        /// Feeds the stored IncreaseGold back in. On a deserialized card this restores the derived
        /// fields without needing the original gold amount.
        /// </summary>
        public void Init()
        {
            Init(IncreaseGold);
        }

        /// <summary>
        /// InitStats must run first, because GetCardDescription formats IncreaseGold and the dice
        /// and life values that it sets. In the other order the text would show zeros.
        /// </summary>
        public void Init(int goldAmount)
        {
            InitStats(goldAmount);
            Name = GetCardName();
            Description = GetCardDescription();
        }

        /// <summary>
        /// For example, GoldChest gives "card-it-GoldChest".
        /// </summary>
        public override string GetImageFileNameNoPath()
        {
            return "card-it-" + ItemType.ToString();
        }

        /// <summary>
        /// Looks up the key "item" plus the type name, for example "itemGoldPurse". If the result
        /// is empty, or the lookup throws, the card falls back to the enum name.
        /// </summary>
        string GetCardName()
        {
            try
            {
                string name = string.Empty;
                string itemTypeName = ItemType.ToString();

                name = XCardsRes.GetString("item" + itemTypeName);
                if (string.IsNullOrEmpty(name))
                {
                    name = ItemType.ToString();
                }

                return name;
            }
            catch (Exception ex)
            {
                Debug.Log("Error getting item name: " + ex);
            }

            return ItemType.ToString();
        }


        /// <summary>
        /// Each case picks its resource key and fills in the matching value. Both life-point items
        /// share one key, and unlisted types use "item&lt;Type&gt;Desc". An empty lookup result is
        /// kept as is; only an exception falls back to the enum name.
        /// </summary>
        string GetCardDescription()
        {
            try
            {
                switch (ItemType)
                {
                    case XQConsts.ItemCardTypes.EmptyChest:
                        return XCardsRes.GetString("itemEmptyChestDesc");

                    case XQConsts.ItemCardTypes.GoldChest:
                        return FormatString(XCardsRes.GetString("itemGoldChestDesc"), IncreaseGold);

                    case XQConsts.ItemCardTypes.GoldPurse:
                        return FormatString(XCardsRes.GetString("itemGoldPurseDesc"), IncreaseGold);

                    case XQConsts.ItemCardTypes.AddLifePointsA:
                        return FormatString(XCardsRes.GetString("itemAddLifePointsDesc"), IncreaseLifePointsNotOverMax);

                    case XQConsts.ItemCardTypes.AddLifePointsB:
                        return FormatString(XCardsRes.GetString("itemAddLifePointsDesc"), IncreaseLifePointsNotOverMax);

                    case XQConsts.ItemCardTypes.SpawnMonster:
                        return XCardsRes.GetString("itemSpawnMonsterDesc");

                    case XQConsts.ItemCardTypes.DoubleAttack:
                        return XCardsRes.GetString("itemDoubleAttackDesc");

                    case XQConsts.ItemCardTypes.DoubleMovement:
                        return XCardsRes.GetString("itemDoubleMovementDesc");
                        
                    case XQConsts.ItemCardTypes.IncreaseAttackTurnA:
                        return FormatString(XCardsRes.GetString("itemIncreaseAttackTurnADesc"), IncreaseAttackDiceOneTurn);

                    case XQConsts.ItemCardTypes.IncreaseAttackTurnB:
                        return FormatString(XCardsRes.GetString("itemIncreaseAttackTurnBDesc"), IncreaseAttackDiceOneTurn);

                    case XQConsts.ItemCardTypes.IncreaseDefenseTurnA:
                        return FormatString(XCardsRes.GetString("itemIncreaseDefenseTurnADesc"), IncreaseDefenseDiceOneTurn);

                    case XQConsts.ItemCardTypes.IncreaseDefenseTurnB:
                        return FormatString(XCardsRes.GetString("itemIncreaseDefenseTurnBDesc"), IncreaseDefenseDiceOneTurn);

                    default:
                        return XCardsRes.GetString("item" + ItemType.ToString() + "Desc");
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Error getting item description: " + ex);
            }

            return ItemType.ToString();
        }

        public bool IsQuestItem()
        {
            return CardsHelper.IsQuestItem(ItemType);
        }

        /// <summary>
        /// Chests, purses and monster spawns cannot be sold. Every other type, quest items
        /// included, can.
        /// </summary>
        public bool IsSellable()
        {
            return ItemType != XQConsts.ItemCardTypes.EmptyChest
                   && ItemType != XQConsts.ItemCardTypes.GoldChest
                   && ItemType != XQConsts.ItemCardTypes.GoldPurse
                   && ItemType != XQConsts.ItemCardTypes.SpawnMonster;
        }

        protected void InitStats(int goldAmount)
        {
            GameCardItemHelper.InitItem(this, goldAmount);
        }

        /// <summary>
        /// A card is removed unless it grants a defense bonus or one-turn immunity. For example,
        /// IncreaseAttackTurnA is removed and IncreaseDefenseTurnA stays.
        /// </summary>
        public bool IsRemovedEndOfTurn()
        {
            return !(IncreaseDefenseDiceOneTurn > 0 || IsUnkillableOneTurn);
        }

        /// <summary>
        /// Attack takes precedence over defense. Each InitItem case sets at most one of the two, so
        /// for items set up there the order only matters for cards changed elsewhere.
        /// </summary>
        public int GetDiceParameter()
        {
            if (IncreaseAttackDiceOneTurn > 0)
            {
                return IncreaseAttackDiceOneTurn;
            }
            else if (IncreaseDefenseDiceOneTurn > 0)
            {
                return IncreaseDefenseDiceOneTurn;
            }
            return 0;
        }

        /// <summary>
        /// Returns the base backing field directly, with no adjustment.
        /// </summary>
        protected override int GetGoldCost()
        {
            return _goldCost;
        }

        public int GetSellCost()
        {
            // sell for 20% of cost
            int cost = ((int)((float)GoldCost * 0.2f));

            // Worked example: GoldCost 180 gives 36, which rounds down to 35. GoldCost 100 gives
            // 20, which stays 20.
            cost -= (cost % 5); // round down to nearest 5

            return cost;
        }
    }

    /// <summary>
    /// Holds the per-type table of item stats used by GameCardItem.InitStats.
    /// </summary>
    public class GameCardItemHelper
    {
        /// <summary>
        /// Only assigns fields and never clears them. Running it again on an initialized item keeps
        /// any value that the chosen case does not touch.
        /// </summary>
        public static void InitItem(GameCardItem item, int goldAmount)
        {
            switch (item.ItemType)
            {
                case XQConsts.ItemCardTypes.AddLifePointsA:
                    item.GoldCost = 100; // 100
                    item.MinLevelPct = 15; //15
                    item.SfxName = "sfx-spell-buff3";
                    item.IncreaseLifePointsNotOverMax = 2;
                    break;

                case XQConsts.ItemCardTypes.AddLifePointsB:
                    item.GoldCost = 200; // 200
                    item.MinLevelPct = 15; //15
                    item.SfxName = "sfx-spell-buff3";
                    item.IncreaseLifePointsNotOverMax = 4;
                    break;

                case XQConsts.ItemCardTypes.DoubleAttack:
                    item.GoldCost = 200; // 200
                    item.MinLevelPct = 14; //14
                    item.SfxName = "sfx-spell-buff6";
                    item.IsDoubleAttacksActions = true;
                    break;

                case XQConsts.ItemCardTypes.IncreaseAttackTurnA:
                    item.GoldCost = 100; // 100
                    item.MinLevelPct = 14; //14
                    item.SfxName = "sfx-spell-buff1";
                    item.IncreaseAttackDiceOneTurn = 1;
                    break;

                case XQConsts.ItemCardTypes.IncreaseAttackTurnB:
                    item.GoldCost = 180; // 180
                    item.MinLevelPct = 14; //14
                    item.SfxName = "sfx-spell-buff1";
                    item.IncreaseAttackDiceOneTurn = 2;
                    break;

                case XQConsts.ItemCardTypes.IncreaseDefenseTurnA:
                    item.GoldCost = 100; // 100
                    item.MinLevelPct = 14; //14
                    item.SfxName = "sfx-spell-buff1";
                    item.IncreaseDefenseDiceOneTurn = 1;
                    break;

                case XQConsts.ItemCardTypes.IncreaseDefenseTurnB:
                    item.GoldCost = 180; // 180
                    item.MinLevelPct = 14; //14
                    item.SfxName = "sfx-spell-buff1";
                    item.IncreaseDefenseDiceOneTurn = 2;
                    break;

                // The gold amount is taken as given, with no check for zero or a negative value.
                case XQConsts.ItemCardTypes.GoldChest:
                    item.IncreaseGold = goldAmount;
                    break;

                case XQConsts.ItemCardTypes.GoldPurse:
                    item.IncreaseGold = goldAmount;
                    break;

                case XQConsts.ItemCardTypes.EmptyChest:
                    break;

                case XQConsts.ItemCardTypes.SpawnMonster:
                    item.IsSpawnEnemy = true;
                    item.SpawnEnemyType = LevelHelper.GetRandomSpawnEnemyType();
                    break;

                // For unlisted types a zero or negative gold amount leaves IncreaseGold unchanged.
                // A card reloaded through Init() therefore keeps its stored gold.
                default:
                    if (goldAmount > 0)
                    {
                        item.IncreaseGold = goldAmount;
                    }
                    break;

            } // switch
        }

    }
}
