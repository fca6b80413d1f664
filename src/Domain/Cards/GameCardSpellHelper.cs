/*
 * Builds lists of spell cards for heroes and enemies, and fills in each spell's animation, visual
 * effects, targeting, duration, game effect and sound according to its card type. GetHeroSpells
 * collects cards by passing each spell category the hero holds to GetSpellsByCategory and joining
 * the results in order. GetEnemySpells maps an enemy type straight to its Chaos cards. InitSpell
 * is a separate step that changes an existing GameCardSpell in place; neither list builder calls
 * it, so the caller decides when a card receives its per-type data. Every method is static, no
 * state is kept between calls, and each returned list is newly created.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Items;

namespace Zenvodor.XQuest1.Domain.Cards
{    
    /// <summary>
    /// A holder for static methods with no fields, so calls share nothing and can run in any order.
    /// </summary>
    public class GameCardSpellHelper
    {
        /// <summary>
        /// Returns the fixed category's cards first, then the cards of each free category in the
        /// order SpellsCategories lists them. Example: a fixed fire category plus free categories
        /// water and air gives nine cards, Fire1 to Fire3, Water1 to Water3, then Air1 to Air3.
        /// Duplicates are not removed, so a category that is both the fixed one and in
        /// SpellsCategories adds its cards twice. A null hero throws on the first property access.
        /// </summary>
        public static List<GameCardSpell> GetHeroSpells(Hero hero) {
            // A new list on every call, so a caller can change it without affecting later results.
            List<GameCardSpell> spells = new List<GameCardSpell>();
            
            // FixedSpellCategory is read only when this flag is set; with the flag clear, the
            // fixed category adds nothing whatever value it holds.
            if (hero.HasFixedSpellCategory)
                spells.AddRange(GetSpellsByCategory(hero.FixedSpellCategory));
            
            // All three conditions must hold: FreeSpellCategories above zero, a non-null list, and
            // at least one entry. A count of zero or less skips a populated list entirely, and a
            // null list is skipped rather than throwing. The count only acts as a gate and does
            // not limit how many entries are read, so three entries with a count of 1 still add
            // all three categories.
            if (hero.FreeSpellCategories > 0 && hero.SpellsCategories != null && hero.SpellsCategories.Count > 0) {
                // Each entry expands on its own; a category value with no branch in
                // GetSpellsByCategory adds an empty list and therefore nothing.
                foreach (XQConsts.SpellCategories spellCategory in hero.SpellsCategories)
                    spells.AddRange(GetSpellsByCategory(spellCategory));
            }    

            // Empty when the hero has neither a fixed category nor any usable free categories.
            return spells;
        }

        /// <summary>
        /// Maps one category to a new list of newly constructed cards, in numeric order within the
        /// category. Fire, water, nature, air, poison, evoker, druid and paladin each give three
        /// cards. Barbarian, dwarf and assassin give two, enemy gives seven (Chaos1 to Chaos7), and
        /// others gives only ReturnToNormalForm. A category with no branch fails every test and
        /// returns an empty list rather than throwing. Only the card type is passed here; the
        /// per-type values in InitSpell are not applied.
        /// </summary>
        public static List<GameCardSpell> GetSpellsByCategory(XQConsts.SpellCategories spellCategory) {
            // A new list per call, so two calls for the same category give separate card objects
            // that can be changed independently.
            List<GameCardSpell> spells = new List<GameCardSpell>();
            // The chain tests one category at a time and stops at the first match, so at most one
            // branch runs for any value.
            if (spellCategory == XQConsts.SpellCategories.fire) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Fire1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Fire2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Fire3));
            } else if (spellCategory == XQConsts.SpellCategories.water) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Water1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Water2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Water3));
            } else if (spellCategory == XQConsts.SpellCategories.nature) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Nature1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Nature2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Nature3));
            } else if (spellCategory == XQConsts.SpellCategories.air) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Air1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Air2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Air3));
            } else if (spellCategory == XQConsts.SpellCategories.poison) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Poison1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Poison2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Poison3));
            } else if (spellCategory == XQConsts.SpellCategories.barbarian) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Barbarian1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Barbarian2));
            } else if (spellCategory == XQConsts.SpellCategories.dwarf) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Dwarf1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Dwarf2));
            } else if (spellCategory == XQConsts.SpellCategories.evoker) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Evoker1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Evoker2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Evoker3));
            } else if (spellCategory == XQConsts.SpellCategories.druid) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Druid1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Druid2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Druid3));
            } else if (spellCategory == XQConsts.SpellCategories.assassin) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Assassin1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Assassin2));
            } else if (spellCategory == XQConsts.SpellCategories.paladin) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Paladin1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Paladin2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Paladin3));
            } else if (spellCategory == XQConsts.SpellCategories.enemy) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos2));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos3));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos4));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos5));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos6));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos7));
            } else if (spellCategory == XQConsts.SpellCategories.others) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.ReturnToNormalForm));
            }
            // Empty for any category not matched above.
            return spells;
        }

        /// <summary>
        /// Assigns a spell's fields according to SpellType, writing only the fields its case names.
        /// Every other field keeps the value the spell already had; for example, the Self, Melee
        /// and Passive cases never set AreaSize. Effect and TargetEffects are used without null
        /// checks, so both must already exist on the spell. A SpellType with no case leaves the
        /// spell unchanged, and a null spell throws when SpellType is read.
        /// </summary>
        public static void InitSpell(GameCardSpell spell) {
            // Every case ends in break, so exactly one block runs and no values fall through from
            // one card type into the next.
            switch (spell.SpellType) {
                // The only Fire card with a projectile. It hits one enemy at once, pairing
                // DirectDamage 3 with DirectDamageDicesDefense 3.
                case XQConsts.SpellCardTypes.Fire1:
                    spell.CharAnimation = "SpellAttack1";
                    spell.ProjectileParticle = "ProjectileFire";
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 4;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.DirectDamage = 3;
                    spell.Effect.DirectDamageDicesDefense = 3;
                    spell.SfxDelay = 0.4f;
                    spell.SfxPostName = "sfx-spell-fireball";
                    break;
                // Unlike Fire1, DirectDamage 1 here sits alongside a Turns length of 2 rather than
                // Immediate.
                case XQConsts.SpellCardTypes.Fire2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualFire");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.Effect.DirectDamage = 1;
                    spell.SfxDelay = 0.15f;
                    spell.SfxPostName = "sfx-spell-burn1";
                    break;
                // The only case whose Length is UntilHurt. It sets absolute dice values on one
                // ally (5 attack, 1 defense) instead of using the Increase fields most buffs use.
                case XQConsts.SpellCardTypes.Fire3:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectBerserk");
                    spell.TargetEffects.Add("EffectRitualAttack");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.UntilHurt;
                    spell.Effect.AbsoluteAttackDices = 5;
                    spell.Effect.AbsoluteDefenseDices = 1;
                    spell.SfxDelay = 0.15f;
                    spell.SfxPostName = "sfx-spell-buff1";
                    break;
                // Adds one defense die to a single ally for four turns; Paladin3 sets the same
                // IncreaseDefenseDices over range 2 for three turns.
                case XQConsts.SpellCardTypes.Water1:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectShield");
                    spell.TargetEffects.Add("EffectRitualHeal");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 2;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 4;
                    spell.Effect.IncreaseDefenseDices = 1;
                    spell.SfxDelay = 0.15f;
                    spell.SfxPostName = "sfx-spell-buff1";
                    break;
                // Water2 and Paladin2 both give 2 life points at once to allies in range, with the
                // same animation and sound; they differ only in AreaSize (2 against 3) and
                // SfxDelay (0.5f against 0.3f).
                case XQConsts.SpellCardTypes.Water2:
                    spell.CharAnimation = "SpellCast2";
                    spell.TargetEffects.Add("EffectRitualHeal");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 2;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IncreaseLifePointsDirect = 2;
                    spell.SfxDelay = 0.5f;
                    spell.SfxPostName = "sfx-spell-buff4";
                    break;                    
                // Sets a boolean flag rather than a count, applied to allies in range for two
                // turns.
                case XQConsts.SpellCardTypes.Water3:
                    spell.CharAnimation = "SpellCast4";
                    spell.TargetEffects.Add("EffectRitualBless");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.Effect.IsDoubleMovementDices = true;
                    spell.SfxDelay = 0.2f;
                    spell.SfxPostName = "sfx-spell-buff1";
                    break;
                // Uses the count field DefendNextAttacks, set to 1, rather than a dice field, on
                // one ally for three turns.
                case XQConsts.SpellCardTypes.Nature1:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualBless");
                    spell.TargetEffects.Add("EffectHolyDefense");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 3;
                    spell.Effect.DefendNextAttacks = 1;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff3";
                    break;
                // Sets the IsDoubleDamage flag on one ally for two turns; its target effects pair
                // the fire ritual with a bite effect.
                case XQConsts.SpellCardTypes.Nature2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualFire");
                    spell.TargetEffects.Add("EffectBite");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.Effect.IsDoubleDamage = true;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff1";
                    break;
                // Sets IsImmuneToMagic on allies in range 2 for three turns.
                case XQConsts.SpellCardTypes.Nature3:
                    spell.CharAnimation = "SpellCast4";
                    spell.TargetEffects.Add("EffectRitualShield");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 2;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 3;
                    spell.Effect.IsImmuneToMagic = true;
                    spell.SfxDelay = 0.2f;
                    spell.SfxPostName = "sfx-spell-buff5";
                    break;
                // Five turns is the longest LengthTurns set anywhere in this method, here for the
                // IsPassOverTraps flag on allies in range.
                case XQConsts.SpellCardTypes.Air1:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectRitualBless");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 2;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 5;
                    spell.Effect.IsPassOverTraps = true;
                    spell.SfxDelay = 0.2f;
                    spell.SfxPostName = "sfx-spell-buff2";
                    break;
                // Immediate, so no LengthTurns is set; none of the Immediate cases in this method
                // set one. The effect adds 2 to IncreaseAttackActions.
                case XQConsts.SpellCardTypes.Air2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectBerserk");
                    spell.TargetEffects.Add("EffectRitualAttack");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IncreaseAttackActions = 2;
                    spell.SfxDelay = 0.15f;
                    spell.SfxPostName = "sfx-spell-buff4";
                    break;
                // The only case that lowers movement by percentage (DecreaseMovementPct 80), where
                // Chaos4 uses DecreaseMovementSteps instead. It also sets IsRemoveAtEndTurn along
                // with two turns.
                case XQConsts.SpellCardTypes.Air3:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectWebTrap");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 4;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.IsRemoveAtEndTurn = true;
                    spell.Effect.DecreaseMovementPct = 80;
                    spell.SfxDelay = 0.2f;
                    spell.SfxPostName = "sfx-spell-buff5";
                    break;
                // Sets IsSkippingTurn with LengthTurns 1 and IsRemoveAtEndTurn; Assassin2 uses the
                // same flags with LengthTurns 2.
                case XQConsts.SpellCardTypes.Poison1:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectRitualZombie");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 1;
                    spell.IsRemoveAtEndTurn = true;
                    spell.Effect.IsSkippingTurn = true;
                    spell.SfxDelay = 0.2f;
                    spell.SfxPostName = "sfx-spell-buff5";
                    break;
               // Sets the enemy's AbsoluteDefenseDices to 1 for two turns, the field Fire3 sets on
               // allies. It does not set IsRemoveAtEndTurn.
               case XQConsts.SpellCardTypes.Poison2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectPoisonSmoke");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.Effect.AbsoluteDefenseDices = 1;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff2";
                    break;
                // Sets the enemy's AbsoluteAttackDices to 1 for two turns and, unlike Poison2,
                // also sets IsRemoveAtEndTurn.
                case XQConsts.SpellCardTypes.Poison3:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectSlimeSplat");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.IsRemoveAtEndTurn = true;
                    spell.Effect.AbsoluteAttackDices = 1;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff7";
                    break;
                // A passive card: Target and Length are both Passive, and no animation, target
                // effect, AreaSize or sound is assigned, so those keep their prior values. Its one
                // effect adds a single attack die through a field named for a 30 percent HP
                // threshold.
                case XQConsts.SpellCardTypes.Barbarian1:
                    spell.Target = GameCardSpell.SpellTargets.Passive;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Passive;
                    spell.Effect.IncreaseAttackDiceUnder30PctHP = 1;
                    break;
                // Targets the caster for three turns. Along with Dwarf2, it is one of only two
                // cases that assign both SfxPreName and SfxPostName.
                case XQConsts.SpellCardTypes.Barbarian2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectBerserk");
                    spell.TargetEffects.Add("EffectRitualAttack");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 3;
                    spell.Effect.IncreaseAttackDices = 1;
                    spell.SfxDelay = 0.2f;
                    spell.SfxPreName = "sfx-spell-buff5";
                    spell.SfxPostName = "sfx-spell-warcry2";
                    break;
                // The second passive, with the same shape as Barbarian1. It sets
                // IncreaseDisarmTrapDiceCount to 2 and assigns nothing visual or audible.
                case XQConsts.SpellCardTypes.Dwarf1:
                    spell.Target = GameCardSpell.SpellTargets.Passive;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Passive;
                    spell.Effect.IncreaseDisarmTrapDiceCount = 2;
                    break;
                // The only case whose Length is UntilEnemyVisible; it adds one defense die to the
                // caster.
                case XQConsts.SpellCardTypes.Dwarf2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectHolyDefense");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.UntilEnemyVisible;
                    spell.Effect.IncreaseDefenseDices = 1;
                    spell.SfxDelay = 0.2f;
                    spell.SfxPreName = "sfx-spell-buff1";
                    spell.SfxPostName = "sfx-spell-warcry1";
                    break;    
                // The three Evoker cases share animation, target effect, sound and delay, and each
                // summons one creature. They differ only in creature type and EvokeCreatureTurns,
                // which is 10 here for the troll. Chaos1 uses the same fields to summon two
                // creatures for 4 turns.
                case XQConsts.SpellCardTypes.Evoker1:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectRitualRedLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.evo_troll;
                    spell.Effect.EvokeCreaturesCount = 1;
                    spell.Effect.EvokeCreatureTurns = 10;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-summon1";
                    break;
                // Same shape as Evoker1, with a shorter EvokeCreatureTurns of 6.
                case XQConsts.SpellCardTypes.Evoker2:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectRitualRedLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.evo_minotaur;
                    spell.Effect.EvokeCreaturesCount = 1;
                    spell.Effect.EvokeCreatureTurns = 6;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-summon1";
                    break;
                // Matches Evoker2 except for the creature type.
                case XQConsts.SpellCardTypes.Evoker3:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectRitualRedLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.evo_golem;
                    spell.Effect.EvokeCreaturesCount = 1;
                    spell.Effect.EvokeCreatureTurns = 6;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-summon1";
                    break;                        
                // The Druid cases set IsTransformToCreature, a creature type, and signed values
                // for attack, defense and movement on the caster; the wolf is +1 on all three for
                // 8 turns. None of the Druid cases set SfxDelay or SfxPostName, only SfxPreName.
                case XQConsts.SpellCardTypes.Druid1:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualBlueLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IsTransformToCreature = true;
                    spell.Effect.TransformToCreatureType = XQConsts.EnemiesTypes.transf_wolf;
                    spell.Effect.TransformAtkValue = 1;
                    spell.Effect.TransformDefValue = 1;
                    spell.Effect.TransformMovementValue = 1;
                    spell.Effect.TransformTurns = 8;
                    spell.SfxPreName = "sfx-spell-buff4";
                    break;
                // The leopard trades attack for defense: -1 attack, +2 defense, +1 movement, for 5
                // turns.
                case XQConsts.SpellCardTypes.Druid2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualSunLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IsTransformToCreature = true;
                    spell.Effect.TransformToCreatureType = XQConsts.EnemiesTypes.transf_leopard;
                    spell.Effect.TransformAtkValue = -1;
                    spell.Effect.TransformDefValue = 2;
                    spell.Effect.TransformMovementValue = 1;
                    spell.Effect.TransformTurns = 5;
                    spell.SfxPreName = "sfx-spell-buff2";
                    break;
                // The lizard makes the reverse trade: +2 attack, -1 defense, -1 movement, for 5
                // turns. Negative values are stored as given; nothing here clamps them.
                case XQConsts.SpellCardTypes.Druid3:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualSunLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IsTransformToCreature = true;
                    spell.Effect.TransformToCreatureType = XQConsts.EnemiesTypes.transf_lizard;
                    spell.Effect.TransformAtkValue = 2;
                    spell.Effect.TransformDefValue = -1;
                    spell.Effect.TransformMovementValue = -1;
                    spell.Effect.TransformTurns = 5;
                    spell.SfxPreName = "sfx-spell-buff2";
                    break;                        
                // A melee strike with the same DirectDamage 3 as Fire1 but a
                // DirectDamageDicesDefense one lower (2 instead of 3). It sets SfxPreName and no
                // SfxDelay.
                case XQConsts.SpellCardTypes.Assassin1:
                    spell.CharAnimation = "PowerAttack2";
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Melee;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.DirectDamage = 3;
                    spell.Effect.DirectDamageDicesDefense = 2;
                    spell.SfxPreName = "sfx-spell-swoosh3";
                    break;
                // Sets IsSkippingTurn with IsRemoveAtEndTurn on one enemy, the same flags as
                // Poison1 but lasting one turn longer.
                case XQConsts.SpellCardTypes.Assassin2:   
                    spell.CharAnimation = "PowerAttack1";
                    spell.TargetEffects.Add("EffectRitualCurse");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.IsRemoveAtEndTurn = true;
                    spell.Effect.IsSkippingTurn = true;
                    spell.SfxPreName = "sfx-spell-buff1";
                    break;    
                // The largest direct heal in this method: 5 life points to one ally at once,
                // against 2 for the range heals Water2 and Paladin2.
                case XQConsts.SpellCardTypes.Paladin1:
                    spell.CharAnimation = "SpellCast2";
                    spell.TargetEffects.Add("EffectRitualHeal");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.AreaSize = 3;    
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IncreaseLifePointsDirect = 5;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff3";
                    break;
                // The range version of Paladin1, giving 2 life points over AreaSize 3.
                case XQConsts.SpellCardTypes.Paladin2:
                    spell.CharAnimation = "SpellCast2";
                    spell.TargetEffects.Add("EffectRitualHeal");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IncreaseLifePointsDirect = 2;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff4";
                    break;
                // Combines the bless and holy defense effects as Nature1 does, but raises defense
                // dice for allies in range instead of setting DefendNextAttacks.
                case XQConsts.SpellCardTypes.Paladin3:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualBless");
                    spell.TargetEffects.Add("EffectHolyDefense");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 2;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 3;
                    spell.Effect.IncreaseDefenseDices = 1;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff2";
                    break;                      
                // Only the Chaos cases set AIChancePct; every other case leaves it at whatever
                // value the spell held. The values run from 70 here down to 30 for Chaos5. This
                // card summons two darkknight creatures for 4 turns and targets the caster.
                case XQConsts.SpellCardTypes.Chaos1:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualBlueLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.darkknight;
                    spell.Effect.EvokeCreaturesCount = 2;
                    spell.Effect.EvokeCreatureTurns = 4;
                    spell.SfxDelay = 0.4f;
                    spell.SfxPostName = "sfx-spell-summon1";
                    spell.AIChancePct = 70;
                    break;
                // Stores -1 in IncreaseDefenseDices, the same field buffs fill with +1, on enemies
                // in range 3 for one turn.
                case XQConsts.SpellCardTypes.Chaos2:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualCurse");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 1;
                    spell.Effect.IncreaseDefenseDices = -1;
                    spell.SfxDelay = 0.4f;
                    spell.SfxPostName = "sfx-spell-buff5";
                    spell.AIChancePct = 60;
                    break;
                // Sets the same IncreaseAttackDices of 1 as Barbarian2, but on allies in range 3
                // for two turns.
                case XQConsts.SpellCardTypes.Chaos3:
                    spell.CharAnimation = "SpellCast3";
                    spell.TargetEffects.Add("EffectBerserk");
                    spell.TargetEffects.Add("EffectRitualAttack");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.Effect.IncreaseAttackDices = 1;
                    spell.SfxDelay = 0.15f;
                    spell.SfxPostName = "sfx-spell-buff1";
                    spell.AIChancePct = 60;
                    break;
                // Lowers movement by a fixed DecreaseMovementSteps of 1 for two turns, where Air3
                // uses a percentage.
                case XQConsts.SpellCardTypes.Chaos4:
                    spell.CharAnimation = "SpellCast2";
                    spell.TargetEffects.Add("EffectRitualZombie");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 3;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.Effect.DecreaseMovementSteps = 1;
                    spell.SfxDelay = 0.15f;
                    spell.SfxPostName = "sfx-spell-buff5";
                    spell.AIChancePct = 50;
                    break;
                // Has the lowest AIChancePct, 30, for a two-turn attack die bonus to allies in
                // range 2.
                case XQConsts.SpellCardTypes.Chaos5:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualBless");
                    spell.TargetEffects.Add("EffectWeaponBreak");
                    spell.Target = GameCardSpell.SpellTargets.Ally;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 2;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 2;
                    spell.Effect.IncreaseAttackDices = 1;
                    spell.SfxDelay = 0.3f;
                    spell.SfxPostName = "sfx-spell-buff1";
                    spell.AIChancePct = 30;
                    break;
                // Stores -1 in IncreaseAttackDices on enemies in range 2 for one turn, and also
                // sets IsRemoveAtEndTurn.
                case XQConsts.SpellCardTypes.Chaos6:
                    spell.CharAnimation = "SpellCast2";
                    spell.TargetEffects.Add("EffectNegative");
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Range;
                    spell.AreaSize = 2;
                    spell.Length = GameCardSpell.SpellLengths.Turns;
                    spell.LengthTurns = 1;
                    spell.IsRemoveAtEndTurn = true;
                    spell.Effect.IncreaseAttackDices = -1;
                    spell.SfxDelay = 0.4f;
                    spell.SfxPostName = "sfx-spell-buff2";
                    spell.AIChancePct = 50;
                    break;
                // A melee hit with DirectDamage 4, the largest DirectDamage in this method, paired
                // with DirectDamageDicesDefense 3.
                case XQConsts.SpellCardTypes.Chaos7:
                    spell.CharAnimation = "PowerAttack1";
                    spell.Target = GameCardSpell.SpellTargets.Enemy;
                    spell.Area = GameCardSpell.SpellAreas.Melee;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.DirectDamage = 4;
                    spell.Effect.DirectDamageDicesDefense = 3;
                    spell.SfxDelay = 0.15f;
                    spell.SfxPostName = "sfx-spell-swoosh1";
                    spell.AIChancePct = 60;
                    break;    
                // Sets IsTransformToCreature to true but assigns no TransformToCreatureType, stat
                // values or TransformTurns, so those keep whatever the spell already held.
                case XQConsts.SpellCardTypes.ReturnToNormalForm:
                    spell.CharAnimation = "SpellCast1";
                    spell.TargetEffects.Add("EffectRitualSunLight");
                    spell.Target = GameCardSpell.SpellTargets.Self;
                    spell.Area = GameCardSpell.SpellAreas.Single;
                    spell.Length = GameCardSpell.SpellLengths.Immediate;
                    spell.Effect.IsTransformToCreature = true;
                    spell.SfxPostName = "sfx-spell-buff4";
                    break;         
            }
        }
        
        /// <summary>
        /// Maps an enemy type to its Chaos cards. Skeleton_wizard gets Chaos1 and Chaos2,
        /// troll_wizard gets Chaos3 and Chaos4, deadwarrior gets Chaos5, cyclops gets Chaos6 and
        /// daemon gets Chaos7. Each Chaos card goes to exactly one type here. Any other type,
        /// including the summoned and transformed types named in InitSpell, gets an empty list. A
        /// null enemy throws when EnemyType is read.
        /// </summary>
        public static List<GameCardSpell> GetEnemySpells(Enemy enemy) {
            // A new list per call, so the cards belong to the caller alone.
            List<GameCardSpell> spells = new List<GameCardSpell>();
            if (enemy.EnemyType == XQConsts.EnemiesTypes.skeleton_wizard) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos1));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos2));
            } else if (enemy.EnemyType == XQConsts.EnemiesTypes.troll_wizard) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos3));
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos4));
            } else if (enemy.EnemyType == XQConsts.EnemiesTypes.deadwarrior) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos5));
            } else if (enemy.EnemyType == XQConsts.EnemiesTypes.cyclops) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos6));
            } else if (enemy.EnemyType == XQConsts.EnemiesTypes.daemon) {
                spells.Add(new GameCardSpell(XQConsts.SpellCardTypes.Chaos7));
            }
            // Holds at most two cards and is never null.
            return spells;
        }
    }
}
