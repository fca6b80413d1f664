/*
 * Resolves casting a spell. GetSpellDiceResult can roll an immediate spell's dice beforehand, and
 * HandleSpellEffects then reuses that roll or rolls itself. HandleSpellEffects also plays the
 * caster's animation, sounds, particles and projectiles, and applies the effect to every character
 * in the squares the level reports as targets. Caster, Spell, the roll and IsAllowedMoreMovements
 * stay on the instance for the caller to read afterwards, and the returned value says whether dice
 * were rolled.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Items.Domain;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class SpellHandler
    {
        public LevelCharacter Caster;

        public GameCardSpell Spell;

        /// <summary>
        /// Total of the last spell roll, written through out arguments; it is left unchanged for
        /// spells that roll no dice.
        /// </summary>
        public int DiceResult;

        public List<DieRollResult> SpellDices;

        /// <summary>
        /// Only ever set to true, by lasting spells with PassAndDamageEnemies; nothing here resets
        /// it.
        /// </summary>
        public bool IsAllowedMoreMovements;

        public enum SpellHandlerResults
        {
            None,
            RollDices
        }

        /// <summary>
        /// Checks damage dice, then defense dice, then healing dice, in that order. It returns null
        /// for non-immediate spells or spells without dice, and HandleSpellEffects then rolls its
        /// own. Defense dice are Defense dice against a hero target and Attack dice otherwise.
        /// </summary>
        public static SpellHandlerDiceResult GetSpellDiceResult(LevelCharacter caster, LevelCharacter target, GameCardSpell spell)
        {
            SpellHandlerDiceResult diceResult = null;

            if (spell.Length == GameCardSpell.SpellLengths.Immediate)
            {
                if (spell.Effect.DirectDamageDices > 0)
                {
                    diceResult = new SpellHandlerDiceResult();
                    // The out argument fills the result's DiceResult field directly.
                    diceResult.SpellDices = DiceHelper.GetSpellRollingResult(spell.Effect.DirectDamageDices, XQConsts.DiceTypes.Attack, out diceResult.DiceResult);
                }
                else if (spell.Effect.DirectDamageDicesDefense > 0)
                {
                    diceResult = new SpellHandlerDiceResult();
                    diceResult.SpellDices = DiceHelper.GetSpellRollingResult(spell.Effect.DirectDamageDicesDefense, target.IsHero ? XQConsts.DiceTypes.Defense : XQConsts.DiceTypes.Attack, out diceResult.DiceResult);
                }
                else if (spell.Effect.IncreaseLifePointsDices > 0)
                {
                    diceResult = new SpellHandlerDiceResult();
                    diceResult.SpellDices = DiceHelper.GetSpellRollingResult(spell.Effect.IncreaseLifePointsDices, XQConsts.DiceTypes.Attack, out diceResult.DiceResult);
                }
            }

            return diceResult;
        }

        /// <summary>
        /// spellDiceResult may be null or have null SpellDices; each dice branch then rolls afresh.
        /// target goes to GetSpellTargetSquares, to the defense dice choice, and to the transform
        /// and backstab effects. For immediate spells only the first matching effect in the chain
        /// below is applied.
        /// </summary>
        public SpellHandlerResults HandleSpellEffects(Level level, LevelCharacter caster, LevelCharacter target, GameCardSpell spell, SpellHandlerDiceResult spellDiceResult)
        {
            SpellHandlerResults result = SpellHandlerResults.None;

            Caster = caster;
            Spell = spell;

            // Handle number of castable only
            if (spell.CurrentCastCount > 0)
            {
                spell.CurrentCastCount--;
            }

            // Handle caster animations
            if (!string.IsNullOrEmpty(spell.CharAnimation))
            {
                caster.PlayAnimation(spell.CharAnimation);
            }

            // Handle SFX 
            if (!string.IsNullOrEmpty(spell.SfxPreName))
            {
                // The pre-cast sound plays at once and the post-cast sound plays after SfxDelay.
                caster.PlaySfxDelayed(spell.SfxPreName, 0f);
            }
            if (!string.IsNullOrEmpty(spell.SfxPostName))
            {
                caster.PlaySfxDelayed(spell.SfxPostName, spell.SfxDelay);
            }

            // Gets all affected square by range
            List<SpellTargetSquare> allSquares = level.GetSpellTargetSquares(caster, target, spell);
            // The effects below hit only squares holding a character; allSquares is still used for
            // range markers and trap disarming.
            List<SpellTargetSquare> characters = allSquares.Where(x => x.Character != null).ToList();

            // Create target squares with character particles
            if (spell.TargetEffects != null && spell.TargetEffects.Count > 0)
            {
                foreach (var effect in spell.TargetEffects)
                {
                    // For summoning spells the inner loop skips every square, so no target
                    // particles are made. Transform spells create them without the caster
                    // animation name.
                    foreach (var sq in characters)
                    {
                        // Ignore summon creatures because they create their own effect target
                        if (spell.Effect.EvokeCreaturesCount > 0)
                        {
                            continue;
                        }

                        if (spell.Effect.IsTransformToCreature)
                        {
                            level.GetSquareAtLocation(sq.Row, sq.Col).CreateParticle(caster, effect, null);
                        }
                        else
                        {
                                level.GetSquareAtLocation(sq.Row, sq.Col).CreateParticle(caster, effect, spell.CharAnimation);
                        }
                    }
                }
            }
            
            // If it affects a range target all free neignboard squares 
            if (spell.Area == GameCardSpell.SpellAreas.Range && allSquares.Count > 1)
            {
                foreach (var sq in allSquares)
                {
                    LevelSquare square = level.GetSquareAtLocation(sq.Row, sq.Col);
                    if (square != null && square.Character == null 
                            && square.Item == null
                            && square.Tile != null 
                            && square.Tile.TileType != XQConsts.LevelTileTypes.empty)
                    {
                        square.CreateEffectSpellTarget();
                    }
                }
            }

            // Handle particle that shoots 
            if (!string.IsNullOrEmpty(spell.ProjectileParticle))
            {
                // One projectile is made per target character, aimed at that character's visual
                // position.
                foreach (var sq in characters)
                {
                    caster.CreateProjectile(spell.CharAnimation, spell.ProjectileParticle, sq.Character.Visual.transform.position);
                }
            }

            // Handle rotation of caster
            foreach (var sq in characters)
            {
                caster.RotateTowards(sq.Character);
                break;
            }

            // Handle different spell lengths
            if (spell.Length == GameCardSpell.SpellLengths.Turns || 
                spell.Length == GameCardSpell.SpellLengths.UntilEnemyVisible || 
                spell.Length == GameCardSpell.SpellLengths.UntilHurt)
            {
                // Handle spell effect gained and add it to character
                foreach (var sq in characters)
                {
                    // Lasting spells only attach their effect to each target; no damage or healing
                    // is applied here for them.
                    sq.Character.AddSpellEffects(spell);

                }

                // Special handling for this kind of speciell effect
                if (spell.Effect.PassAndDamageEnemies > 0)
                {
                    this.IsAllowedMoreMovements = true;
                }
            }
            else if (spell.Length == GameCardSpell.SpellLengths.Immediate)
            {
                // Direct damage for every target char
                if (spell.Effect.DirectDamageDices > 0)
                {
                    // Reusing the pre-rolled dice keeps SpellDices and the damage in step with the
                    // earlier roll.
                    if (spellDiceResult == null || spellDiceResult.SpellDices == null)
                    {
                        SpellDices = DiceHelper.GetSpellRollingResult(spell.Effect.DirectDamageDices, XQConsts.DiceTypes.Attack, out DiceResult);
                    }
                    else
                    {
                        SpellDices = spellDiceResult.SpellDices;
                        DiceResult = spellDiceResult.DiceResult;
                    }

                    // Every target character gets damage
                    foreach (var sq in characters)
                    {
                        // Every target takes the same total, so a roll of 7 costs each character
                        // 7.
                        level.RemoveCharacterLife(sq.Character, caster, DiceResult, spell.CharAnimation);
                    }

                    result = SpellHandlerResults.RollDices;
                }
                else if (spell.Effect.DirectDamage > 0)
                {
                    // Dices are thrown to reduce the hit
                    if (spell.Effect.DirectDamageDicesDefense > 0)
                    {
                        if (spellDiceResult == null || spellDiceResult.SpellDices == null)
                        {
                            SpellDices = DiceHelper.GetSpellRollingResult(spell.Effect.DirectDamageDicesDefense, target.IsHero ? XQConsts.DiceTypes.Defense : XQConsts.DiceTypes.Attack, out DiceResult);
                        }
                        else
                        {
                            SpellDices = spellDiceResult.SpellDices;
                            DiceResult = spellDiceResult.DiceResult;
                        }

                        // The defense roll is subtracted from the fixed damage. DirectDamage 5 and
                        // a roll of 3 deal 2 to each target, while a roll of 5 or more deals
                        // nothing, though RollDices is still returned.
                        int resultDice = spell.Effect.DirectDamage - DiceResult;
                        if (resultDice > 0)
                        {
                            // Every target character gets damage
                            foreach (var sq in characters)
                            {
                                level.RemoveCharacterLife(sq.Character, caster, resultDice, spell.CharAnimation);
                            }
                        }

                        result = SpellHandlerResults.RollDices;
                    }
                    else 
                    {
                        // Direct damage for all - no dice defense allowed
                        foreach (var sq in characters)
                        {
                            // Returns None, since no dice are involved.
                            level.RemoveCharacterLife(sq.Character, caster, spell.Effect.DirectDamage, spell.CharAnimation);
                        }
                    }
                }
                else if (spell.Effect.IncreaseLifePointsDices > 0)
                {
                    if (spellDiceResult == null || spellDiceResult.SpellDices == null)
                    {
                        SpellDices = DiceHelper.GetSpellRollingResult(spell.Effect.IncreaseLifePointsDices, XQConsts.DiceTypes.Attack, out DiceResult);
                    }
                    else
                    {
                        SpellDices = spellDiceResult.SpellDices;
                        DiceResult = spellDiceResult.DiceResult;
                    }

                    // Every target character gets healed
                    foreach (var sq in characters)
                    {
                        // Each target is healed by the same rolled total.
                        sq.Character.IncreaseCurrentHealthPoints(DiceResult, true);
                    }

                    result = SpellHandlerResults.RollDices;
                }
                else if (spell.Effect.IncreaseLifePointsDirect > 0)
                {
                    foreach (var sq in characters)
                    {
                        sq.Character.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirect, true);
                    }
                }
                else if (spell.Effect.IncreaseAttackActions > 0)
                {
                    foreach (var sq in characters)
                    {
                        sq.Character.IncreaseCurrentAttackActions(spell.Effect.IncreaseAttackActions);
                    }
                }
                else if (spell.Effect.IsRevealAndDisarmTraps)
                {
                    // Trap disarming uses all affected squares, not only those holding characters.
                    level.DisarmTrapsInArea(caster, allSquares, spell.CharAnimation, spell.TargetEffects);
                }
                else if (spell.Effect.EvokeCreaturesCount > 0)
                {
                    List<string> evokedCreaturesNames = new List<string>();
                    // Each evocation may fail and return an empty name; only the names of created
                    // creatures are collected and passed on with the caster's id.
                    for (int i = 0; i < spell.Effect.EvokeCreaturesCount; i++)
                    {
                        string creatureName = GameScene.Instance.EvokeCreature(caster, spell.Effect.EvokeEnemyType, spell.Effect.EvokeCreatureTurns, spell.TargetEffects, spell.CharAnimation);
                        if (!string.IsNullOrEmpty(creatureName))
                        {
                            evokedCreaturesNames.Add(creatureName);
                        }
                    }

                    level.RemoveEvokedCreatures(caster.CharId, evokedCreaturesNames, false);
                }
                else if (spell.Effect.IncreaseLifePointsDirectEvoked > 0)
                {
                    // Evoked creatures are specific target like a healing potion spell
                    foreach (var sq in characters)
                    {
                        sq.Character.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirectEvoked, true);
                    }
                }
                else if (spell.Effect.KillEvokedForHPPct > 0)
                {
                    // The true argument (firstOnly) removes only the first evoked creature found;
                    // the health it had is returned and used below.
                    int totalHPGain = level.RemoveEvokedCreatures(caster.CharId, null, true);
                    // When the removal returns 0, the caster gains nothing.
                    if (totalHPGain > 0)
                    {
                        // Convert.ToInt32 rounds to even. At 50 percent, a removed creature with
                        // 12 health gives 6, while one with 5 health gives 2.5, which rounds to 2.
                        int hpMax = System.Convert.ToInt32((totalHPGain / 100d) * spell.Effect.KillEvokedForHPPct);
                        caster.IncreaseCurrentHealthPoints(hpMax, true);
                    }
                }
                else if (spell.Effect.IsTransformToCreature)
                {
                    // Works only on hero targets and toggles: a transformed hero returns to
                    // normal, and any other hero transforms.
                    if (target.IsHero)
                    {
                        if (target.IsTransformed)
                        {
                            ((Hero)target).TransformToNormal(false);
                        }
                        else
                        {
                            ((Hero)target).TransformToCreature(spell);
                        }
                    }
                }
                else if (spell.Effect.JumpAndBackstabEnemy > 0)
                {
                    level.JumpAndBackstab(caster, target, spell.Effect.JumpAndBackstabEnemy, spell.CharAnimation);
                }
                else if (spell.Effect.BothCharsDamageDirect > 0)
                {
                    // Damage caster itself
                    level.RemoveCharacterLife(caster, null, spell.Effect.BothCharsDamageDirect, spell.CharAnimation);

                    // Damage all targets
                    foreach (var sq in characters)
                    {
                        // The caster has already taken the same damage with no attacker passed;
                        // each target now takes it from the caster.
                        level.RemoveCharacterLife(sq.Character, caster, spell.Effect.BothCharsDamageDirect, spell.CharAnimation);
                    }
                }
                else if (spell.Effect.IsDispellEffects)
                {
                    // Remove effects
                    foreach (var sq in characters)
                    {
                        sq.Character.DispelEffects();
                    }
                }
            }

            // RollDices is returned only by the dice-based damage and healing branches.
            return result;
        }
    }
}
