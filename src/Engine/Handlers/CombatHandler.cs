/*
 * Resolves one attack between two characters as soon as it is constructed. Each side rolls combat
 * dice, then a double-damage spell or a critical can double the attack total once, a miss zeroes
 * it, a dodge flags it, and a stun may be rolled last. The totals and flags carry short JSON
 * names, while both character references are ignored, so a deserialized instance holds only
 * outcomes. The parameterless constructor computes nothing.
 */
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class CombatHandler
    {
        [JsonIgnore]
        public LevelCharacter CharAttack;

        [JsonIgnore]
        public LevelCharacter CharDefense;

        [JsonProperty("at")]
        public XQConsts.AttackTypes AttackType;

        [JsonProperty("dad")]
        public List<DieRollResult> AttackDices;

        [JsonProperty("ddd")]
        public List<DieRollResult> DefenseDices;

        [JsonProperty("ar")]
        public int AttackResult;

        [JsonProperty("dr")]
        public int DefenseResult;

        [JsonProperty("ids")]
        public bool IsDefenderStunned = false;

        [JsonProperty("ici")]
        public bool IsCriticalHit = false;

        [JsonProperty("imh")]
        public bool IsMissHit = false;

        [JsonProperty("ida")]
        public bool IsDodgeAttack = false;

        /// <summary>
        /// Guards the single allowed doubling. Spell effects run before stat effects, so with a
        /// double-damage spell an attack total of 3 becomes 6 and the critical check is skipped
        /// instead of reaching 12.
        /// </summary>
        private bool hasAppliedDoubleResultAtk = false;

        #region ++++ S T A R T    C O M B A T    R E S U L T ++++

        public CombatHandler()
        {
             
        }

        public CombatHandler(LevelCharacter charAttack, LevelCharacter charDefense, XQConsts.AttackTypes attackType)
        {
            CharAttack = charAttack;
            CharDefense = charDefense;
            AttackType = attackType;

            // Both characters must be non-null here, since the whole calculation runs inside the
            // constructor.
            CalculateAttackResult();
        }

        private void CalculateAttackResult()
        {
            int attackDices = CharAttack.GetCurrentAttackDices(CharDefense, AttackType);
            int defenseDices = CharDefense.GetCurrentDefenseDices(CharAttack, AttackType);

            // The out arguments write the totals straight into AttackResult and DefenseResult; the
            // true and false arguments separate the attack roll from the defense roll.
            AttackDices = DiceHelper.GetCombatRollingResult(CharAttack.IsHero, attackDices, true, out AttackResult);
            DefenseDices = DiceHelper.GetCombatRollingResult(CharDefense.IsHero, defenseDices, false, out DefenseResult);

            HandleSpellsEffects(); 
            HandleStatsEffects();    

            // A dodge keeps AttackResult unchanged and skips the stun roll, so callers must check
            // IsDodgeAttack. The stun roll uses Next(101), giving 0 to 100, so a stun percentage
            // of 25 passes on 26 of 101 values; a boss defender is not stunned here.
            if (IsMissHit)
            {
                AttackResult = 0;
            }
            else if (!IsDodgeAttack)
            {
                IsDefenderStunned = false;
                if (AttackResult > DefenseResult && !LevelHelper.IsEnemyBoss(CharDefense))
                {
                    float pct = CharAttack.GetAttackStunPct();
                    if (pct > 0 && XQGameContext.Rnd.Next(101) <= pct)
                    {
                        IsDefenderStunned = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each check draws 1 to 100 and succeeds when the draw is at most the percentage, so 30
        /// succeeds on draws 1 to 30. A miss cancels a critical and zeroes the total; a dodge is
        /// checked only without a miss and clears the critical flag, but it leaves the doubled
        /// total in place.
        /// </summary>
        private void HandleStatsEffects()
        {
            int rolled = 0;
            int pct;

            // Critical hit check 
            if (!hasAppliedDoubleResultAtk)
            {
                pct = CharAttack.GetCriticalPct();
                if (pct > 0)
                {
                    rolled = XQGameContext.Rnd.Next(1, 101);
                    if (rolled <= pct)
                    {
                        hasAppliedDoubleResultAtk = true;
                        IsCriticalHit = true;
                        AttackResult = AttackResult * 2;
                    }
                }
            }

            // Miss check
            pct = CharAttack.GetMissPct();
            if (pct > 0)
            {
                rolled = XQGameContext.Rnd.Next(1, 101);
                if (rolled <= pct)
                {
                    IsCriticalHit = false;
                    IsMissHit = true;
                    AttackResult = 0;
                }
            }

            // Dodge check
            if (!IsMissHit)
            {
                pct = CharDefense.GetDodgePct();
                if (pct > 0)
                {
                    rolled = XQGameContext.Rnd.Next(1, 101);
                    if (rolled <= pct)
                    {
                        IsCriticalHit = false;
                        IsDodgeAttack = true;
                    }
                }
            }
        }
         
        private void HandleSpellsEffects()
        {
            if (!hasAppliedDoubleResultAtk && CharAttack.HasDoubleDamage())
            {
                hasAppliedDoubleResultAtk = true;
                AttackResult = AttackResult * 2;
            }
        }
        #endregion --------  S T A R T    C O M B A T    R E S U L T  --------
    }
}
