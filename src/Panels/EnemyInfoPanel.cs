/*
 * Shows one character's name, stats and active effect icons, and reports clicks on those icons.
 * SetCharacter stores the index and character, writes the name (with a localized boss tag when the
 * character is a boss) and then calls UpdateStats. UpdateStats fills the stat texts and the fixed
 * set of effect slots, spell effects first and item effects after, and clears the slots left over.
 * A slot click comes back through EffectsIconClicked and is forwarded with the stored index and
 * character plus the card data that the slot holds. UpdateStats can be called again by itself to
 * refresh after the character changes.
 */
using System;
using System.Text;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;
using UnityEngine;
using UnityEngine.UI;

/* ===========================================================================
 * EnemyInfoPanel
 * ---------------------------------------------------------------------------
 * 
 * Log of modifications:
 *  - 2017-08-29 Creada versión 1.6 (XQ4.2)
 *  - 2017-10-10 Actualizada versión 1.8 (XQ4.3)
 *   
 * ===========================================================================*/
namespace Zenvodor.XQuest1.Panels
{
    public class EnemyInfoPanel : BaseUI
    {
        /// <summary>
        /// The last three parameters describe the clicked effect: whether it is a spell, its card,
        /// and its index inside the character's spell or item effect list.
        /// </summary>
        public delegate void CharIconEffectClickedDelegate(int charIdx, LevelCharacter character, bool isSpell, GameCard card, int cardIdx);

        private CharIconEffectClickedDelegate onCharIconEffectClicked;


        /// <summary>
        /// Handlers are added and removed with a compare-and-swap retry loop so a concurrent change
        /// to the delegate is not overwritten.
        /// </summary>
        public event CharIconEffectClickedDelegate CharIconEffectClicked
        {
            add
            {
                CharIconEffectClickedDelegate tmp = onCharIconEffectClicked;
                CharIconEffectClickedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<CharIconEffectClickedDelegate>(ref onCharIconEffectClicked, comparand + value, comparand);
                } while ((object)tmp != (object)comparand);
            }
            remove
            {
                CharIconEffectClickedDelegate tmp = onCharIconEffectClicked;
                CharIconEffectClickedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<CharIconEffectClickedDelegate>(ref onCharIconEffectClicked, comparand - value, comparand);
                } while ((object)tmp != (object)comparand);
            }
        }

        public Text txtCharName;
        public Text txtHpValue;
        public Text txtAttackValue;
        public Text txtDefenseValue;
        public Text txtMovementValue;
        /// <summary>
        /// Fixed number of slots; effects beyond this count are not shown.
        /// </summary>
        public GameCharInfoEffectPanel[] effectsIcons;

        /// <summary>
        /// Index supplied by the caller of SetCharacter, returned as-is in the click event.
        /// </summary>
        private int CurrentIdx;
        private LevelCharacter CurrentChar;
        public SpellsDatabase spellsDb;
        public ItemsDatabase itemsDb;

        /// <summary>
        /// Must be called before UpdateStats or EffectsIconClicked have anything to work with.
        /// </summary>
        public void SetCharacter(CharIconDatabase iconsDb, int idx, LevelCharacter character)
        {
            this.CurrentIdx = idx;
            this.CurrentChar = character;

            this.InitGUI(iconsDb);
        }

        /// <summary>
        /// Errors here go to GameScene.Instance.HandleException, while UpdateStats only logs its
        /// own errors.
        /// </summary>
        private void InitGUI(CharIconDatabase iconsDb)
        {
            try
            {
                if (this.txtCharName != null)
                {
                    this.txtCharName.text = CurrentChar.Name;

                    // The suffix is appended after the name, so the label reads as the name
                    // followed by the boss tag in parentheses.
                    if (this.CurrentChar.IsEnemyBoss)
                        this.txtCharName.text += " (" + XUIRes.GetString("enemyboss") + ")";
                }

                this.UpdateStats();

            }
            catch (Exception exc)
            {
                GameScene.Instance.HandleException(exc, null, true);
            }
        }

        /// <summary>
        /// Does nothing while no character is set; each text is optional, and a missing one is
        /// skipped.
        /// </summary>
        public void UpdateStats()
        {
            try
            {
                if (CurrentChar != null)
                {
                    if (this.txtMovementValue != null)
                        this.txtMovementValue.text = CurrentChar.GetMaxMovementPoints().ToString();
                    if (this.txtHpValue != null)
                        this.txtHpValue.text = CurrentChar.CurrentHealthPoints.ToString();
                    if (this.txtAttackValue != null)
                        this.txtAttackValue.text = CurrentChar.GetCurrentAttackDices().ToString();
                    if (this.txtDefenseValue != null)
                        this.txtDefenseValue.text = CurrentChar.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee).ToString();

                    //* CHARACTER EFFECTS SET *************************

                    if (this.effectsIcons != null)
                    {
                        // Counts slots filled across both loops. Example: with 4 slots, 3 spells
                        // and 2 items, the spells fill slots 0 to 2, the first item fills slot 3,
                        // and the second item hits the break and is not shown.
                        int c = 0;

                        if (CurrentChar.SpellEffects != null && CurrentChar.SpellEffects.Count > 0)
                        {
                            for (int i = 0; i < CurrentChar.SpellEffects.Count; i++)
                            {
                                if (c < this.effectsIcons.Length)
                                {
                                    GameCardSpell item = CurrentChar.SpellEffects[i];
                                    // Passes the index within SpellEffects, not the slot index, so
                                    // a click can identify the card inside its own list. An icon
                                    // missing from the database leaves the slot without a sprite.
                                    this.effectsIcons[c].SetEffect(this.spellsDb.GetByImageName(item.GetImageFileNameNoPath())?.Icon, true, item, i);
                                }
                                else
                                    break;

                                ++c;
                            }
                        }

                        // Item effects start at the slot after the last spell, so spells take
                        // priority when slots run out.
                        if (CurrentChar.ItemEffects != null && CurrentChar.ItemEffects.Count > 0)
                        {
                            for (int i = 0; i < CurrentChar.ItemEffects.Count; i++)
                            {
                                if (c < this.effectsIcons.Length)
                                {
                                    GameCardItem item = CurrentChar.ItemEffects[i];
                                    // false marks the slot as an item, and i is the index within
                                    // ItemEffects; an icon missing from the items database leaves
                                    // the slot without a sprite.
                                    this.effectsIcons[c].SetEffect(this.itemsDb.GetByImageName(item.GetImageFileNameNoPath())?.Icon, false, item, i);
                                }
                                else
                                    break;

                                ++c;
                            }
                        }

                        // clean up all other slots
                        for (int i = c; i < this.effectsIcons.Length; i++)
                        {
                            this.effectsIcons[i].ClearEffect();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LogHelper.LogException(exc);
            }
        }

        /// <summary>
        /// Handle the click on any of the character stats icon controls.
        /// </summary>
        public void EffectsIconClicked(GameCharInfoEffectPanel effect)
        {
            // IsSpell, Card and CardIdx are read from the clicked slot as UpdateStats set them.
            if (this.onCharIconEffectClicked != null)
                this.onCharIconEffectClicked(this.CurrentIdx, this.CurrentChar, effect.IsSpell, effect.Card, effect.CardIdx);
        }

    }
}
