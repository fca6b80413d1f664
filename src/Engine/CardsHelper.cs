/*
 * Static helpers for equipment and item cards: sort keys and localized names for equipment
 * categories, a catalogue of every equipment card, filtered lists for the shop, for selling and
 * for equipping, random consumable and drop picks, and lookups of which hero holds an item. The
 * catalogue methods build new card objects on every call, and most list methods then narrow that
 * catalogue or a player list with a chain of filters. GetHeroEquippingItem reads the heroes from
 * XQContext.Slot.QuestStatus, so the sell and equip filters depend on that shared quest state. The
 * random picks draw from XQGameContext.Rnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common;
using static Zenvodor.XQuest1.Common.XQConsts;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;

namespace Zenvodor.XQuest1.Engine
{
    /// <summary>
    /// Holds only static members and keeps no state of its own, so every result is worked out from
    /// the arguments, the resources and the shared game context.
    /// </summary>
    public class CardsHelper
    {
        /// <summary>
        /// Gives the display order Weapon 0, Armor 1, Shield 2, Helmet 3, Belt 4, Accessories 5,
        /// which matches the order GetAllEquipmentCards concatenates them. Any other category gets
        /// 99, so it sorts after all of these.
        /// </summary>
        public static int GetEquipmentCategorySortIndex(EquipCategories equipCategory)
        {
            switch (equipCategory)
            {
                case EquipCategories.Weapon:
                    return 0;
                case EquipCategories.Armor:
                    return 1;
                case EquipCategories.Shield:
                    return 2;
                case EquipCategories.Helmet:
                    return 3;
                case EquipCategories.Belt:
                    return 4;
                case EquipCategories.Accessories:
                    return 5;
            }
            return 99;
        }

        /// <summary>
        /// Builds the label from the localized category text, then " - " and the localized
        /// subcategory text when the subcategory is not None. For example, Weapon with Sword gives
        /// the weapon text, " - ", then the sword text. A category outside the switch leaves the
        /// first part empty.
        /// </summary>
        public static string GetEquipmentCategoryName(GameCardEquipment equipment)
        {
            EquipCategories cat = equipment.EquipmentCategory;
            EquipSubCategories subCategory = equipment.EquipmentSubCategory;

            string strOut = string.Empty;
            switch (cat)
            {
                case EquipCategories.Armor:
                    strOut = XCardsRes.GetString("equipCategoryArmor");
                    break;
                case EquipCategories.Helmet:
                    strOut = XCardsRes.GetString("equipCategoryHelmet");
                    break;
                case EquipCategories.Shield:
                    strOut = XCardsRes.GetString("equipCategoryShield");
                    break;
                case EquipCategories.Weapon:
                    strOut = XCardsRes.GetString("equipCategoryWeapon");
                    break;
                case EquipCategories.Accessories:
                    strOut = XCardsRes.GetString("equipCategoryAccessories");
                    break;
                case EquipCategories.Belt:
                    strOut = XCardsRes.GetString("equipCategoryBelt");
                    break;
            }

            // When a subcategory other than None is not one of the listed cases, the " - "
            // separator is still appended, with no text after it.
            if (subCategory != EquipSubCategories.None)
            {
                strOut += " - ";
                switch (subCategory)
                {
                    case EquipSubCategories.Axe:
                        strOut += XCardsRes.GetString("equipSubCategoryAxe");
                        break;
                    case EquipSubCategories.Blade:
                        strOut += XCardsRes.GetString("equipSubCategoryBlade");
                        break;
                    case EquipSubCategories.Bow:
                        strOut += XCardsRes.GetString("equipSubCategoryBow");
                        break;
                    case EquipSubCategories.Hammer:
                        strOut += XCardsRes.GetString("equipSubCategoryHammer");
                        break;
                    case EquipSubCategories.Heavy:
                        strOut += XCardsRes.GetString("equipSubCategoryHeavy");
                        break;
                    case EquipSubCategories.Light:
                        strOut += XCardsRes.GetString("equipSubCategoryLight");
                        break;
                    case EquipSubCategories.Magic:
                        strOut += XCardsRes.GetString("equipSubCategoryMagic");
                        break;
                    case EquipSubCategories.Wand:
                        strOut += XCardsRes.GetString("equipSubCategoryWand");
                        break;
                    case EquipSubCategories.Spear:
                        strOut += XCardsRes.GetString("equipSubCategorySpear");
                        break;
                    case EquipSubCategories.Sword:
                        strOut += XCardsRes.GetString("equipSubCategorySword");
                        break;
                }
            }
            return strOut;
        }

        /// <summary>
        /// Matches on EquipmentType and IsBaseVersion instead of the object itself, so a card newly
        /// built by the catalogue still matches the player's owned copy of the same type and
        /// version. A null list gives false.
        /// </summary>
        public static bool IsEquipmentInList(List<GameCardEquipment> equips, GameCardEquipment card)
        {
            if (equips != null)
            {
                foreach (GameCardEquipment equip in equips)
                {
                    if (equip.EquipmentType == card.EquipmentType && equip.IsBaseVersion == card.IsBaseVersion)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsQuestItem(ItemCardTypes itemType)
        {
            return false;
        }

        public static bool IsEquipmentSellable(GameCardEquipment item)
        {
            return item.IsSellable;
        }

        /// <summary>
        /// True as soon as one hero may use the item. An empty hero list gives false, so such an
        /// item is dropped from the merchant list.
        /// </summary>
        private static bool IsEquipmentEquippableByAny(GameCardEquipment item, List<Hero> heroes)
        {
            foreach (Hero hero in heroes)
            {
                if (IsEquipmentEquippable(item, hero))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the hero's type is checked, through IsHeroAllowed. Level and other stats play no
        /// part here.
        /// </summary>
        public static bool IsEquipmentEquippable(GameCardEquipment item, Hero hero)
        {
            if (item.IsHeroAllowed(hero.HeroType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works on a copy of the player's list, so the caller's list is never shortened. A null or
        /// empty input gives a new empty list.
        /// </summary>
        public static List<GameCardEquipment> GetSellableEquipments(List<GameCardEquipment> playerEquipment, bool isFilterNotEquipped)
        {
            List<GameCardEquipment> equipsOut = new List<GameCardEquipment>();
            if (playerEquipment != null && playerEquipment.Count > 0)
            {
                equipsOut.AddRange(playerEquipment);
                // Walks from the end so that RemoveAt does not shift the entries still to be
                // visited. A forward loop would skip the element that follows each one removed.
                for (int i = equipsOut.Count - 1; i >= 0; i--)
                {
                    if (!IsEquipmentSellable(equipsOut[i]))
                    {
                        equipsOut.RemoveAt(i);
                    }
                    else if (isFilterNotEquipped)
                    {
                        Hero hero = GetHeroEquippingItem(equipsOut[i], HeroesModes.Quest);
                        if (hero != null)
                        {
                            equipsOut.RemoveAt(i);
                        }
                    }
                }
            }
            return equipsOut;
        }

        /// <summary>
        /// Returns the target hero's usable items of one category that no hero in the given mode
        /// already wears. An item the target hero wears is excluded too, because
        /// GetHeroEquippingItem returns any hero holding it.
        /// </summary>
        public static List<GameCardEquipment> GetEquippableEquipments(List<GameCardEquipment> equipments, HeroesModes heroesMode, Hero targetHero, EquipCategories equipCategory)
        {
            // ToList builds a new list, so the RemoveAt calls below do not change the caller's
            // list.
            equipments = equipments.Where(x => x.IsHeroAllowed(targetHero.HeroType) && x.EquipmentCategory == equipCategory).ToList();
            for (int i = equipments.Count - 1; i >= 0; i--)
            {
                Hero hero = GetHeroEquippingItem(equipments[i], heroesMode);
                if (hero != null)
                {
                    equipments.RemoveAt(i);
                }
            }
            return equipments;
        }

        /// <summary>
        /// Keeps the items whose IsSellable() is true, in a new list. The order is unchanged.
        /// </summary>
        public static List<GameCardItem> GetSellableItems(List<GameCardItem> heroItems)
        {
            List<GameCardItem> items = heroItems.Where(x => x.IsSellable()).ToList();
            return items;
        }

        public static List<GameCardItem> GetInventoryItems(LevelCharacter hero)
        {
            return hero.Items;
        }

        /// <summary>
        /// Starts from the full catalogue and keeps cards that are purchasable, that the player
        /// does not already own when they are unique, and that at least one hero can use. The
        /// optional filters then narrow the result further.
        /// </summary>
        public static List<GameCardEquipment> GetMerchantEquipments(List<Hero> heroes, int playerGold, List<GameCardEquipment> playerEquipment, ShopEquipmentFilters filters)
        {
            List<GameCardEquipment> equipments = GetAllEquipmentCards();

            // Ownership of a unique card is tested by type and version through IsEquipmentInList.
            // A null playerEquipment counts as owning nothing.
            List<GameCardEquipment> equipCards = equipments.Where(x => x.IsPurchasable && (!x.IsUnique || !IsEquipmentInList(playerEquipment, x))).ToList();
            equipCards = equipCards.Where(x => IsEquipmentEquippableByAny(x, heroes)).ToList();

            if (filters != null)
            {
                if (filters.IsFilterEquippable)
                {
                    equipCards = equipCards.Where(x => IsEquipmentEquippableByAny(x, heroes)).ToList();
                }
                if (filters.IsFilterPurchasable)
                {
                    // The player must have at least the cost. With 150 gold, a card costing 150 is
                    // kept and a card costing 151 is removed.
                    equipCards = equipCards.Where(x => x.GoldCost <= playerGold).ToList();
                }
                // Applied only when the filter has at least one hero type. A card passes when
                // IsAnyHeroAllowed accepts the list.
                if (filters.FilterHeroTypes != null && filters.FilterHeroTypes.Count > 0)
                {
                    equipCards = equipCards.Where(x => x.IsAnyHeroAllowed(filters.FilterHeroTypes)).ToList();
                }
            }

            return equipCards;
        }

        /// <summary>
        /// Picks one of the eight consumable types, using the index that Rnd.Next returns for the
        /// array length. Item types outside this array are never returned.
        /// </summary>
        public static ItemCardTypes GetRandomConsumable()
        {
            ItemCardTypes[] consumables = new[] {ItemCardTypes.AddLifePointsA, ItemCardTypes.AddLifePointsB, ItemCardTypes.DoubleAttack, ItemCardTypes.DoubleMovement, 
                                                ItemCardTypes.IncreaseAttackTurnA, ItemCardTypes.IncreaseAttackTurnB, ItemCardTypes.IncreaseDefenseTurnA, ItemCardTypes.IncreaseDefenseTurnB };
            int index = XQGameContext.Rnd.Next(consumables.Length);
            return consumables[index];
        }

        public static GameCardEquipment GetRandomDropEquipment()
        {
            List<GameCardEquipment> equipments = GetAllEquipmentCards();
            List<EquipCardTypes> playerEquipmentTypes = new List<EquipCardTypes>();
            // The pool is purchasable Weapon, Armor and Accessories cards. Shields, helmets and
            // belts can only come from the fallback below.
            List<GameCardEquipment> equipCards = equipments.Where(x => x.IsPurchasable && (x.EquipmentCategory == EquipCategories.Weapon || x.EquipmentCategory == EquipCategories.Armor || x.EquipmentCategory == EquipCategories.Accessories) && !playerEquipmentTypes.Contains(x.EquipmentType)).ToList();
            // If the pool is empty, the pick falls back to the whole catalogue, so a card is still
            // returned as long as the catalogue has any.
            if (equipCards.Count > 0)
            {
                int rndIndex = XQGameContext.Rnd.Next(equipCards.Count);
                return equipCards[rndIndex];
            }
            else
            {
                int rndIndex = XQGameContext.Rnd.Next(equipments.Count);
                return equipments[rndIndex];
            }
        }

        /// <summary>
        /// Concatenates the categories in sort-index order. Each call builds new card objects, so
        /// changes to a returned card do not reach later calls.
        /// </summary>
        public static List<GameCardEquipment> GetAllEquipmentCards()
        {
            List<GameCardEquipment> equipments = new List<GameCardEquipment>();

            equipments.AddRange(GetAllEquipmentCards(EquipCategories.Weapon));
            equipments.AddRange(GetAllEquipmentCards(EquipCategories.Armor));
            equipments.AddRange(GetAllEquipmentCards(EquipCategories.Shield));
            equipments.AddRange(GetAllEquipmentCards(EquipCategories.Helmet));
            equipments.AddRange(GetAllEquipmentCards(EquipCategories.Belt));
            equipments.AddRange(GetAllEquipmentCards(EquipCategories.Accessories));
            return equipments;
        }

        /// <summary>
        /// Each category is checked in its own if, so a category with no block gives an empty list
        /// and never throws.
        /// </summary>
        public static List<GameCardEquipment> GetAllEquipmentCards(EquipCategories equipCategory)
        {
            List<GameCardEquipment> equipments = new List<GameCardEquipment>();

            if (equipCategory == EquipCategories.Weapon)
            {
                equipments.Add(new GameCardEquipment(EquipCardTypes.Sword1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Sword2));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Sword3));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Hammer1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Hammer2));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Axe1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Axe2));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Axe3));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Spear1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Spear2));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Blade1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Blade2));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Wand1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Wand2));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Wand3));
                equipments.Add(new GameCardEquipment(EquipCardTypes.BlackSword));
                equipments.Add(new GameCardEquipment(EquipCardTypes.DwarvenHammer));
                equipments.Add(new GameCardEquipment(EquipCardTypes.BladeOfImmortals));
            }
            if (equipCategory == EquipCategories.Armor)
            {
                equipments.Add(new GameCardEquipment(EquipCardTypes.Armor_h1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Armor_l1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Armor_m1));
            }
            if (equipCategory == EquipCategories.Shield)
            {
                equipments.Add(new GameCardEquipment(EquipCardTypes.Shield1));
            }
            if (equipCategory == EquipCategories.Helmet)
            {
                equipments.Add(new GameCardEquipment(EquipCardTypes.Helmet_h1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Helmet_m1));
            }
            if (equipCategory == EquipCategories.Belt)
            {
                equipments.Add(new GameCardEquipment(EquipCardTypes.Belt_h1));
            }
            if (equipCategory == EquipCategories.Accessories)
            {
                equipments.Add(new GameCardEquipment(EquipCardTypes.Accessories1));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Accessories2));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Accessories3));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Accessories4));
                equipments.Add(new GameCardEquipment(EquipCardTypes.Accessories5));
                equipments.Add(new GameCardEquipment(EquipCardTypes.LightRune));
            }
            return equipments;
        }

        /// <summary>
        /// Maps a reward id to its special weapon. Any id other than 100, 200, 300 or 400 is logged
        /// and gives EquipCardTypes.unknown, which callers test for.
        /// </summary>
        public static EquipCardTypes GetSpecialCardType(int specialCardId)
        {
            try
            {
                if (specialCardId == 100)
                {
                    return EquipCardTypes.BladeOfImmortals;
                }
                if (specialCardId == 400)
                {
                    return EquipCardTypes.BlackSword;
                }
                if (specialCardId == 200)
                {
                    return EquipCardTypes.LightRune;
                }
                if (specialCardId == 300)
                {
                    return EquipCardTypes.DwarvenHammer;
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Error: " + ex);
            }
            // Reached when no id matched, and also after a caught exception. In both cases the
            // result is unknown.
            LogHelper.LogDebug("ERROR SPECIAL CARD ID NOT FOUND: " + specialCardId);
            return EquipCardTypes.unknown;
        }

        /// <summary>
        /// Each call returns a new spell card, so callers never share one instance.
        /// </summary>
        public static GameCardSpell GetReturnToNormalSpell()
        {
            GameCardSpell spellCard = new GameCardSpell(SpellCardTypes.ReturnToNormalForm);
            return spellCard;
        }

        public static string GetEnemiesDescription(List<EnemiesTypes> enemies)
        {
            string enemiesString = string.Empty;

            return enemiesString;
        }

        /// <summary>
        /// Returns the formatted text. If string.Format throws, for example on "{1}" with only one
        /// argument, the template is returned unchanged. Fills "{0} gold" with 5 to give "5 gold".
        /// </summary>
        public static string FormatString(string value, params object[] parameters)
        {
            try
            {
                return string.Format(value, parameters);
            }
            catch
            {
            }
            return value;
        }

        /// <summary>
        /// Joins the race names with commas and no spaces, then trims the trailing comma. For
        /// example, two heroes give "A,B". A null or empty list gives an empty string.
        /// </summary>
        public static string GetHeroesString(List<HeroesTypes> heroTypes)
        {
            string strOut = string.Empty;
            if (heroTypes != null && heroTypes.Count > 0)
            {
                foreach (HeroesTypes heroIndex in heroTypes)
                {
                    strOut += HeroStatsHelper.GetHeroRaceName(heroIndex) + ",";
                }
                if (strOut.Length > 0)
                {
                    strOut = strOut.Substring(0, strOut.Length - 1);
                }
            }
            return strOut;
        }

        /// <summary>
        /// A null or empty allowed list means every hero may use the card, and the localized
        /// itemAllowAll text is shown.
        /// </summary>
        public static string GetAllowedHeroesString(GameCardEquipment equipment)
        {
            string strOut = string.Empty;
            if (equipment.AllowedCharTypes != null && equipment.AllowedCharTypes.Count > 0)
            {
                foreach (HeroesTypes heroIndex in equipment.AllowedCharTypes)
                {
                    strOut += HeroStatsHelper.GetHeroRaceName(heroIndex) + ",";
                }
                if (strOut.Length > 0)
                {
                    strOut = strOut.Substring(0, strOut.Length - 1);
                }
            }
            else
            {
                strOut = XRes.GetString("itemAllowAll");
            }
            // A null or empty result becomes a single space, so callers always get a non-empty
            // string.
            if (string.IsNullOrEmpty(strOut))
            {
                strOut = " ";
            }
            return strOut;
        }

        /// <summary>
        /// Returns the first hero whose Equipments list contains the card, or null when none does.
        /// Contains relies on GameCardEquipment's equality, so the match depends on how that type
        /// compares cards.
        /// </summary>
        public static Hero GetHeroEquippingItem(GameCardEquipment equipment, HeroesModes heroesMode)
        {
            List<Hero> heroes = XQContext.Slot.QuestStatus.Heroes;
            // Game mode uses the heroes of the dungeon being played. When there is no dungeon
            // status, it logs and keeps the quest heroes, so the lookup still runs.
            if (heroesMode == HeroesModes.Game)
            {
                if (XQContext.Slot.QuestStatus.PlayingDungeonStatus != null)
                {
                    heroes = XQContext.Slot.QuestStatus.PlayingDungeonStatus.Heroes;
                }
                else
                {
                    LogHelper.LogDebug("===ERROR: You are sending Game Mode but playing dungeon status is null!");
                }
            }
            foreach (Hero hero in heroes)
            {
                List<GameCardEquipment> equips = hero.Equipments;
                if (equips != null && equips.Contains(equipment))
                {
                    return hero;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the race name of the hero wearing the card, or null when nobody wears it. A caller
        /// that displays this must handle null.
        /// </summary>
        public static string GetEquippedHeroesString(GameCardEquipment equipment, HeroesModes heroesMode)
        {
            Hero hero = GetHeroEquippingItem(equipment, heroesMode);
            if (hero != null)
            {
                return HeroStatsHelper.GetHeroRaceName(hero.HeroType);
            }
            return null;
        }
    }
}
