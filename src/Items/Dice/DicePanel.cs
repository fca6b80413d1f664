/*
 * Shows a panel of dice for an attack, spell, trap-disarm or movement roll. Each Spin method stops
 * running coroutines, sets which icons and texts are visible, and fills the dice rows through
 * InitDiceRow. It then activates the panel and starts ShowResult, which reveals the result texts
 * after the spin time. The attack, spell and disarm methods also start AutoClose, which hides the
 * panel after a delay taken from LevelHelper. Result texts are written while still hidden, so they
 * appear only after the dice stop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Engine.Handlers;

namespace Zenvodor.XQuest1.Items.Dice
{
    public class DicePanel : MonoBehaviour
    {
        /// <summary>
        /// Each die's spin duration, and also the delay before ShowResult reveals the texts.
        /// </summary>
        public const float SPIN_TIME_SEC = 0.5f;

        public Image AttackIcon;
        public Image DefenseIcon;
        public Text TxtAttack;
        public Text TxtDefense;
        public Image HeroIcon;
        public List<CombatDie> Row1Dices;
        public List<CombatDie> Row2Dices;

        void Awake()
        {
        }

        public bool IsActive
        {
            get { return this.gameObject.activeInHierarchy; }
        }

        public void SpinAttackDice(CombatHandler handler)
        {
            // Stops any earlier ShowResult or AutoClose so it cannot reveal or close this new roll
            // early.
            StopAllCoroutines();

            this.AttackIcon.gameObject.SetActive(true);
            this.DefenseIcon.gameObject.SetActive(true);
            this.TxtAttack.gameObject.SetActive(false);
            this.TxtDefense.gameObject.SetActive(false);
            this.TxtAttack.text = handler.AttackResult.ToString();
            this.TxtDefense.text = handler.DefenseResult.ToString();

            InitDiceRow(handler.AttackDices, Row1Dices);
            InitDiceRow(handler.DefenseDices, Row2Dices);

            this.gameObject.SetActive(true);
            StartCoroutine(ShowResult(true, true, true, true));

            StartCoroutine(AutoClose());
        }

        public void SpinSpellDice(SpellHandler handler)
        {
            StopAllCoroutines();

            HideAttackParts();
            this.TxtAttack.gameObject.SetActive(false);
            this.TxtAttack.text = handler.DiceResult.ToString(); // hidden at first

            // Maps result order to die slots, filling from the middle outward: the first result
            // goes to slot 2, then 1, 3, 0 and 4. Row1Dices needs at least five dice.
            int[] visualPositions = { 2, 1, 3, 0, 4 };
            InitDiceRow(handler.SpellDices, Row1Dices, visualPositions);

            this.gameObject.SetActive(true);
            StartCoroutine(ShowResult(true, false, false, false));

            StartCoroutine(AutoClose());
        }

        /// <summary>
        /// No ShowResult is started, so only the dice are shown and TxtAttack stays hidden.
        /// </summary>
        public void SpinDisarmDice(TrapHandler handler)
        {
            StopAllCoroutines();

            HideAttackParts();
            this.TxtAttack.gameObject.SetActive(false);

            int[] visualPositions = { 2, 1, 3, 0 };
            InitDiceRow(handler.DisarmDices, Row1Dices, visualPositions);

            this.gameObject.SetActive(true);

            StartCoroutine(AutoClose());
        }

        /// <summary>
        /// Hides what only an attack roll shows: the attack and defence icons, the defence result
        /// and the second dice row.
        /// </summary>
        private void HideAttackParts()
        {
            this.AttackIcon.gameObject.SetActive(false);
            this.DefenseIcon.gameObject.SetActive(false);
            this.TxtDefense.gameObject.SetActive(false);
            // Passing null deactivates every die in the second row.
            InitDiceRow(null, Row2Dices);
        }

        /// <summary>
        /// Starts no AutoClose, so closing is left to the caller, such as MovementDicePanel.
        /// HeroIcon is optional.
        /// </summary>
        public void SpinMovementDice(UnityEngine.UI.CharIconDatabase iconsDb, Hero hero)
        {
            StopAllCoroutines();

            this.TxtAttack.gameObject.SetActive(false);
            this.TxtAttack.text = hero.CurrentMovementSteps.ToString(); // hidden at first

            if (this.HeroIcon != null)
            {
                Assets.Scripts.Domain.Database.CharIconDbItem icon = iconsDb.GetByImageName(hero.GetIconFileNoPath());
                if (icon != null)
                {
                    this.HeroIcon.sprite = icon.Icon;
                }
                else
                {
                    // Clears the sprite when no icon matches, so an earlier hero's icon does not
                    // remain.
                    this.HeroIcon.sprite = null;
                }
            }

            int[] visualPositions = { 0, 1, 2, 3 };
            InitDiceRow(hero.MoveDices, Row1Dices, visualPositions);

            this.gameObject.SetActive(true);
            StartCoroutine(ShowResult(true, false, false, false));

        }

        /// <summary>
        /// Spins one die per result in row order and ignores results beyond the row size. For
        /// example, 3 results with 4 dice spin dice 0 to 2 and hide die 3.
        /// </summary>
        private void InitDiceRow(List<DieRollResult> diceResults, List<CombatDie> rowDices)
        {
            int usedRes = 0;
            
            if (diceResults != null && diceResults.Count > 0)
            {
                for (int i = 0; i < diceResults.Count; ++i)
                {
                    if (i < rowDices.Count)
                    {
                        rowDices[i].gameObject.SetActive(true);
                        rowDices[i].SetDieResult(diceResults[i]);
                        rowDices[i].Spin(diceResults[i].DieFace, SPIN_TIME_SEC);
                        ++usedRes;
                    }
                }
            }

            // usedRes now equals the smaller of the result count and the row size.
            for (int i = usedRes; i < rowDices.Count; ++i)
            {
                rowDices[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the slots listed in visualIndices are touched; other dice in the row keep their
        /// state. For example, {2,1,3,0} with 2 results spins dice 2 and 1, hides 3 and 0, and
        /// leaves die 4 as it was.
        /// </summary>
        private void InitDiceRow(List<DieRollResult> diceResults, List<CombatDie> rowDices, int[] visualIndices)
        {
            int usedRes = 0;

            if (diceResults != null && diceResults.Count > 0)
            {
                for (int i = 0; i < diceResults.Count; ++i)
                {
                    if (i < visualIndices.Length)
                    {
                        rowDices[visualIndices[i]].gameObject.SetActive(true);
                        rowDices[visualIndices[i]].SetDieResult(diceResults[i]);
                        rowDices[visualIndices[i]].Spin(diceResults[i].DieFace, SPIN_TIME_SEC);
                        ++usedRes;
                    }
                }
            }

            for (int i = usedRes; i < visualIndices.Length; ++i)
            {
                rowDices[visualIndices[i]].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Waits for the spin to end, then sets the attack and defence texts to the requested
        /// visibility, skipping any text that is not assigned.
        /// </summary>
        private IEnumerator ShowResult(bool showAttack, bool showDefense, bool showAttackFixed, bool showDefenseFixed)
        {
            yield return new WaitForSeconds(SPIN_TIME_SEC);

            if (this.TxtAttack != null)
            {
                this.TxtAttack.gameObject.SetActive(showAttack);
            }

            if (this.TxtDefense != null)
            {
                this.TxtDefense.gameObject.SetActive(showDefense);
            }
        }

        private IEnumerator AutoClose()
        {
            // The delay is computed by LevelHelper from the spin time.
            float autoCloseTime = Zenvodor.XQuest1.Engine.LevelHelper.GetDiceAutoCloseDelay(SPIN_TIME_SEC);
            yield return new WaitForSeconds(autoCloseTime);

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing if the panel is already inactive. Otherwise it stops pending coroutines so
        /// they cannot act later, and any error is logged instead of thrown.
        /// </summary>
        public void CloseImmediate()
        {
            try
            {
                if (this.gameObject.activeInHierarchy)
                {
                    StopAllCoroutines();
                    this.gameObject.SetActive(false);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }
    }
}
