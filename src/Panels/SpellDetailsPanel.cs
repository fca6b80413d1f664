/*
 * Shows one spell card's details (header, name, icon, effect text and a target/area line) and, for
 * a hero's castable spell in a game, a cast button whose click is raised as ButtonCastClicked with
 * the shown spell. Callers set the mode with SetCurrentMode before SetCurrentItem, because the
 * header text and the cast button are chosen from the mode when the item is applied. Passing a
 * null item hides the panel instead. Awake uses IsWindow to decide whether the panel acts as a
 * closable window, and Show starts a timed auto-hide when IsAutoClosed is set.
 */
namespace Zenvodor.XQuest1.Panels
{
    using Assets.Scripts.Domain.Database;
    using Assets.Scripts.Engine;
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Domain.Cards;
    using Zenvodor.XQuest1.Engine.Language;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class SpellDetailsPanel : BaseUIWindow
    {
        /// <summary>
        /// Read only by SetCurrentItem, so changing it has no visible effect until the item is set
        /// again.
        /// </summary>
        public SpellDetailsModes detailsMode;
        /// <summary>
        /// When true, the close button shows and Escape hides the panel; it is read once, in Awake.
        /// </summary>
        public bool IsWindow;
        public bool IsAutoClosed;
        public GameCardSpell Item;
        public int ItemIdx;
        public Text txtHeaderTitle;
        public Text txtItemName;
        public Image imgItemIcon;
        public Text txtEffectDescription;
        public Text txtExtrasDesc;
        public Button btnCast;
        public Button btnClose;
        public SpellsDatabase spellsIconsDb;
        /// <summary>
        /// Seconds an auto-closed panel stays visible after Show before AutoClose hides it.
        /// </summary>
        public const float SHOW_TIME_SEC = 2.5f;

        public event ButtonCastClickedDelegate ButtonCastClicked;

        protected override void Awake()
        {
            this.InitGUI();
        }

        private void InitGUI()
        {
            try
            {
                if (this.btnClose != null)
                {
                    // Only a windowed panel keeps its own close button; inline panels, such as
                    // list cells, hide it.
                    this.btnClose.gameObject.SetActive(this.IsWindow);
                }
                base.escapeKeyAction = !this.IsWindow ? EscapeKeyAction.None : EscapeKeyAction.Hide;
                UIHelper.InitComponentSfx(base.gameObject);
            }
            catch (Exception exception)
            {
                LogHelper.LogException(exception);
            }
        }

        public void SetCurrentMode(SpellDetailsModes mode)
        {
            this.detailsMode = mode;
        }

        public void SetCurrentItem(GameCardSpell item, int itemIdx)
        {
            try
            {
                this.Item = item;
                this.ItemIdx = itemIdx;
                if (item != null)
                {
                    base.transform.gameObject.SetActive(true);
                    if (this.detailsMode == SpellDetailsModes.GameEnemySpell)
                    {
                        base.SetText(this.txtHeaderTitle, XRes.GetString("spellDetailsEnemySpellTitle"));
                    }
                    else
                    {
                        base.SetText(this.txtHeaderTitle, XRes.GetString("spellDetailsTitle"));
                    }
                    base.SetText(this.txtItemName, item.Name);
                    if (this.imgItemIcon != null)
                    {
                        // The icon is looked up by the card's image file name; a missing database
                        // entry sets a null sprite rather than leaving the previous spell's icon.
                        GameCardDbItem byImageName = this.spellsIconsDb.GetByImageName(item.GetImageFileNameNoPath());
                        this.imgItemIcon.sprite = (byImageName != null) ? byImageName.Icon : null;
                    }
                    base.SetText(this.txtEffectDescription, item.Description);
                    // Builds the extras line: the target label, the localized target name (key
                    // "spelltarget" plus the lowercased enum name), two spaces, then the area
                    // label and size only when AreaSize is positive. With AreaSize 0 the line ends
                    // in the two spaces.
                    string s = XUIRes.GetString("heroesmanagementspelltargetlabel") + " ";
                    s = s + XCardsRes.GetString("spelltarget" + item.Target.ToString().ToLower());
                    s = s + "  ";
                    if (item.AreaSize > 0)
                    {
                        s = s + XUIRes.GetString("heroesmanagementspellareasizelabel") + " " + item.AreaSize;
                    }
                    base.SetText(this.txtExtrasDesc, s);
                    // The cast button shows only for a hero's spell during a game and never for a
                    // passive ability; every other mode hides it.
                    if (this.detailsMode == SpellDetailsModes.GameHeroSpell)
                    {
                        if (!item.IsPassiveAbility)
                        {
                            base.SetActive(this.btnCast, true);
                        }
                        else
                        {
                            base.SetActive(this.btnCast, false);
                        }
                    }
                    else
                    {
                        base.SetActive(this.btnCast, false);
                    }
                }
                else
                {
                    // A null item hides the whole panel, but Item and ItemIdx have already been
                    // overwritten above.
                    base.transform.gameObject.SetActive(false);
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogException(exception);
            }
        }

        public override void Show(bool instant)
        {
            base.Show(instant);
            // Auto-closing panels hide themselves after SHOW_TIME_SEC seconds, unless they were
            // already hidden; the timer of an earlier showing stops.
            base.StopAllCoroutines();
            if (this.IsAutoClosed)
            {
                base.StartCoroutine(this.AutoClose());
            }
        }

        private IEnumerator AutoClose()
        {
            // IsActive is checked after the wait, so a panel the player already hid is not hidden
            // a second time.
            yield return new WaitForSeconds(SHOW_TIME_SEC);
            if (this.IsActive())
            {
                this.Hide();
            }
        }

        public void BtnCastClicked()
        {
            // Raises the event with the Item set last; nothing happens when there is no
            // subscriber.
            if (this.ButtonCastClicked != null)
            {
                this.ButtonCastClicked(this.Item);
            }
        }

        public delegate void ButtonCastClickedDelegate(GameCardSpell item);

        public enum SpellDetailsModes
        {
            HeroManagement,
            GameHeroSpell,
            GameEnemySpell,
            GameInfoSpell
        }
    }
}
