/*
 * Rolls groups of dice for combat, movement, spells and disarming, drawing each face from the
 * shared XQGameContext.Rnd.Next(1, 7). Every method returns one DieRollResult per die, holding the
 * raw face and its scored value, and reports an aggregate through an out parameter. A count of
 * zero or less skips the loop, giving an empty list and a zero total.
 */
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Common;

namespace Zenvodor.XQuest1.Engine
{
    public class DiceHelper
    {
        /// <summary>
        /// Scores each die as 1 or 0 and sums the hits. Attacks hit on faces 1–3, hero defense on
        /// 4–5, and enemy defense only on 6. For three attack dice showing 2, 5 and 1, the results
        /// are 1, 0, 1 and resultTotal is 2.
        /// </summary>
        public static List<DieRollResult> GetCombatRollingResult(bool isHero, int dices, bool isAttack, out int resultTotal)
        {
            resultTotal = 0;
            List<DieRollResult> rollResults = new List<DieRollResult>();

            XQConsts.DiceTypes diceType = XQConsts.DiceTypes.Attack;
            for (int i = 0; i < dices; i++)
            {
                int value = 0;
                int die = XQGameContext.Rnd.Next(1, 7);
                if (isAttack)
                {
                    if (die <= 3)
                        value = 1;

                    diceType = XQConsts.DiceTypes.Attack;
                }
                else
                {
                    // Defense roll
                    if (isHero)
                    {
                        if (die == 4 || die == 5)
                            value = 1;

                        diceType = XQConsts.DiceTypes.HeroDefense;
                    }
                    else
                    {
                        if (die == 6)
                            value = 1;

                        diceType = XQConsts.DiceTypes.EnemyDefense;
                    }
                }

                // DieFace keeps the raw face, so a caller can still show which side came up when
                // Result is 0.
                rollResults.Add(new DieRollResult() { Result = value, DieFace = die});
                resultTotal += value;
            }

            return rollResults;
        }

        /// <summary>
        /// Movement uses the raw faces as points rather than hits. Two dice showing 3 and 6 give
        /// Results 3 and 6 and a total of 9.
        /// </summary>
        public static List<DieRollResult> GetMovementRollingResult(int dices, out int resultTotal)
        {
            resultTotal = 0;
            List<DieRollResult> rollResults = new List<DieRollResult>();

            for (int i = 0; i < dices; i++)
            {
                int die = XQGameContext.Rnd.Next(1, 7);
                rollResults.Add(new DieRollResult() { Result = die, DieFace = die });
                resultTotal += die;
            }

            return rollResults;
        }

        /// <summary>
        /// Applies the same hit rules as the combat roll but takes the die type directly. Any type
        /// other than the two defense types falls through to the attack rule of faces 1–3.
        /// </summary>
        public static List<DieRollResult> GetSpellRollingResult(int dices, XQConsts.DiceTypes dieType, out int resultTotal)
        {
            resultTotal = 0;
            List<DieRollResult> rollResults = new List<DieRollResult>();

            for (int i = 0; i < dices; i++)
            {
                int die = XQGameContext.Rnd.Next(1, 7);

                if (dieType == XQConsts.DiceTypes.EnemyDefense)
                {
                    int value = (die == 6 ? 1 : 0);
                    rollResults.Add(new DieRollResult() { Result = value, DieFace = die });
                    resultTotal += value;
                }
                else if (dieType == XQConsts.DiceTypes.HeroDefense)
                {
                    int value = (die == 4 || die == 5 ? 1 : 0);
                    rollResults.Add(new DieRollResult() { Result = value, DieFace = die });
                    resultTotal += value;
                }
                else
                {
                    int value = (die <= 3 ? 1 : 0);
                    rollResults.Add(new DieRollResult() { Result = value, DieFace = die });
                    resultTotal += value;
                }
            }

            return rollResults;
        }

        /// <summary>
        /// resultTotal is not a sum but the best single outcome: 2 if any die showed 5 or 6,
        /// otherwise 1 if any showed 4, otherwise 0. Faces 4 and 2 give 1, and faces 4 and 6 give
        /// 2. Its DieFace stays at 1 throughout.
        /// </summary>
        public static List<DieRollResult> GetDisarmRollingResult(int diceCount, out DieRollResult resultTotal)
        {
            resultTotal = new DieRollResult() { Result = 0, DieFace = 1 };
            List<DieRollResult> resultsList = new List<DieRollResult>();

            for (int i = 0; i < diceCount; i++)
            {
                DieRollResult result = new DieRollResult() { Result = 0, DieFace = 1 };
                int die = XQGameContext.Rnd.Next(1, 7);
                result.DieFace = die;

                // Face 5 or 6 scores 2, face 4 scores 1, and lower faces keep the initial 0.
                if (die >= 5)
                    result.Result = 2;
                else if (die >= 4)
                    result.Result = 1;

                resultsList.Add(result);

                // This only ever raises resultTotal.Result, so a later die scoring 1 cannot lower
                // an earlier 2.
                if (result.Result == 2)
                    resultTotal.Result = 2;
                else if (result.Result == 1 && resultTotal.Result == 0)
                    resultTotal.Result = 1;
            }

            return resultsList;
        }
    }
}
