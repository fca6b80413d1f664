/*
 * Fills in the stats of one equipment card from its numeric type code. A single static method
 * casts the card's EquipmentType to the XQConsts.EquipCardTypes enum and, in one switch, writes
 * the card's category and sub-category, the hero types allowed to use it, its gold cost and flags,
 * and the combat or stat modifiers on its Effect object, plus sound and prefab names for some
 * cards. The card is changed in place and nothing is returned, so the caller must set
 * EquipmentType before the call and keeps the filled object afterwards. Each case sets only the
 * fields it lists, and every other field keeps whatever value the card already had.
 */
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Domain.Cards
{
    /// <summary>
    /// Has no fields and a single static member, so it is used without creating an instance.
    /// </summary>
    public class GameCardEquipmentHelper
    {
        /// <summary>
        /// Expects a card whose EquipmentType is already set and writes the matching stats into it.
        /// Call it once per freshly created card. AllowedCharTypes is extended with AddRange rather
        /// than replaced, so a second call on the same card appends the same hero types again,
        /// while the scalar fields are just overwritten with the same values.
        /// </summary>
        public static void InitEquipment(GameCardEquipment equip, bool isBaseVersion)
        {
            // The cast accepts any integer. A value with no matching case leaves the switch
            // through no default branch, so the card comes back unchanged and no error is raised.
            switch ((XQConsts.EquipCardTypes)equip.EquipmentType)
            {             
                // --- Weapons --- 
                // Defaults
                case XQConsts.EquipCardTypes.WeaponDefBarbarian:
                    // The eight weapon Def cases share one shape. Each marks IsHeroDefault, allows
                    // exactly one hero type, and sets no GoldCost, IsPurchasable, IsSellable or
                    // IsUnique, so those fields keep the card's prior values.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Sword;
                    equip.IsHeroDefault = true;
                    // Each call builds a fresh array whose entries are appended to the card's
                    // list. Here that list holds only the hero this default belongs to.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian });
                    // Across the defaults AttackDiceAbsolute is 3 for the barbarian, 2 for the
                    // dwarf, paladin and assassin, and 1 for all four wand defaults.
                    equip.Effect.AttackDiceAbsolute = 3;
                    // SfxName and PrefabName are string keys that are only stored here. Melee
                    // weapons pick among sfx-attack-melee1, 2 and 3, while every wand, default or
                    // bought, shares sfx-attack-wand-std.
                    equip.SfxName = "sfx-attack-melee1";
                    // Where a case sets a prefab, the string equals the enum member's name, as
                    // with WeaponDefBarbarian here.
                    equip.PrefabName = "WeaponDefBarbarian";
                    break;
                case XQConsts.EquipCardTypes.WeaponDefDwarf:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Axe;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.dwarf });
                    equip.Effect.AttackDiceAbsolute = 2;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "WeaponDefDwarf";
                    break;
                case XQConsts.EquipCardTypes.WeaponDefWizard:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Wand;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard });
                    // Wand defaults differ from melee defaults only in the Effect block: a
                    // ProjectileType string, IsAllowRangedAttack with RangeSize 2, and
                    // IsForbidShield. The same five Effect lines recur for druid, evoker and
                    // warmage, with only the projectile string changed.
                    equip.Effect.ProjectileType = "ProjectileFire";
                    equip.Effect.AttackDiceAbsolute = 1;
                    equip.Effect.IsAllowRangedAttack = true;
                    // IsForbidShield is set on all four wand defaults but on none of the bought
                    // wands Wand1 to Wand3. Among melee weapons it appears only on Hammer2, Axe2,
                    // Axe3, Spear1, Spear2 and DwarvenHammer.
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.RangeSize = 2;
                    equip.SfxName = "sfx-attack-wand-std";
                    equip.PrefabName = "WeaponDefWizard";
                    break;
                case XQConsts.EquipCardTypes.WeaponDefPaladin:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Sword;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.paladin });
                    equip.Effect.AttackDiceAbsolute = 2;
                    equip.SfxName = "sfx-attack-melee1";
                    equip.PrefabName = "WeaponDefPaladin";
                    break;
                case XQConsts.EquipCardTypes.WeaponDefDruid:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Wand;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.druid });
                    equip.Effect.ProjectileType = "ProjectileGreenFire";
                    equip.Effect.AttackDiceAbsolute = 1;
                    equip.Effect.IsAllowRangedAttack = true;
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.RangeSize = 2;
                    equip.SfxName = "sfx-attack-wand-std";
                    equip.PrefabName = "WeaponDefDruid";
                    break;
                case XQConsts.EquipCardTypes.WeaponDefAssassin:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Blade;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.assassin });
                    equip.Effect.AttackDiceAbsolute = 2;
                    equip.SfxName = "sfx-attack-melee3";
                    equip.PrefabName = "WeaponDefAssassin";
                    break;
                case XQConsts.EquipCardTypes.WeaponDefEvoker:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Wand;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.evoker });
                    equip.Effect.ProjectileType = "ProjectileRainbow";
                    equip.Effect.AttackDiceAbsolute = 1;
                    equip.Effect.IsAllowRangedAttack = true;
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.RangeSize = 2;
                    equip.SfxName = "sfx-attack-wand-std";
                    equip.PrefabName = "WeaponDefEvoker";
                    break;
                case XQConsts.EquipCardTypes.WeaponDefWarmage:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Wand;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.warmage });
                    equip.Effect.ProjectileType = "ProjectileArcane";
                    equip.Effect.AttackDiceAbsolute = 1;
                    equip.Effect.IsAllowRangedAttack = true;
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.RangeSize = 2;
                    equip.SfxName = "sfx-attack-wand-std";
                    equip.PrefabName = "WeaponDefWarmage";
                    break;
                // Other
                case XQConsts.EquipCardTypes.Sword1:
                    // Shop weapons each set GoldCost and leave IsHeroDefault, IsPurchasable,
                    // IsSellable and IsUnique untouched. Swords are open to barbarian, dwarf,
                    // paladin and warmage.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Sword;
                    // The sword line trades gold for dice and reach. Sword1 costs 500 gold for 3
                    // dice, Sword2 costs 850 for 4, and Sword3 costs 1300 for 4 plus
                    // IsAllowDiagonalAttack, so its last 450 gold buys only the diagonal flag.
                    equip.GoldCost = 500;
                    // The same four-type list is repeated in full for Sword2, Sword3, BlackSword
                    // and BladeOfImmortals. To change who may wield swords, edit each of those
                    // cases.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin, XQConsts.HeroesTypes.warmage });
                    equip.Effect.AttackDiceAbsolute = 3;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Sword1";
                    break;
                case XQConsts.EquipCardTypes.Sword2:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Sword;
                    equip.GoldCost = 850;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin, XQConsts.HeroesTypes.warmage });
                    equip.Effect.AttackDiceAbsolute = 4;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Sword2";
                    break;
                case XQConsts.EquipCardTypes.Sword3:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Sword;
                    equip.GoldCost = 1300;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin, XQConsts.HeroesTypes.warmage });
                    equip.Effect.AttackDiceAbsolute = 4;
                    equip.Effect.IsAllowDiagonalAttack = true;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Sword3";
                    break;
                case XQConsts.EquipCardTypes.Hammer1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Hammer;
                    equip.GoldCost = 750;
                    // Hammers drop warmage from the sword list, leaving barbarian, dwarf and
                    // paladin. DwarvenHammer keeps the same three.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin });
                    equip.Effect.AttackDiceAbsolute = 3;
                    // TargetSkipTurnPct is 5 here and 10 on Hammer2 and DwarvenHammer. No other
                    // card sets it.
                    equip.Effect.TargetSkipTurnPct = 5;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Hammer1";
                    break;
                case XQConsts.EquipCardTypes.Hammer2:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Hammer;
                    // At 1450 gold Hammer2 costs nearly twice Hammer1's 750. For that it adds a
                    // fourth die, diagonal attacks and IsForbidShield, and doubles
                    // TargetSkipTurnPct.
                    equip.GoldCost = 1450;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin });
                    equip.Effect.AttackDiceAbsolute = 4;
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.IsAllowDiagonalAttack = true;
                    equip.Effect.TargetSkipTurnPct = 10;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Hammer2";
                    break;
                case XQConsts.EquipCardTypes.Axe1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Axe;
                    equip.GoldCost = 500;
                    // Axes and spears are the narrowest melee group, open only to barbarian and
                    // dwarf.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf });
                    equip.Effect.AttackDiceAbsolute = 3;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Axe1";
                    break;
                case XQConsts.EquipCardTypes.Axe2:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Axe;
                    equip.GoldCost = 700;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf });
                    // Axe2 keeps Axe1's 3 dice. Its extra 200 gold, 700 against 500, buys
                    // IsForbidShield and IsAllowDiagonalAttack.
                    equip.Effect.AttackDiceAbsolute = 3;
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.IsAllowDiagonalAttack = true;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Axe2";
                    break;
                case XQConsts.EquipCardTypes.Axe3:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Axe;
                    equip.GoldCost = 1500;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf });
                    equip.Effect.AttackDiceAbsolute = 4;
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.IsAllowDiagonalAttack = true;
                    // Axe3 is the only weapon that also raises IncreaseMaxLifeAmount. Apart from
                    // it, only Accessories1, Accessories5 and LightRune set that field.
                    equip.Effect.IncreaseMaxLifeAmount = 1;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Axe3";
                    break;
                case XQConsts.EquipCardTypes.Spear1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Spear;
                    // Spear1 already carries both the diagonal and the shield flags at 600 gold.
                    // Spear2 adds only a fourth die, for 450 more.
                    equip.GoldCost = 600;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf });
                    equip.Effect.AttackDiceAbsolute = 3;
                    equip.Effect.IsAllowDiagonalAttack = true;
                    equip.Effect.IsForbidShield = true;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Spear1";
                    break;
                case XQConsts.EquipCardTypes.Spear2:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Spear;
                    equip.GoldCost = 1050;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf });
                    equip.Effect.AttackDiceAbsolute = 4;
                    equip.Effect.IsAllowDiagonalAttack = true;
                    equip.Effect.IsForbidShield = true;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.PrefabName = "Spear2";
                    break;
                case XQConsts.EquipCardTypes.Blade1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Blade;
                    equip.GoldCost = 550;
                    // Blades are the only bought weapons limited to the assassin, which matches
                    // the Blade sub-category of WeaponDefAssassin.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.assassin });
                    equip.Effect.AttackDiceAbsolute = 3;
                    // Blade1 and Blade2 both give 3 attack dice and differ only in
                    // BackstabAttackDiceIncrease, 1 against 2, for 450 more gold. This bonus is
                    // stored apart from AttackDiceAbsolute, and nothing here decides how the two
                    // combine.
                    equip.Effect.BackstabAttackDiceIncrease = 1;
                    equip.SfxName = "sfx-attack-melee3";
                    equip.PrefabName = "Blade1";
                    break;
                case XQConsts.EquipCardTypes.Blade2:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Blade;
                    equip.GoldCost = 1000;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.assassin });
                    equip.Effect.AttackDiceAbsolute = 3;
                    equip.Effect.BackstabAttackDiceIncrease = 2;
                    equip.SfxName = "sfx-attack-melee3";
                    equip.PrefabName = "Blade2";
                    break;
                case XQConsts.EquipCardTypes.Wand1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Wand;
                    equip.GoldCost = 450;
                    // Warmage appears in both the sword list and this wand list. It is the only
                    // hero type allowed both bought swords and bought wands.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker, XQConsts.HeroesTypes.druid, XQConsts.HeroesTypes.warmage });
                    // Bought wands set ProjectileType, IsAllowRangedAttack and RangeSize but not
                    // IsForbidShield. Across Wand1 to Wand3 the dice go 2, 3, 3 and the range goes
                    // 2, 3, 4, so Wand3's extra 400 gold over Wand2 buys one range step and
                    // IncreaseLifeOnSpell.
                    equip.Effect.ProjectileType = "ProjectileHoly";
                    equip.Effect.AttackDiceAbsolute = 2;
                    equip.Effect.IsAllowRangedAttack = true;
                    equip.Effect.RangeSize = 2;
                    equip.SfxName = "sfx-attack-wand-std";
                    equip.PrefabName = "Wand1";
                    break;
                case XQConsts.EquipCardTypes.Wand2:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Wand;
                    equip.GoldCost = 950;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker, XQConsts.HeroesTypes.druid, XQConsts.HeroesTypes.warmage });
                    equip.Effect.ProjectileType = "ProjectileAcid";
                    equip.Effect.AttackDiceAbsolute = 3;
                    equip.Effect.IsAllowRangedAttack = true;
                    equip.Effect.RangeSize = 3;
                    equip.SfxName = "sfx-attack-wand-std";
                    equip.PrefabName = "Wand2";
                    break;
                case XQConsts.EquipCardTypes.Wand3:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Wand;
                    equip.GoldCost = 1350;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker, XQConsts.HeroesTypes.druid, XQConsts.HeroesTypes.warmage });
                    equip.Effect.ProjectileType = "ProjectileLightning";
                    equip.Effect.AttackDiceAbsolute = 3;
                    equip.Effect.IsAllowRangedAttack = true;
                    equip.Effect.RangeSize = 4;
                    // Wand3 is the only card that sets IncreaseLifeOnSpell.
                    equip.Effect.IncreaseLifeOnSpell = 1;
                    equip.SfxName = "sfx-attack-wand-std";
                    equip.PrefabName = "Wand3";
                    break;
                // Unique
                case XQConsts.EquipCardTypes.BlackSword:
                    // The unique weapons set IsPurchasable and IsSellable to false and mark
                    // IsUnique, but set no GoldCost and no PrefabName. Each gives 5 attack dice,
                    // one more than the best bought weapon.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Sword;
                    equip.IsPurchasable = false;
                    equip.IsSellable = false;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin, XQConsts.HeroesTypes.warmage });
                    equip.Effect.AttackDiceAbsolute = 5;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.IsUnique = true;
                    break;
                case XQConsts.EquipCardTypes.DwarvenHammer:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Hammer;
                    equip.IsPurchasable = false;
                    equip.IsSellable = false;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin });
                    equip.Effect.AttackDiceAbsolute = 5;
                    // DwarvenHammer repeats Hammer2's diagonal, shield and skip-turn settings with
                    // one more die.
                    equip.Effect.IsAllowDiagonalAttack = true;
                    equip.Effect.IsForbidShield = true;
                    equip.Effect.TargetSkipTurnPct = 10;
                    equip.SfxName = "sfx-attack-melee2";
                    equip.IsUnique = true;
                    break;
                case XQConsts.EquipCardTypes.BladeOfImmortals:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Sword;
                    equip.IsPurchasable = false;
                    equip.IsSellable = false;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin, XQConsts.HeroesTypes.warmage });
                    equip.Effect.AttackDiceAbsolute = 5;
                    // BladeOfImmortals differs from BlackSword only by this diagonal flag. Every
                    // other field assigned in the two cases is the same.
                    equip.Effect.IsAllowDiagonalAttack = true; 
                    equip.SfxName = "sfx-attack-melee2";
                    equip.IsUnique = true;
                    break;
                // --- Armors --- 
                // Defaults
                case XQConsts.EquipCardTypes.ArmorDefBarbarian:
                    // Armor defaults give DefenseDiceAbsolute 2 to every hero and set no SfxName
                    // or PrefabName. Only the sub-category varies: Heavy for barbarian, dwarf and
                    // paladin, Magic for wizard, druid and evoker, and Light for assassin and
                    // warmage.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Heavy;
                    // As with the weapon defaults, each armor default marks IsHeroDefault and
                    // allows a single hero, with no GoldCost set.
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EquipCardTypes.ArmorDefDwarf:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Heavy;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.dwarf });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EquipCardTypes.ArmorDefWizard:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Magic;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EquipCardTypes.ArmorDefPaladin:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Heavy;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.paladin });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EquipCardTypes.ArmorDefDruid:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Magic;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.druid });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EquipCardTypes.ArmorDefAssassin:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Light;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.assassin });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EquipCardTypes.ArmorDefEvoker:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Magic;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.evoker });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EquipCardTypes.ArmorDefWarmage:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Light;
                    equip.IsHeroDefault = true;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.warmage });
                    equip.Effect.DefenseDiceAbsolute = 2;
                    break;
                // Other
                case XQConsts.EquipCardTypes.Armor_l1:
                    // Bought armors replace the defaults' 2 dice. Armor_l1 gives 3 for 750 gold,
                    // Armor_m1 gives 3 for 850, and Armor_h1 gives 4 for 1600 but also sets
                    // DecreaseMovementCount 1, the only card that lowers movement.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Light;
                    equip.GoldCost = 750;
                    // Armor_l1 and Helmet_h1 share the same five-type list: barbarian, dwarf,
                    // paladin, assassin and warmage.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin, XQConsts.HeroesTypes.assassin, XQConsts.HeroesTypes.warmage });
                    equip.Effect.DefenseDiceAbsolute = 3;
                    break;
                case XQConsts.EquipCardTypes.Armor_h1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Heavy;
                    equip.GoldCost = 1600;
                    // Armor_h1 and Shield1 are limited to barbarian, dwarf and paladin, the same
                    // three heroes whose default armor is Heavy.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin });
                    equip.Effect.DefenseDiceAbsolute = 4;
                    equip.Effect.DecreaseMovementCount = 1;
                    break;
                case XQConsts.EquipCardTypes.Armor_m1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Magic;
                    equip.GoldCost = 850;
                    // Armor_m1 and Helmet_m1 are open to wizard, druid, evoker and warmage. So
                    // warmage can take light or magic pieces but not the heavy armor or the
                    // shield.
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.druid, XQConsts.HeroesTypes.evoker, XQConsts.HeroesTypes.warmage });
                    equip.Effect.DefenseDiceAbsolute = 3;
                    break;
                // --- Shields --- 
                case XQConsts.EquipCardTypes.Shield1:
                    // Shield1 is the only shield, and the only card outside the weapons that is
                    // given a PrefabName.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Shield;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Heavy;
                    equip.GoldCost = 700;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin });
                    // Shields and helmets use DefenseDiceIncrease, a bonus of 1, rather than the
                    // DefenseDiceAbsolute count that armors set.
                    equip.Effect.DefenseDiceIncrease = 1;
                    equip.PrefabName = "Shield1";
                    break;
                // --- Helmets --- 
                case XQConsts.EquipCardTypes.Helmet_h1:
                    // Both helmets give the same +1 defense bonus. Helmet_m1 costs 200 gold more
                    // and serves the caster list instead.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Heavy;
                    equip.GoldCost = 700;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.barbarian, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.paladin, XQConsts.HeroesTypes.assassin, XQConsts.HeroesTypes.warmage });
                    equip.Effect.DefenseDiceIncrease = 1;
                    break;
                case XQConsts.EquipCardTypes.Helmet_m1:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.Magic;
                    equip.GoldCost = 900;
                    equip.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.druid, XQConsts.HeroesTypes.evoker, XQConsts.HeroesTypes.warmage });
                    equip.Effect.DefenseDiceIncrease = 1;
                    break;
                // --- Belts --- 
                case XQConsts.EquipCardTypes.Belt_h1:
                    // Belt_h1 has sub-category None and adds no hero types, so its
                    // AllowedCharTypes keeps only what the card already held.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.None;
                    equip.GoldCost = 350;
                    // The belt's only effect is IncreaseMaxItemsCount, set to 3. No other card
                    // sets this field.
                    equip.Effect.IncreaseMaxItemsCount = 3;
                    break;
                // --- Accessories --- 
                case XQConsts.EquipCardTypes.Accessories1:
                    // Accessories are bought with GoldCost, yet each is flagged IsUnique, unlike
                    // the shop weapons and armors. Like the belt, they add no hero types and set
                    // no sound or prefab.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.None;
                    equip.GoldCost = 400;
                    equip.Effect.IncreaseMaxLifeAmount = 1;
                    equip.IsUnique = true;
                    break;
                case XQConsts.EquipCardTypes.Accessories2:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.None;
                    equip.GoldCost = 500;
                    // IncreaseLuckFactor and IncreaseGoldFactor are plain integers stored here:
                    // luck is 25 on this card, gold is 20 on Accessories4, and both are 15 on
                    // LightRune. How they scale luck or gold is not decided here.
                    equip.Effect.IncreaseLuckFactor = 25;
                    equip.IsUnique = true;
                    break;
                case XQConsts.EquipCardTypes.Accessories3:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.None;
                    equip.GoldCost = 650;
                    // Accessories3 is the only card that raises movement, the counterpart to
                    // Armor_h1's DecreaseMovementCount.
                    equip.Effect.IncreaseMovementCount = 1;
                    equip.IsUnique = true;
                    break;
                case XQConsts.EquipCardTypes.Accessories4:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.None;
                    equip.GoldCost = 750;
                    equip.Effect.IncreaseGoldFactor = 20;
                    equip.IsUnique = true;
                    break;
                case XQConsts.EquipCardTypes.Accessories5:
                    equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.None;
                    equip.GoldCost = 700;
                    // Accessories5 doubles Accessories1's max-life bonus, 2 against 1, for 300
                    // more gold.
                    equip.Effect.IncreaseMaxLifeAmount = 2;
                    equip.IsUnique = true;
                    break;
                // Unique
                case XQConsts.EquipCardTypes.LightRune:
                    // LightRune is the only unique accessory. It cannot be bought or sold and has
                    // no GoldCost. It combines three effects that the shop accessories give one at
                    // a time, each at an equal or smaller amount: life 1 against 1, luck 15
                    // against 25, and gold 15 against 20.
                    equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                    equip.EquipmentSubCategory = XQConsts.EquipSubCategories.None;
                    equip.IsPurchasable = false;
                    equip.IsSellable = false;
                    equip.Effect.IncreaseMaxLifeAmount = 1;
                    equip.Effect.IncreaseLuckFactor = 15;
                    equip.Effect.IncreaseGoldFactor = 15;
                    // LightRune is the last case. A type code matching none of the cases above
                    // leaves the switch with the card unchanged.
                    equip.IsUnique = true;
                    break;
            }
        }
    }
}
