/*
 * Fills a detail panel for one consumable item or equipment card and sets up its action buttons to
 * match the current mode. Callers set the mode, the heroes mode and the current hero first,
 * because SetCurrentItem reads Mode, HeroesMode and currentHero while it builds the view; a null
 * card hides the panel instead. The button handlers raise events that carry the stored card, its
 * index and, for the single button, the mode, so listeners act on whichever card was set last.
 * When IsAutoClosed is on, Show also starts a timed coroutine that hides the panel again.
 */
using System;
using System.Collections;
using Assets.Scripts.Domain.Database;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Items.Dice;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class ItemDetailsPanel : BaseUIWindow
    {
        /// <summary>
        /// Delay in seconds used by AutoClose: with IsAutoClosed on, the panel hides itself 2.5
        /// seconds after Show if it is still active.
        /// </summary>
        private const float SHOW_TIME_SEC = 2.5f;

        // Mode
        public XQConsts.ItemDetailsModes Mode;
        /// <summary>
        /// Passed to CardsHelper.GetEquippedHeroesString in MarketSell mode to build the
        /// equipped-by line; this class uses it nowhere else.
        /// </summary>
        public XQConsts.HeroesModes HeroesMode;
        /// <summary>
        /// Read once in InitGUI during Awake to show the close button and bind Escape to hide. It
        /// also makes the button handlers ignore clicks while the window is not open. Changing it
        /// after Awake does not update the close button or the Escape binding.
        /// </summary>
        public bool IsWindow;
        /// <summary>
        /// When true, every call to Show starts an AutoClose coroutine.
        /// </summary>
        public bool IsAutoClosed;

        // Status
        public GameCard Item;
        /// <summary>
        /// Position of Item in the caller's collection, sent back unchanged with every button event
        /// so the listener can locate the card.
        /// </summary>
        public int      ItemIdx;

        // Events
        public delegate void ButtonSingleClickedDelegate(
            GameCard item, int itemIdx, XQConsts.ItemDetailsModes detailsMode);
        /// <summary>
        /// Raised by BtnSingleClicked in every mode except GamePickup. The mode argument lets one
        /// listener tell purchase, sell, equip, unequip and pass apart.
        /// </summary>
        public event ButtonSingleClickedDelegate ButtonSingleClicked;

        public delegate void ButtonDoubleLeftClickedDelegate(
            GameCard item, int itemIdx);
        /// <summary>
        /// Raised by the left lower button, which is shown only in GameConsumables mode and
        /// labelled as drop.
        /// </summary>
        public event ButtonDoubleLeftClickedDelegate ButtonDoubleLeftClicked;

        public delegate void ButtonDoubleRightClickedDelegate(
            GameCard item, int itemIdx);
        /// <summary>
        /// Raised by the right lower button, which is shown in GameConsumables mode only when the
        /// item is usable and is labelled as use.
        /// </summary>
        public event ButtonDoubleRightClickedDelegate ButtonDoubleRightClicked;

        // GUI
        public Text   txtHeaderTitle;
        public Text   txtItemName, txtItemCategory, txtGoldCost;

        public Image  imgEquipmentIcon;
        public Image  imgEquipmentIconCenter;
        public Image  imgItemIcon, imgItemIconHolder, imgGoldIcon;
        public Text   txtItemDesc;
        public Text   txtEquipAllowedHeroes;
        public Text   txtEquipEffectsNormal;
        /// <summary>
        /// Attack and defense dice icons plus four panels, one for each combination of attack or
        /// defense with absolute or increase. SetCurrentItem shows at most one icon and one panel
        /// at a time.
        /// </summary>
        public Transform iconDiceDef;
        public Transform iconDiceAtk;
        public Transform panelDicesDefAbs;
        public Transform panelDicesAtkAbs;
        public Transform panelDicesDefInc;
        public Transform panelDicesAtkInc;
        
        /// <summary>
        /// Per-die images inside the absolute panels. The first N are enabled and the rest
        /// disabled, where N is the equipment's absolute dice count; the increase panels have no
        /// such list.
        /// </summary>
        public System.Collections.Generic.List<CombatDieImage>
            equipDicesDefAbs;
        public System.Collections.Generic.List<CombatDieImage>
            equipDicesAtkAbs;

        public Text   txtEquipEquippedBy;

        /// <summary>
        /// btnSingle is the main action (purchase, sell, equip, unequip or pass). The two double
        /// buttons appear only in GameConsumables mode, and btnClose is shown only for window
        /// panels.
        /// </summary>
        public Button btnSingle, btnDoubleLeft, btnDoubleRight, btnClose;

        // Hero
        private Hero currentHero;

        // Database
        public EquipmentDatabase equipIconsDb;
        /// <summary>
        /// Consumables look up their icon here by image file name; equipment uses equipIconsDb
        /// instead.
        /// </summary>
        public ItemsDatabase itemsIconsDb;
        public DiceDatabase diceIconsDb;

        protected override void Awake()
        {
            // InitGUI runs at Awake, so IsWindow must already have its value, for example from the
            // inspector, when the component wakes.
            InitGUI();
        }

        private void InitGUI()
        {
            try
            {
                // Btn Close
                if (btnClose != null)
                {
                    btnClose.gameObject.SetActive(IsWindow);
                }
                // Window panels close on Escape through the base class; embedded panels leave
                // Escape alone.
                escapeKeyAction = (IsWindow)
                                      ? EscapeKeyAction.BoundHide
                                      : EscapeKeyAction.None;

                UIHelper.InitComponentSfx(gameObject);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Only stores the values. They take effect on the next SetCurrentItem call, which reads
        /// both.
        /// </summary>
        public void SetCurrentMode(XQConsts.ItemDetailsModes mode,
                                   XQConsts.HeroesModes heroesMode)
        {
            Mode = mode;
            HeroesMode = heroesMode;
        }

        /// <summary>
        /// Hero whose eligibility decides the equip button in HeroManagementInventory and whose
        /// targets decide the pass button in GameConsumables; a null hero hides both of those
        /// buttons.
        /// </summary>
        public void SetCurrentHero(Hero hero)
        {
            currentHero = hero;
        }

        /// <summary>
        /// Shows the card and configures every part of the panel that depends on it. Exceptions are
        /// caught and logged, which can leave the panel partly updated.
        /// </summary>
        public void SetCurrentItem(GameCard item, int itemIdx)
        {
            try
            {
                Item    = item;
                ItemIdx = itemIdx;

                // A null card hides the whole panel and skips every other update, although Item
                // and ItemIdx are still overwritten with null and the given index.
                if (item != null)
                {
                    gameObject.SetActive(true);

                    // Common
                    SetText(txtItemName, item.Name);

                    // Consumable branch: shows the description and item icon and hides every
                    // equipment-only element, since the same panel may have shown equipment
                    // before.
                    if (item is GameCardItem)
                    {                        
                        SetText(txtHeaderTitle,
                                XRes.GetString("itemDetailsTitle"));

                        SetText(txtItemCategory,
                                XRes.GetString("itemCategoryConsumable"));
                        SetTextAndActive(txtItemDesc, item.Description);

                        SetActive(imgEquipmentIcon,       false);
                        SetActive(imgEquipmentIconCenter, false);
                        SetActive(txtGoldCost,            false);
                        SetActive(imgGoldIcon,            false);

                        // The equipment parts of an item shown before are hidden.
                        HideEquipmentDice();
                        SetActive(txtEquipAllowedHeroes, false);
                        SetActive(txtEquipEffectsNormal, false);
                        SetActive(txtEquipEquippedBy,    false);

                        // The icon is found by the card's image file name without its path. When
                        // nothing matches, the icon holder stays visible but empty.
                        GameCardDbItem iconData =
                            itemsIconsDb.GetByImageName(
                                item.GetImageFileNameNoPath());

                        if (iconData == null)
                        {
                            SetActive(imgItemIcon, false);
                            SetActive(imgItemIconHolder, true);
                        }
                        else
                        {
                            SetActive(imgItemIcon, true);
                            SetActive(imgItemIconHolder, true);
                            imgItemIcon.sprite = iconData.Icon;
                        }
                    }
                    else if (item is GameCardEquipment)
                    {
                        // Equipment branch: hides the consumable icon and description, then shows
                        // the equipment icon, cost, category and allowed heroes, and outside
                        // GamePickup also the dice and effect text.
                        GameCardEquipment equip = item as GameCardEquipment;

                        SetActive(imgItemIcon,       false);
                        SetActive(imgItemIconHolder, false);
                        SetActive(txtItemDesc,       false);

                        SetText(txtHeaderTitle,
                                XRes.GetString("equipDetailsTitle"));

                        GameCardDbItem iconData =
                            equipIconsDb.GetByImageName(
                                item.GetImageFileNameNoPath());

                        if (iconData == null)
                        {
                            SetActive(imgEquipmentIcon,       false);
                            SetActive(imgEquipmentIconCenter, false);
                        }
                        else
                        {
                            // Accessories and belts use the centered icon image when the panel has
                            // one. Other categories, or a panel without the centered image, use
                            // the normal equipment icon.
                            if (imgEquipmentIconCenter != null &&
                                (equip.EquipmentCategory ==
                                 XQConsts.EquipCategories.Accessories ||
                                 equip.EquipmentCategory ==
                                 XQConsts.EquipCategories.Belt))
                            {
                                SetActive(imgEquipmentIconCenter, true);
                                SetActive(imgEquipmentIcon,       false);

                                imgEquipmentIconCenter.sprite = iconData.Icon;
                            }
                            else
                            {
                                SetActive(imgEquipmentIcon,       true);
                                SetActive(imgEquipmentIconCenter, false);

                                imgEquipmentIcon.sprite = iconData.Icon;
                            }
                        }

                        // Pickups hide the price. MarketSell shows the sell value and every other
                        // mode shows the gold cost, both with group separators; for example, 12345
                        // is shown as 12,345 under a culture that uses commas.
                        if (Mode == XQConsts.ItemDetailsModes.GamePickup)
                        {
                            SetActive(imgGoldIcon, false);
                            SetActive(txtGoldCost, false);
                        }
                        else
                        {
                            SetActive(imgGoldIcon, true);
                            SetActive(txtGoldCost, true);

                            if (Mode == XQConsts.ItemDetailsModes.MarketSell)
                                SetText(txtGoldCost,
                                        equip.SellCost.ToString("#,##0"));
                            else
                                SetText(txtGoldCost,
                                        item.GoldCost.ToString("#,##0"));
                        }

                        SetText(txtItemCategory,
                                CardsHelper.GetEquipmentCategoryName(equip));
                        SetTextAndActive(txtEquipAllowedHeroes,
                                         CardsHelper.GetHeroesString(
                                             equip.AllowedCharTypes));

                        // In GamePickup mode this block is skipped, so the dice, effect text and
                        // equipped-by text keep whatever state they already had.
                        if (Mode != XQConsts.ItemDetailsModes.GamePickup)
                        {
                            // Att/Def dice image
                            int  nDiceImage  = 0;
                            bool isDefenseDice = false,
                                 isDiceIncrease = false;
                            // Only one dice effect is shown, picked in this order: attack
                            // absolute, attack increase, defense absolute, defense increase. For
                            // example, attack absolute 0, attack increase 1 and defense absolute 2
                            // shows one attack increase die and ignores the defense dice.
                            if (equip.Effect.AttackDiceAbsolute > 0)
                            {
                                nDiceImage = equip.Effect.AttackDiceAbsolute;
                            }
                            else if (equip.Effect.AttackDiceIncrease > 0)
                            {
                                nDiceImage = equip.Effect.AttackDiceIncrease;
                                isDiceIncrease = true;
                            }
                            else if (equip.Effect.DefenseDiceAbsolute > 0)
                            {
                                nDiceImage  = equip.Effect.
                                    DefenseDiceAbsolute;
                                isDefenseDice = true;
                            }
                            else if (equip.Effect.DefenseDiceIncrease > 0)
                            {
                                nDiceImage = equip.Effect.DefenseDiceIncrease;
                                isDefenseDice  = true;
                                isDiceIncrease = true;
                            }

                            // Show the proper effect text
                            Text txtEquipEffects = txtEquipEffectsNormal;

                            // All dice panels and icons are hidden first so that only the one
                            // chosen below is visible. With no dice effect, nDiceImage stays 0 and
                            // nothing is shown.
                            HideEquipmentDice();

                            if (nDiceImage > 0)
                            {
                                // Stays null for increase effects, whose panels have no per-die
                                // images, so only the panel and its icon are turned on.
                                System.Collections.Generic.List
                                    <CombatDieImage> listDiceImages =
                                        null;
                                if (isDefenseDice)
                                {
                                    SetActive(iconDiceDef, true);

                                    if (isDiceIncrease)
                                    {
                                        SetActive(panelDicesDefInc, true);
                                    }
                                    else
                                    {
                                        SetActive(panelDicesDefAbs, true);
                                        listDiceImages = equipDicesDefAbs;
                                    }
                                }
                                else
                                {
                                    SetActive(iconDiceAtk, true);

                                    if (isDiceIncrease)
                                    {
                                        SetActive(panelDicesAtkInc, true);
                                    }
                                    else
                                    {
                                        SetActive(panelDicesAtkAbs, true);
                                        listDiceImages = equipDicesAtkAbs;
                                    }
                                }

                                if (listDiceImages != null)
                                {
                                    // Enables the first nDiceImage images, capped at the list
                                    // size, then disables the rest. For example, 2 dice and 4
                                    // images enables 0 and 1 and disables 2 and 3; 5 dice and 4
                                    // images enables all 4, and the second loop does not run.
                                    for (
                                        int i = 0;
                                        i < Math.Min(nDiceImage,
                                                     listDiceImages.Count);
                                        i++)
                                    {
                                        listDiceImages[i].Enable();
                                    }

                                    for (int i = nDiceImage;
                                         i < listDiceImages.Count;
                                         i++)
                                    {
                                        listDiceImages[i].Disable();
                                    }
                                }
                            }

                            // The equipment description serves as the effect text under the dice.
                            SetTextAndActive(txtEquipEffects,
                                             equip.Description);

                            // Extra
                            if (txtEquipEquippedBy != null)
                            {
                                // The equipped-by line is shown only when selling and only if
                                // CardsHelper returns a non-empty list of heroes who have the item
                                // equipped; otherwise it is hidden.
                                if (Mode == XQConsts.ItemDetailsModes.
                                        MarketSell)
                                {
                                    string equippedHeroes =
                                        CardsHelper.GetEquippedHeroesString(
                                            equip, HeroesMode);
                                    if (!string.IsNullOrEmpty(equippedHeroes))
                                    {
                                        txtEquipEquippedBy.text =
                                            XRes.GetString("shopEquippedBy") +
                                            " " + equippedHeroes;
                                        txtEquipEquippedBy.
                                            gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        txtEquipEquippedBy.
                                            gameObject.SetActive(false);
                                    }                                    
                                }
                                else
                                {
                                    txtEquipEquippedBy.
                                        gameObject.SetActive(false);
                                }
                            }
                                
                        }
                    }
                    else
                    {
                        // Any other card type gets only its name shown and this error logged, and
                        // the button setup below still runs.
                        Debug.LogError("DO NOT USE SPELL FOR THIS PANEL!!!");
                    }

                    // Buttons
                    if (Mode == XQConsts.ItemDetailsModes.MarketPurchase)
                    {
                        // The purchase button is shown only if the player's current gold covers
                        // the card's gold cost. For example, 100 gold against a cost of 150 hides
                        // it, while 150 against 150 shows it.
                        int  gold      = XQContext.Slot.QuestStatus.PlayerGold;
                        bool canAfford = (gold >= item.GoldCost);

                        SetActive(btnDoubleLeft,  false);
                        SetActive(btnDoubleRight, false);
                        SetActive(btnSingle, canAfford);

                        UIHelper.SetButtonText(btnSingle, XRes.GetString("itemPurchase"));
                    }
                    else if (Mode == XQConsts.ItemDetailsModes.MarketSell)
                    {
                        SetActive(btnDoubleLeft,  false);
                        SetActive(btnDoubleRight, false);
                        SetActive(btnSingle, true);

                        UIHelper.SetButtonText(btnSingle, XRes.GetString("itemSell"));
                    }
                    else if (Mode == XQConsts.ItemDetailsModes.
                                         HeroManagementEquipped)
                    {
                        SetActive(btnDoubleLeft,  false);
                        SetActive(btnDoubleRight, false);
                        SetActive(btnSingle, true);

                        UIHelper.SetButtonText(btnSingle, XRes.GetString("itemUnequip"));
                    }
                    else if (Mode == XQConsts.ItemDetailsModes.
                                         HeroManagementInventory)
                    {
                        SetActive(btnDoubleLeft,  false);
                        SetActive(btnDoubleRight, false);

                        // The equip button needs a current hero and an equipment card that
                        // CardsHelper reports as equippable by that hero; consumables never get it
                        // here.
                        if (currentHero != null &&
                            item is GameCardEquipment)
                        {
                            GameCardEquipment equip =
                                item as GameCardEquipment;
                            bool isEquippable =
                                CardsHelper.IsEquipmentEquippable(
                                    equip, currentHero);
                            if (isEquippable)
                            {
                                SetActive(btnSingle, true);

                                UIHelper.SetButtonText(
                                    btnSingle, XRes.GetString("itemEquip"));
                            }
                            else {
                                SetActive(btnSingle, false);
                            }
                        }
                        else {
                            SetActive(btnSingle, false);
                        }
                    }
                    else if (Mode == XQConsts.ItemDetailsModes.
                                         GameConsumables)
                    {
                        // Check unusable
                        bool canBeUsed = true;
                        // Items flagged as unusable lose the use button, but drop stays available.
                        if (item is GameCardItem &&
                            ((GameCardItem) item).IsUnusable)
                        {
                            canBeUsed = false;
                        }

                        // Check for possible targets
                        bool hasTargets = currentHero != null &&
                                          Items.Level.Instance.HasItemTargets
                                              (currentHero);

                        // Drop is always available in this mode.
                        SetActive(btnDoubleLeft, true);
                        SetActive(btnDoubleRight, canBeUsed);
                        SetActive(btnSingle, hasTargets);

                        UIHelper.SetButtonText(btnDoubleLeft,
                                               XRes.GetString("itemDrop"));

                        // Labels are set only on visible buttons, so a hidden button keeps
                        // whatever label it had before.
                        if (canBeUsed)
                        {
                            UIHelper.SetButtonText(btnDoubleRight,
                                                   XRes.GetString("itemUse"));
                        }
                        
                        if (hasTargets)
                        {
                                UIHelper.SetButtonText(btnSingle,
                                                       XRes.GetString("itemPass"));
                        }
                    }
                    else
                    {
                        // All other modes, including GamePickup, show no action buttons.
                        SetActive(btnDoubleLeft,  false);
                        SetActive(btnDoubleRight, false);
                        SetActive(btnSingle, false);
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Starts a new AutoClose coroutine on every Show while IsAutoClosed is set.
        /// </summary>
        public override void Show(bool instant)
        {
            base.Show(instant);

            if (IsAutoClosed)
            {
                StartCoroutine(AutoClose());
            }
        }

        /// <summary>
        /// Waits SHOW_TIME_SEC, then hides the panel only if it is still active, so a panel that
        /// was closed in the meantime is not hidden again.
        /// </summary>
        IEnumerator AutoClose()
        {
            yield return new WaitForSeconds(SHOW_TIME_SEC);

            if (IsActive())
            {
                Hide();
            }
        }

        /// <summary>
        /// Window panels react only while open, while embedded panels always forward the click.
        /// Nothing happens if no listener is attached.
        /// </summary>
        public void BtnDoubleLeftClicked()
        {
            if (!IsWindow || IsOpen)
            {
                if (ButtonDoubleLeftClicked != null)
                {
                    ButtonDoubleLeftClicked(Item, ItemIdx);
                }
            }
        }

        public void BtnDoubleRightClicked()
        {
            if (!IsWindow || IsOpen)
            {
                if (ButtonDoubleRightClicked != null)
                {
                    ButtonDoubleRightClicked(Item, ItemIdx);
                }
            }
        }

        /// <summary>
        /// Hides the equipment's dice panels and dice icons.
        /// </summary>
        private void HideEquipmentDice()
        {
            // Called from both card branches of SetCurrentItem so that dice from a previously
            // shown equipment card never stay visible.
            SetActive(panelDicesDefAbs, false);
            SetActive(panelDicesAtkAbs, false);
            SetActive(panelDicesDefInc, false);
            SetActive(panelDicesAtkInc, false);

            SetActive(iconDiceDef, false);
            SetActive(iconDiceAtk, false);
        }

        /// <summary>
        /// In GamePickup mode the click only hides the panel and raises no event. In every other
        /// mode it forwards the card, index and mode to ButtonSingleClicked if a listener is
        /// attached.
        /// </summary>
        public void BtnSingleClicked()
        {
            if (!IsWindow || IsOpen)
            {
                if (Mode == XQConsts.ItemDetailsModes.GamePickup)
                {
                    Hide();
                }
                else if (ButtonSingleClicked != null)
                {
                    ButtonSingleClicked(
                        Item, ItemIdx, Mode);
                }
            }
        }
    }
}
