/*
 * Decides rewards for searching an item or an area and for killing an enemy. Three public entry
 * points turn their situation into flags for GetSearchResult, which draws one outcome by weight:
 * equipment, consumable, gold or a spawned monster. Luck raises only the equipment, consumable and
 * armory weights. Item searches first mark the item searched, honour a prize card or prize gold
 * fixed on the item, and report achievements.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine.Achievements;
using Zenvodor.XQuest1.Items;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class ItemSearchHandler
    {
        /// <summary>
        /// Generates result for search items. If specialCardId is given thrn the return value related to this specialcard.
        /// </summary>
        private static ItemSearchHandlerResult GetSearchResult(LevelCharacter character, Level level, bool isAreaSearch, bool isSearchableItem,
            bool isChestNormal, bool isChestLocked, int chestKeyType,
            bool isArmory, bool isKillNormal, bool isKillBoss, int specialCardId)
        {
            // Starts as an empty chest with no equipment; this is what comes back when no weighted
            // band is hit.
            ItemSearchHandlerResult result = new ItemSearchHandlerResult();

            // Gives special card back
            if (specialCardId > 0)
            {
                XQConsts.EquipCardTypes equipCardType = CardsHelper.GetSpecialCardType(specialCardId);
                // An unknown special card type does not return here but falls through to the
                // normal weighted draw.
                if (equipCardType != XQConsts.EquipCardTypes.unknown)
                {
                    result.FoundEquipmentType = equipCardType;
                    result.IsEquipmentBaseVersion = false;
                    result.IsEquipmentFound = true;
                    return result;
                }
            }

            // Die weights
            float monsterWeight = 0;
            float goldWeight = 0;
            float consumableWeight = 0;
            float equipmentWeight = 0;
            float heroArmoryLuck = 0;

            // What search result is possible
            bool hasFoundMonster = false;
            bool hasFoundGold = false;
            bool hasFoundConsumable = false;
            bool hasFoundEquipment = false;

            // Only the first true flag chooses the weights, and a locked chest weighs the same as
            // a normal one. With no flag set every weight is zero, so maxWeight is zero, no band
            // test passes and the empty default is returned.
            if (isAreaSearch)
            {
                monsterWeight = 4;
                consumableWeight = 2;
                equipmentWeight = 1;
            }
            else if (isSearchableItem)
            {
                monsterWeight = 3;
                goldWeight = 1;
                consumableWeight = 3;
                equipmentWeight = 2;
            }
            else if (isChestNormal || isChestLocked)
            {
                monsterWeight = 2;
                goldWeight = 1;
                consumableWeight = 4;
                equipmentWeight = 3;
            }
            else if (isKillNormal)
            {
                // A normal kill yields only monsters or equipment: before luck, 18 of 23 of the
                // range spawns a monster.
                monsterWeight = 18;
                equipmentWeight = 5;
            }
            else if (isKillBoss)
            {
                consumableWeight = 4;
                equipmentWeight = 1;
            }
            else if (isArmory)
            {
                // The armory has only this weight, so the draw lands in the equipment band
                // whatever the luck factor is.
                heroArmoryLuck = 1;
            }

            // Adjust weights to luck percentage
            float luckFactor = (1f + character.GetCurrentLuckFactor());
            if (luckFactor > 1)
            {
                consumableWeight = consumableWeight * luckFactor;
                equipmentWeight = equipmentWeight * luckFactor;
                heroArmoryLuck = heroArmoryLuck * luckFactor;
            }

            float maxWeight = monsterWeight + goldWeight + consumableWeight + equipmentWeight + heroArmoryLuck;
            // NextDouble lies in [0, 1), so rand lies in [0, maxWeight) and, with a positive
            // total, falls inside the cumulative bands below.
            var rand = (float)(XQGameContext.Rnd.NextDouble() * maxWeight);

            // Equipment, from the armory or found
            float steps = heroArmoryLuck + equipmentWeight;
            // Bands are checked cumulatively in a fixed order: armory and equipment, consumable,
            // gold, then monster. For example, a searchable item has bands [0,2), [2,5), [5,6)
            // and [6,9).
            if (rand < steps)
            {
                hasFoundEquipment = true;
            }
            else
            {
                // Consumable
                steps += consumableWeight;
                if (rand < steps)
                {
                    hasFoundConsumable = true;
                }
                else
                {
                    // Gold
                    steps += goldWeight;
                    if (rand < steps)
                    {
                        hasFoundGold = true;
                    }
                    else
                    {
                        // Spawn Monster
                        steps += monsterWeight;
                        if (rand < steps)
                        {
                            hasFoundMonster = true;
                        }
                    }
                }
            }

            // Set results
            if (hasFoundMonster)
            {
                result.FoundCardType = XQConsts.ItemCardTypes.SpawnMonster;
            }
            else if (hasFoundGold)
            {
                // Gold splits evenly between a purse and a chest, and LevelHelper supplies the
                // amount for each.
                int rndGold = XQGameContext.Rnd.Next(2);
                if (rndGold == 0)
                {
                    result.FoundCardType = XQConsts.ItemCardTypes.GoldPurse;
                    result.FoundGoldAmount = LevelHelper.GetGoldPurseAmount();
                }
                else
                {
                    result.FoundCardType = XQConsts.ItemCardTypes.GoldChest;
                    result.FoundGoldAmount = LevelHelper.GetGoldChestAmount();
                }
            }
            else if (hasFoundConsumable)
            {
                result.FoundCardType = CardsHelper.GetRandomConsumable();
            }
            else if (hasFoundEquipment)
            {
                // Random drops, like special cards, are marked as non-base equipment.
                GameCardEquipment eq = CardsHelper.GetRandomDropEquipment();

                result.FoundEquipmentType = eq.EquipmentType;
                result.IsEquipmentBaseVersion = false;
                result.IsEquipmentFound = true;
            }
            
            return result;
        }

        /// <summary>
        /// Return play search result for item
        /// </summary>
        public static ItemSearchHandlerResult GetRewardForSearchItem(LevelCharacter hero, Level level, LevelItem item)
        {
            // The item is marked searched before any reward is chosen, so every path through here
            // consumes it. A prize card wins over prize gold, and prize gold wins over the
            // weighted draw. A prize card of unknown type gives the empty default without drawing.
            ItemSearchHandlerResult result = new ItemSearchHandlerResult();

            item.SetHasBeenSearched();
            if (item.IsSpecial)
            {
                level.SetSpecialItemSearched();
            }

            // When there is a prize card assigned - then card is prior to other results
            if (item.PrizeCardId > 0)
            {
                XQConsts.EquipCardTypes equipCardType = CardsHelper.GetSpecialCardType(item.PrizeCardId);
                if (equipCardType != XQConsts.EquipCardTypes.unknown)
                {
                    result.FoundEquipmentType = equipCardType;
                    result.IsEquipmentFound = true;
                }
            }
            else if (item.PrizeGold > 0)
            {
                result.FoundCardType = XQConsts.ItemCardTypes.GoldChest;
                result.FoundGoldAmount = item.PrizeGold;
            }
            else
            {
                bool isCalculateSearchableItem = false;
                bool isCalculateNormalChest = false;
                bool isCalculateLockedChest = false;
                bool isCalculateArmory = false;
                int keyType = 0;

                // Armories use the armory weight, and chests are split by whether a key is
                // required. Every other item type counts as a searchable item.
                if (item.ItemType == XQConsts.LevelItemTypes.armory)
                {
                    isCalculateArmory = true;
                }
                else if (item.ItemType == XQConsts.LevelItemTypes.chest)
                {
                    if (item.RequiredKeyType > 0)
                    {
                        keyType = item.RequiredKeyType;
                        isCalculateLockedChest = true;
                    }
                    else
                    {
                        isCalculateNormalChest = true;
                    }
                }
                else
                {
                    isCalculateSearchableItem = true;
                }

                result = GetSearchResult(hero, level, false, isCalculateSearchableItem, 
                    isCalculateNormalChest, isCalculateLockedChest, keyType, isCalculateArmory,
                    false, false, 0);

            }

            // Every item search is counted, prize rewards included.
            AchievementContext.ItemSearched();
            
            // Only the default EmptyChest result with no equipment counts as an empty find.
            if (result.FoundCardType == XQConsts.ItemCardTypes.EmptyChest && !result.IsEquipmentFound)
            {
                AchievementContext.EmptyItemFound();
            }

            return result;
        }

        /// <summary>
        /// Area searches weigh 4 monster, 2 consumable and 1 equipment, so gold cannot be found.
        /// </summary>
        public static ItemSearchHandlerResult GetRewardForSearchArea(LevelCharacter hero, Level level)
        {
            ItemSearchHandlerResult result = GetSearchResult(hero, level, true, false, false, false, 0, false, false, false, 0);
            return result;
        }

        /// <summary>
        /// isNormal is tested before isBoss, and a known specialCardId returns that card before any
        /// draw.
        /// </summary>
        public static ItemSearchHandlerResult GetRewardForKill(LevelCharacter hero, Level level, bool isNormal, bool isBoss, int specialCardId)
        {
            ItemSearchHandlerResult result = GetSearchResult(hero, level, false, false, false, false, 0, false, isNormal, isBoss, specialCardId);
            return result;
        }

    }
}
