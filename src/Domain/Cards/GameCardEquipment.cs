using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;

namespace Zenvodor.XQuest1.Domain.Cards
{
    /// <summary>
    /// Equipment card (weapon, armor, shield, helmet, belt, accessory) defined by its
    /// EquipmentType; its rules are filled in by Init through GameCardEquipmentHelper, so only the
    /// type, the base-version flag and the card id are saved. Two cards are equal when their
    /// AssignedCardId matches, so a hero's copy and the party's copy of a card count as the same
    /// card even after a save or a clone.
    /// </summary>
    public class GameCardEquipment : GameCard, IComparable
    {
        [JsonProperty("eqt")] public XQConsts.EquipCardTypes EquipmentType;

        [JsonProperty("ebv")] public bool IsBaseVersion;

        [JsonIgnore]
        [XmlIgnore]
        public XQConsts.EquipCategories EquipmentCategory;

        [JsonIgnore]
        [XmlIgnore]
        public XQConsts.EquipSubCategories EquipmentSubCategory;

        /// <summary>
        /// Heroes that may use the card; an empty list means every hero.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public List<XQConsts.HeroesTypes> AllowedCharTypes;

        [JsonIgnore]
        [XmlIgnore]
        public GameCardEquipmentEffect Effect;

        /// <summary>
        /// A hero's starting equipment, which fills a slot only while nothing else is equipped.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsHeroDefault;

        [JsonIgnore]
        [XmlIgnore]
        public bool IsPurchasable;

        [JsonIgnore]
        [XmlIgnore]
        public bool IsSellable;

        /// <summary>
        /// The party may own only one card of this type.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsUnique;

        /// <summary>
        /// Name of the model shown on the hero.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string PrefabName;

        /// <summary>
        /// Quality grade used to pick random starting gear (0 = basic).
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int Rating;

        /// <summary>
        /// Used by deserializers; the caller must call Init afterwards.
        /// </summary>
        public GameCardEquipment()
        {
            ResetStats();
        }

        public GameCardEquipment(XQConsts.EquipCardTypes equipmentType)
            : this(equipmentType, false)
        {
        }

        /// <summary>
        /// A new card with a new AssignedCardId.
        /// </summary>
        public GameCardEquipment(XQConsts.EquipCardTypes equipmentType, bool isBaseVersion)
        {
            EquipmentType = equipmentType;
            IsBaseVersion = isBaseVersion;
            AssignedCardId = Guid.NewGuid().ToString();
            Init();
        }

        /// <summary>
        /// Rebuilds every rule field from EquipmentType, so it can run again after loading.
        /// </summary>
        public void Init()
        {
            ResetStats();
            GameCardEquipmentHelper.InitEquipment(this, IsBaseVersion);
            Name = GetCardName();
            Description = GetCardDescription();
        }

        /// <summary>
        /// Gold paid back when the card is sold: half its cost, rounded down to a multiple of 5
        /// (a cost of 250 gives 125, then 125; 190 gives 95).
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int SellCost
        {
            get
            {
                int cost = GoldCost / 2;
                cost -= (cost % 5);
                return cost;
            }
        }

        public bool IsHeroAllowed(XQConsts.HeroesTypes heroType)
        {
            return AllowedCharTypes.Count == 0 || AllowedCharTypes.Contains(heroType);
        }

        public bool IsAnyHeroAllowed(List<XQConsts.HeroesTypes> heroTypes)
        {
            return heroTypes.Exists(IsHeroAllowed);
        }

        public override string GetImageFileNameNoPath()
        {
            return "card-eq-" + EquipmentType.ToString();
        }

        /// <summary>
        /// Equal when the AssignedCardId matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is GameCardEquipment) && (((GameCardEquipment)obj).AssignedCardId == this.AssignedCardId);
        }

        public override int GetHashCode()
        {
            return AssignedCardId == null ? 0 : AssignedCardId.GetHashCode();
        }

        /// <summary>
        /// Orders by category (weapon, armor, shield, helmet, belt, accessories), then by type.
        /// </summary>
        public int CompareTo(object obj)
        {
            GameCardEquipment other = obj as GameCardEquipment;
            if (other == null)
            {
                return 1;
            }
            int result = CardsHelper.GetEquipmentCategorySortIndex(EquipmentCategory)
                .CompareTo(CardsHelper.GetEquipmentCategorySortIndex(other.EquipmentCategory));
            if (result == 0)
            {
                result = EquipmentType.CompareTo(other.EquipmentType);
            }
            return result;
        }

        private void ResetStats()
        {
            EquipmentCategory = XQConsts.EquipCategories.Weapon;
            EquipmentSubCategory = XQConsts.EquipSubCategories.None;
            AllowedCharTypes = new List<XQConsts.HeroesTypes>();
            Effect = new GameCardEquipmentEffect();
            IsHeroDefault = false;
            IsPurchasable = true;
            IsSellable = true;
            IsUnique = false;
            PrefabName = null;
            SfxName = null;
            GoldCost = 0;
        }

        string GetCardName()
        {
            // Resource key "equip" + type + "Name"; the type name stands in when there is none.
            string name = XCardsRes.GetString("equip" + EquipmentType.ToString() + "Name");
            return string.IsNullOrEmpty(name) ? EquipmentType.ToString() : name;
        }

        string GetCardDescription()
        {
            return XCardsRes.GetString("equip" + EquipmentType.ToString() + "Desc");
        }
    }

    /// <summary>
    /// Rule values of one equipment card, set by GameCardEquipmentHelper; any field it does not
    /// set stays at zero, false or null. Percent values are whole numbers (15 = 15%).
    /// </summary>
    public class GameCardEquipmentEffect
    {
        /// <summary>
        /// Attack dice the weapon rolls (replaces the base value).
        /// </summary>
        public int AttackDiceAbsolute;
        public int AttackDiceIncrease;
        public int BackstabAttackDiceIncrease;
        /// <summary>
        /// Defense dice the armor rolls (replaces the base value).
        /// </summary>
        public int DefenseDiceAbsolute;
        public int DefenseDiceIncrease;
        public int IncreaseMovementCount;
        public int DecreaseMovementCount;
        public int IncreaseMaxLifeAmount;
        public int IncreaseMaxItemsCount;
        public int IncreaseLifeOnAttack;
        public int IncreaseLifeOnSpell;
        /// <summary>
        /// Extra gold found, in percent; a float so that dividing by 100 gives the fraction.
        /// </summary>
        public float IncreaseGoldFactor;
        /// <summary>
        /// Extra luck when searching, in percent; a float so that dividing by 100 gives the
        /// fraction.
        /// </summary>
        public float IncreaseLuckFactor;
        /// <summary>
        /// Chance in percent that a hit target skips its next turn.
        /// </summary>
        public int TargetSkipTurnPct;
        public int IncreaseDodgePct;
        /// <summary>
        /// Reach of a ranged attack in squares (0 = melee only).
        /// </summary>
        public int RangeSize;
        public bool IsAllowRangedAttack;
        public bool IsAllowDiagonalAttack;
        public bool IsForbidShield;
        /// <summary>
        /// Particle effect of the projectile, e.g. "ProjectileFire".
        /// </summary>
        public string ProjectileType;
    }
}
