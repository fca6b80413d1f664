using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Common.Storage;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Domain;
using Zenvodor.XQuest1.Items.Domain;

namespace Zenvodor.XQuest1.Engine
{
    // Responsible for calculating turn behavior for all enemies (boss, npcs, etc...)
    // I will oversimplify logic to calculate action, i did not want to spend more time on this. 
    // Just make the enemies follow simple paths and try to attack the heroes somehow.
    //
    public class AIEngine
    {
        /// <summary>
        /// States form a per-turn cycle: None picks the first action, Move may lead to Attack, and
        /// any other state goes back through None to look for a follow-up spell or ranged attack,
        /// ending at Complete.
        /// </summary>
        public enum AIStatuses
        {
            None = 0,
            Move = 1,
            Attack = 2,
            AttackRanged = 3,
            AttackWand = 4,
            Spell = 5,
            Complete = 6,
        }

        // maximum paths engine will search for new targets
        // choosing a greater value tend to be more accurate towards finding the best target, but will consume more CPU
        // i limited the search to 4 turns, which usually stops searching before looking to full paths
        // trying to find a target that is closer. This prevents long searchs while still being an accurte search
        private const int MAX_TURNS_TO_REACH_TARGET = 4; 

        // The amount of time "thinking" before executing the action.
        //
        private const float THINK_TIME_SEC = 0.4f;                           

        // The amount of time to wait between moves. This gives a better effect and make enemy movement same 
        // as player movement 
        //
        private const int WAIT_BETWEEN_MOVES_TIME_MS = 150;                    

        // the amount of time to wait for action to complete before executing AI logic.
        // Usually used to wait for attack to complete
        //
        private const int WAIT_FOR_COMPLETE_TIME_MS = 1500;

        /// <summary>
        /// A candidate target with its path; SortValue is a score where lower is better, so a plain
        /// ascending Sort puts the preferred target first.
        /// </summary>
        private class TargetPath : IComparable<TargetPath>
        {
            public LevelCharacter Character;
            public List<int[]> Path;
            public int SortValue;
            public bool IsWandAttack;

            public TargetPath(LevelCharacter character, List<int[]> path, bool isWandAttack)
            {
                this.Character = character;
                this.Path = path;
                this.SortValue = 0;
                this.IsWandAttack = isWandAttack;
            }

            /// <summary>
            /// A null argument compares as equal instead of throwing, and ties return 0, so
            /// List.Sort does not keep the original order of equal scores.
            /// </summary>
            public int CompareTo(TargetPath another)
            {
                if (another != null)
                {
                    if (this.SortValue < another.SortValue)
                        return -1;
                    if (this.SortValue > another.SortValue)
                        return 1;
                }
                return 0;
            }
        }
     

        /// <summary>
        /// AI engine status
        /// </summary>
        public AIStatuses Status;
        private Enemy enemy;
        private LevelCharacter currentPathTarget;       // Stores current path target. When a combat fails, AI will try to keep path to the same target
                                                        // as much as possible. i.e. keeps attacking the same player until try has to move to outofrange
                                                        // Target needs to be alive and playing
        private List<int[]> movePath;
        private LevelCharacter attackTarget;
        private GameCardSpell castingSpell;

        public AIEngine(Enemy enemy)
        {
            Status = AIStatuses.None;
            this.enemy = enemy;
        }

        public List<int[]> GetMovePath()
        {
            return this.movePath;
        }

        public LevelCharacter GetAttackTarget()
        {
            return attackTarget;
        }

        public GameCardSpell GetCastingSpell()
        {
            return castingSpell;
        }

        /// <summary>
        /// Must be called at the start of every enemy turn; currentPathTarget and castingSpell are
        /// kept across turns on purpose so target preference carries over.
        /// </summary>
        public void BeginTurn()
        {
            this.Status = AIStatuses.None;
            attackTarget = null;
            movePath = null;
        }

        /// <summary>
        /// Called repeatedly during a turn; each call advances Status by one step and the caller
        /// executes the action it names before calling again.
        /// </summary>
        public void CalculateNextAction(Level level)
        {
            if (this.Status == AIStatuses.None)     // First action for turn, defines Spell or Attack or Move
            {
                // always try to cast spells (if it can cast some spell ...)
                //
                CalculateSpellAction(level);

                // try ranged attack
                //
                if (this.Status == AIStatuses.None && enemy.IsAttackRangedAllowed())
                {
                    // Only reached when no spell was chosen, so a spell always wins over a ranged
                    // attack in the same step.
                    CalculateRangeAttackAction(level);
                }

                // we do not have spell or ranged attack target, move and attack
                //
                if (this.Status == AIStatuses.None)
                {
                    // Simplified. We search for all possible squares this enemy can move considering movement points adn support steps
                    // Given the highlight squares, search for player characters in the movement area and
                    // try to calculate the shortest path towards to the best target using a score based formula. 
                    // I need to search with main path iteration because pathfinding (already had) is not able to calculate paths 
                    // to a specific none reachable square, e.g. there is a player standing in a square and i will use path
                    // to try to reach the closicest square adjacent to the player.
                    int maxTurns = enemy.CurrentMovementSteps * AIEngine.MAX_TURNS_TO_REACH_TARGET; // MAX_TURNS_TO_REACH_TARGET turns limit for search. Reduce AI calculation time
                                                                                                    // Enemies will not try to search high distant targets: Fine!! IMHO
                    level.HighlightCharacterMovements(enemy, maxTurns);

                    // find players in the highlight squars
                    List<AIEngine.TargetPath> targetPaths = new List<AIEngine.TargetPath>();
                    // A hero counts only when its own square was flagged by the movement highlight
                    // and carries a non-empty path, so heroes beyond the search radius are
                    // ignored.
                    foreach (var character in level.Heroes)
                    {
                        if (character.IsPlaying && level.Squares[character.Row][character.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemyMovement)
                            if (level.Squares[character.Row][character.Col].HighlightPath != null && level.Squares[character.Row][character.Col].HighlightPath.Count > 0)
                                targetPaths.Add(new AIEngine.TargetPath(character, level.Squares[character.Row][character.Col].HighlightPath, false));
                    }

                    if (targetPaths.Count > 0)
                    {
                        AIEngine.TargetPath bestPath = CalculateBestTarget(targetPaths);
                        this.movePath = bestPath.Path;
                        // The last square of a path is the hero's square, which cannot be entered;
                        // dropping it leaves the path to an adjacent square. This mutates the list
                        // stored on the level square.
                        this.movePath.RemoveAt(this.movePath.Count - 1);    // removes last path square for monsters (i will reach target and do an att`ack isntead)

                        // We need to search paths for a adjacent target (monster) or base paths that are longer than the maximum steps 
                        // for the enemy (movement pseps + support steps)
                        if (this.movePath.Count == 0)
                        {
                            // An empty path after trimming means the target is already adjacent,
                            // so the enemy attacks without moving.
                            this.attackTarget = bestPath.Character;
                            this.currentPathTarget = bestPath.Character;
                            this.Status = AIStatuses.Attack;
                        }
                        else if (this.movePath.Count > this.enemy.CurrentMovementSteps)
                        {
                            // We need to remove a few path steps to consider only the amount that the enemy can move
                            // if (index >= current steps ) and (last square ishighlighted)
                            // then remove
                            for (int i = this.movePath.Count - 1; i >= 0; i--)
                            {
                                // Walks back from the end until it finds a square within this
                                // turn's steps that is still flagged as reachable; squares counted
                                // only by the multi-turn search radius are removed. With 3 steps
                                // and a 7-square path, indices 6 down to 3 go first.
                                if (i < this.enemy.CurrentMovementSteps && level.Squares[this.movePath[i][0]][this.movePath[i][1]].HighlightStatus == LevelSquare.HighlightStatuses.EnemyMovement)
                                    break; // Condition passed. Last accepted square index found
                                this.movePath.RemoveAt(i);
                            }

                            // If no square of the path is reachable this turn the enemy ends its
                            // turn instead of standing still.
                            if (this.movePath.Count == 0)   //  pointless to move?
                            {
                                this.Status = AIStatuses.Complete;
                            }
                            else
                            {
                                // No attackTarget is set here because the target stays out of
                                // reach after this move; only the path target is remembered for
                                // the next turn.
                                currentPathTarget = bestPath.Character;
                                this.Status = AIStatuses.Move;
                            }

                        }
                        else  // thre is a valid path and a target character in flag isPlaying, attack it!!!!
                        {
                            // The whole path fits in this turn, so the move is followed by an
                            // attack on the next step.
                            this.attackTarget = bestPath.Character; // store the target to attack and execute move first
                            currentPathTarget = bestPath.Character;
                            this.Status = AIStatuses.Move;
                        }
                    }
                    else
                    {
                        this.Status = AIStatuses.Complete;
                    }
                }

            }
            else if (this.Status == AIStatuses.Move && this.attackTarget != null)   // move action complete and has attack target -> just attack then
            {
                // Second step after a full move: attackTarget was set only when the path ended
                // next to the target.
                this.Status = AIStatuses.Attack;
            }
            else                                // All other status except None is just to check if there is additional actions to execute...
            {
                // Resetting to None lets the spell and ranged checks below set a new status; if
                // they set nothing the turn ends as Complete.
                Status = AIStatuses.None;

                // if no more actios to execute, search for spell action only if the enemy has attack or spell action available
                //
                if (enemy.HasAttackOrSearchActions())
                {
                    CalculateSpellAction(level);

                    // Last try is to do a ranged attack if available
                    //
                    if (this.Status == AIStatuses.None && enemy.IsAttackRangedAllowed())
                    {
                        CalculateRangeAttackAction(level);
                    }
                }

                if (this.Status == AIStatuses.None)
                    this.Status = AIStatuses.Complete;
            }
        }

        // Gets the best range attack target. This method is executed many times per dialog, so it cannot consume 
        // too much CPU 
        //
        private void CalculateRangeAttackAction(Level level)
        {
            // The highlight is recomputed on the level squares, so it overwrites any movement
            // highlight done earlier in the same turn.
            level.HighlightPlayerRangedAttacks(enemy);

            List<AIEngine.TargetPath> targetPaths = new List<AIEngine.TargetPath>();
            foreach (var character in level.Heroes)
            {
                if (character.IsPlaying)
                {
                    // Wand and ranged attacks are told apart only by the highlight status of the
                    // hero's square; the path list stays empty because no movement is needed.
                    bool isRangedAttack = level.Squares[character.Row][character.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemyRangedAttack;
                    bool isWandAttack = level.Squares[character.Row][character.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemyWandAttack;
                    if ((isRangedAttack || isWandAttack))
                        targetPaths.Add(new AIEngine.TargetPath(character, new List<int[]>(), isWandAttack));
                }
            }

            if (targetPaths.Count > 0)  // Do range attack
            {
                AIEngine.TargetPath bestTarget = CalculateBestTarget(targetPaths);
                this.attackTarget = bestTarget.Character;
                this.currentPathTarget = bestTarget.Character;
                this.Status = bestTarget.IsWandAttack ? AIStatuses.AttackWand : AIStatuses.AttackRanged;
            }
        }

        // gets a suitable spell to cast
        //
        private void CalculateSpellAction(Level level)
        {
            // The shuffle below uses a random key per element, so each call tries the castable
            // spells in a different order and the first one passing its chance roll is cast.
            var castableSpells = enemy.GetCastableSpells(false);
            if (castableSpells.Count > 0)
            {
                // Always order by random first, so enemies will not always try to cast spells
                // in the same order 
                //
                castableSpells = castableSpells.OrderBy(a => XQGameContext.Rnd.Next()).ToList();

                // Iterate the ordered spells and randomly try to cast a spell from chance pct
                List<GameCardSpell> processedSpells = new List<GameCardSpell>();
                foreach (GameCardSpell spell in castableSpells)
                {
                    if (spell.IsPassiveAbility)     // skip passive spells. Not castable...
                        continue;

                    bool shouldCastSpell = false;
                    AIEngine.TargetPath bestTargetPath = null;

                    // use a simple algorithm for castable spells
                    if (spell.IsSelfCastedOnly())
                    {
                        // Heal spells are judged by missing health, all others by whether the
                        // effect is already present.
                        bool checkHeal = spell.Effect.IncreaseLifePointsDirect > 0 || spell.Effect.IncreaseLifePointsDices > 0;

                        if (spell.Area == GameCardSpell.SpellAreas.Range)  // range healing spell highlights other enemies
                        {
                            List<SpellTargetSquare> squares = level.GetSpellTargetSquares(this.enemy, null, spell);  // As this is executed many times per dialog, cannot consume much CPU
                            List<SpellTargetSquare> charactersSquares = squares.Where(x => x.Character != null).ToList();
                            // With several characters in the area the spell is cast as soon as one
                            // of them is below 90% health or lacks the effect; it is held back
                            // only when all of them would gain nothing.
                            if (charactersSquares.Count > 1)    // more than one char, so i need to check if with the counts of the skill i need to effect all or it for my self
                            {
                                bool shouldEffectAll = true;
                                foreach (SpellTargetSquare sq in charactersSquares)
                                {
                                    if (checkHeal)
                                    {
                                        if (sq.Character.GetCurrentHealthPct() < 90f)
                                        {
                                            shouldEffectAll = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (!sq.Character.HasSpellEffects(spell))
                                        {
                                            shouldEffectAll = false;
                                            break;
                                        }
                                    }
                                }

                                if (!shouldEffectAll)
                                    shouldCastSpell = true;
                            }
                            else if (charactersSquares.Count == 1 && charactersSquares[0].Character.CharId != enemy.CharId)  // only 1 and its not the caster
                            {
                                if (checkHeal)
                                {
                                    if (charactersSquares[0].Character.GetCurrentHealthPct() < 90f) // cant waste healing...
                                        shouldCastSpell = true;
                                }
                                else
                                {
                                    if (!charactersSquares[0].Character.HasSpellEffects(spell))
                                        shouldCastSpell = true;
                                }

                            }
                        }
                        else   // self spell
                        {
                            if (checkHeal) // For heal spells only heal if below a specified pct, avoiding using of spells
                            {
                                if (this.enemy.GetCurrentHealthPct() < 90f) // cant waste healing...
                                    shouldCastSpell = true;
                            }
                            else // For other self casted spells, never recast the same spell
                            {
                                if (!this.enemy.HasSpellEffects(spell)) // avoids casting the same spell again and again
                                    shouldCastSpell = true;
                            }
                        }
                    }
                    else  // Must calculate highlight for hero/monsters only
                    {
                        if (level.HighlightSpellTargets(this.enemy, spell))
                        {
                            List<AIEngine.TargetPath> targetPaths = new List<AIEngine.TargetPath>();
                            if (spell.Target == GameCardSpell.SpellTargets.Enemy)
                            {
                                foreach (var character in level.Heroes)
                                {
                                    if (character.IsPlaying && level.Squares[character.Row][character.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemySpell)
                                        targetPaths.Add(new AIEngine.TargetPath(character, new List<int[]>(), false));
                                }
                            }
                            else
                            {
                                foreach (var character in level.PlayingEnemies)
                                {
                                    if (character.IsPlaying && level.Squares[character.Row][character.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemySpell)
                                        targetPaths.Add(new AIEngine.TargetPath(character, new List<int[]>(), false));
                                }
                            }

                            if (targetPaths.Count > 0)   // There is at least 1
                            {
                                // Spell targets are chosen at random among highlighted characters,
                                // not by the score used for attacks.
                                bestTargetPath = targetPaths[XQGameContext.Rnd.Next(targetPaths.Count)];
                                shouldCastSpell = true;
                            }
                        }
                    }

                    // Given the above choice, if the should spell flag is true, then choose a random number 
                    // Example of spell chance:
                    //  - Poison AI chance can be set to 100%
                    //  - Heal AI chance can be set to 50%
                    if (shouldCastSpell)
                    {
                        // Next(101) gives 0 to 100 inclusive, so an AIChancePct of 100 always
                        // casts and 0 still casts about once in 101 rolls.
                        int chancePct = XQGameContext.Rnd.Next(101);
                        if (chancePct <= spell.AIChancePct)
                        {
                            this.castingSpell = spell;
                            // Self-cast spells leave attackTarget null, which also clears the
                            // remembered path target.
                            attackTarget = bestTargetPath == null ? null : bestTargetPath.Character;
                            currentPathTarget = attackTarget;
                            Status = AIStatuses.Spell;
                            Debug.Log("AI Casting spell: " + spell.SpellType);
                            break;
                        }
                    }
                }
            }
        }


        // Calculate best target considering the paths and the score of the target
        // Score is calculated by damage ratios, dist to target, etc...
        //
        private AIEngine.TargetPath CalculateBestTarget(List<AIEngine.TargetPath> targetPaths)
        {
            // With a single candidate no score is computed and that candidate is always returned.
            bool hasCurrentTarget = false;
            if (targetPaths.Count > 1)
            {
                foreach (AIEngine.TargetPath targetPath in targetPaths)
                {
                    targetPath.SortValue = 0;

                    // Favors last target path that had success attacking. AI will try to complete the attack there
                    if (this.currentPathTarget != null && currentPathTarget.IsPlaying && targetPath.Character.CharId == currentPathTarget.CharId) // favors attack the same target until it is playing!!!!
                    {
                        hasCurrentTarget = true;
                        // The remembered target gets a 5-point bonus, and while it is among the
                        // candidates the random pick below is skipped.
                        targetPath.SortValue -= 5;
                    }

                    int turns = 0;
                    if (this.enemy.CurrentMovementSteps > 0)
                        turns = Math.Max(0, (targetPath.Path.Count - 1) / this.enemy.CurrentMovementSteps);

                    int atkDamageRatio = this.enemy.GetCurrentAttackDices();  // everything is considered melee
                    int defDamageRatio = this.enemy.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee);  // everything is considered melee
                    int charAtkDamageRatio = targetPath.Character.GetCurrentAttackDices();
                    int charDefDamageRatio = targetPath.Character.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee);

                    targetPath.SortValue += (turns * 4);  // Prefer to reach target in less turns possible, avoiding other targets path to interfere with his damage
                    // Lower health lowers the score, so weaker heroes are favoured; 40 health
                    // points adds 12.
                    targetPath.SortValue += (int)(targetPath.Character.CurrentHealthPoints * 0.3f);

                    // damage ratio
                    int dif = Math.Abs(atkDamageRatio - charDefDamageRatio);
                    // Both gaps raise the score, so matchups where the dice are evenly balanced
                    // are preferred; attack 3 against defence 1 adds 4.
                    targetPath.SortValue += (dif * 2);

                    dif = Math.Abs(defDamageRatio - charAtkDamageRatio);
                    targetPath.SortValue += (dif * 2);
                }

                // target sort
                targetPaths.Sort();

                // We select the best target 90% of the time and others 10% to make enemies a bit less precise but very effective.
                // One possible way to improve AI is to implement an agression level 
                //
                if (!hasCurrentTarget)
                {
                    int chancePct = XQGameContext.Rnd.Next(101);
                    // Values 91 to 100 are 10 of the 101 outcomes, so about one pick in ten is a
                    // uniformly random candidate, which may still be the best one.
                    if (chancePct > 90)
                    {
                        int indexRnd = XQGameContext.Rnd.Next(targetPaths.Count);
                        return targetPaths[indexRnd];
                    }
                    else
                        return targetPaths[0];
                }
                else
                    return targetPaths[0];
            }
            else
                return targetPaths[0];

        }

        /// <summary>
        /// Drops references so the enemy and targets are not kept alive by this engine.
        /// </summary>
        public void Dispose()
        {
            this.enemy = null;
            this.attackTarget = null;
            this.movePath = null;
            this.currentPathTarget = null;
        }
    }
}
