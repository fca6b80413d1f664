/*
 * Shows the hub between levels of a quest in progress and routes the player onward from it. It
 * reads XQContext.Slot.QuestStatus to show the quest title, the current level title with its
 * dungeon position, and the level description. From there the player can go to heroes management,
 * the equipment shop or the game scene, or leave after confirming. The exit dialog reference is
 * kept in a field so repeated Back presses are ignored while it is open. The XTestAuto coroutine
 * buys and equips gear, logs hero stats, saves the slot and presses Play, changing the slot's
 * gold, inventory and hero equipment directly.
 */
using System.Collections;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Scenes;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

namespace Zenvodor.XQuest1.Scenes
{
    /// <summary>
    /// Defines the game begin/play hub screen
    /// </summary>
    public class QuestHubScene : BaseUIScene
    {
        /// <summary>
        /// The multiplayer countdown seconds
        /// </summary>
        private const int MULTIPLAYER_COUNTDOWN_SECS = 6;

        /// <summary>
        /// The scroll rect.
        /// </summary>
        public ScrollRect scrollRect;
        /// <summary>
        /// The scroll bar vertical.
        /// </summary>
        public Scrollbar scrollBarVertical;
        /// <summary>
        /// The <see cref="Button"/> heroes.
        /// </summary>
        public Button btnHeroes;
        /// <summary>
        /// The <see cref="Button"/> blacksmith.
        /// </summary>
        public Button btnBlacksmith;
        /// <summary>
        /// The <see cref="Button"/> back.
        /// </summary>
        public Button btnBack;
        /// <summary>
        /// The <see cref="Button"/> that starts the adventure
        /// </summary>
        public Button btnStart;
        /// <summary>
        /// The quest title label
        /// </summary>
        public Text txtQuestTitle;
        /// <summary>
        /// The level title label
        /// </summary>
        public Text txtLevelTitle;
        /// <summary>
        /// The level description label
        /// </summary>
        public Text txtLevelDescription;

        /// <summary>
        /// Holds a reference to the back confirm dialog
        /// since the user can request it from 2 places
        /// </summary>
        private ConfirmDialog confirmAbandonDlg;

        /// <summary>
        /// Holds a reference to the exit confirm dialog
        /// since the user can request it from 2 places
        /// </summary>
        private ConfirmDialog confirmExitDlg;

        /// <summary>
        /// Start coroutine.
        /// </summary>
        public override void Start()
        {
            // The base start runs first so the inherited scene setup exists before the labels are
            // filled and the scrollbar is rebound.
            base.Start();
            InitUI();
            InitScrollViewer();
            // Memory cleanup comes last, after the UI has been built from the slot data.
            XQHelper.CleanupMemory();
        }

        /// <summary>
        /// Inits the scroll viewer.
        /// </summary>
        private void InitScrollViewer()
        {
            // A failure here is only logged as debug output, not passed to HandleException, so a
            // scrollbar problem does not interrupt the scene.
            try
            {
                // Clearing and then reassigning makes the ScrollRect's setter detach and then
                // attach the scrollbar again, so the bar is bound to this scroll view.
                scrollRect.verticalScrollbar = null;
                scrollRect.verticalScrollbar = scrollBarVertical;
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        /// <summary>
        /// Called when the BACK button is clicked
        /// for leave the screen.
        /// </summary>
        public override void ButtonBackClicked()
        {
            // While a confirm dialog is open, Back does nothing here and does not mark the Esc key
            // as consumed.
            if (confirmAbandonDlg != null && confirmAbandonDlg.IsOpen)
            {
                return;
            }

            if (confirmExitDlg != null && confirmExitDlg.IsOpen)
            {
                return;
            }

            // The exit dialog is stored in confirmExitDlg, so the checks above block a second
            // dialog until the first one closes.
            ShowExitConfirm();
            // Marks Esc as handled so this press is not acted on again elsewhere.
            InputContext.IsEscKeyConsumed = true;
        }

        /// <summary>
        /// Init the dialog controls.
        /// </summary>
        private void InitUI()
        {
            try
            {
                // Assumes the slot has a quest status with quest and level info loaded. A missing
                // one throws, and the catch below handles it.
                EditorQuestInfo questInfo = XQContext.Slot.QuestStatus.Quest.QuestInfo;
                EditorLevelInfo levelInfo = XQContext.Slot.QuestStatus.CurrentLevelInfo;
                EditorQuestTranslatedData trData = questInfo.GetCurrentTranslatedData();
                // Prepares the quest's texts for the current language before Title is read from
                // them.
                QuestsHelper.PrepareQuestTexts(trData);

                // "???" is shown whenever the translation is missing or its title is empty.
                string questTitle = "???";
                if (trData != null && !string.IsNullOrEmpty(trData.Title))
                {
                    questTitle = trData.Title;
                }

                // The same variable now holds the level's translation, so the quest title must
                // already have been taken from it.
                trData = levelInfo.GetCurrentTranslatedData();
                string levelTitle = "???";
                string levelDesc = "???";

                if (trData != null && !string.IsNullOrEmpty(trData.Title))
                {
                    levelTitle = trData.Title;
                }
                if (XQContext.Slot.QuestStatus.Quest.QuestInfo.LevelsFileNames != null)
                {
                    // Adds the position in the quest. For example, a next dungeon number of 2 and
                    // five level file names give "Title (2/5)".
                    levelTitle += " (" + XQContext.Slot.QuestStatus.GetNextDungeonNumber() + "/" +
                        XQContext.Slot.QuestStatus.Quest.QuestInfo.LevelsFileNames.Count + ")";
                }

                if (trData != null && !string.IsNullOrEmpty(trData.Description))
                {
                    levelDesc = trData.Description;
                }
                // A newline is added after the description, including after the "???" fallback.
                levelDesc = levelDesc + Environment.NewLine;

                txtQuestTitle.text = questTitle;
                txtLevelTitle.text = levelTitle;
                txtLevelDescription.text = levelDesc;

                // The blacksmith button is turned on only once every label has been set. An
                // exception earlier in the block leaves it in its prior state.
                SetActive(btnBlacksmith, true);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Shows the exit confirm dialog.
        /// </summary>
        private void ShowExitConfirm()
        {
            try
            {
                // While the scene is in a transition, no dialog is created, so confirmExitDlg
                // keeps its previous value.
                if (!isInTransition)
                {
                    // Creates a 600 by 400 dialog with localized title and message. The closed
                    // handler must be attached before Show so the player's answer is caught.
                    confirmExitDlg = CreateConfirmDialog(XRes.GetString("stdConfirm"), XRes.GetString("questHubConfirmExit"), 600, 400);
                    confirmExitDlg.ConfirmDialogClosed += new ConfirmDialog.ConfirmDialogClosedDelegate(ConfirmExitDlg_ConfirmDialogClosed);
                    confirmExitDlg.Show();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the exit confirmation dialog is closed
        /// </summary>
        /// <param name="dlg">The dialog</param>
        /// <param name="result">The close result</param>
        private void ConfirmExitDlg_ConfirmDialogClosed(ConfirmDialog dlg, bool result)
        {
            try
            {
                // Only a positive answer leaves the hub. A negative one just closes the dialog.
                if (result)
                {
                    NavigateBack();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Runs even if NavigateBack throws. It clears the reference so Back can open a new
                // dialog, and destroys this dialog.
                confirmExitDlg = null;
                DestroyDialog(dlg);
            }
        }

        /// <summary>
        /// Called when the HEROES button is clicked
        /// </summary>
        public void ButtonHeroesClicked()
        {
            try
            {
                // Ignored during a transition so a double click cannot start two navigations.
                if (!isInTransition)
                {
                    // Sets the shared heroes mode before navigating, so the next scene finds it
                    // already in place.
                    XQContext.HeroesManagementMode = XQConsts.HeroesModes.Quest;
                    NavigateTo("HeroesManagementScene", true);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the 'Blacksmith' button is clicked
        /// </summary>
        public void ButtonBlacksmithClicked()
        {
            NavigateTo("ShopEquipmentScene", true);
        }

        /// <summary>
        /// Called when the PLAY button is clicked
        /// </summary>
        public void ButtonPlayClicked()
        {
            try
            {
                if (!isInTransition)
                {
                    // The music fades before the game scene is requested, and only when no
                    // transition is running.
                    MusicFadeOut();

                    NavigateToGameScene(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Test auto IE
        /// </summary>
        /// <returns></returns>
        private IEnumerator XTestAuto()
        {
            // Waits one second so the scene's Start has finished before the automated steps run.
            yield return new WaitForSeconds(1f);

            XTestBuyEquipments();
            XLogStartingQuest();
            // Saves the purchases and equipment changes before Play moves to the game scene.
            XQContext.SaveCurrentSlot();
            ButtonPlayClicked();
        }

        /// <summary>
        /// Test buy equipments
        /// </summary>
        private void XTestBuyEquipments()
        {
            List<Hero> heroes = XQContext.Slot.QuestStatus.Heroes;
            List<GameCardEquipment> merchantEqs = CardsHelper.GetMerchantEquipments(heroes, XQContext.Slot.QuestStatus.PlayerGold,
                XQContext.Slot.QuestStatus.Equipments, null);

            // Accessories and belts are excluded. The rest is sorted by category, then by
            // ascending gold cost, so the backward loop below visits the priciest item of each
            // category first.
            merchantEqs = merchantEqs.Where(x => x.EquipmentCategory != XQConsts.EquipCategories.Accessories &&
                x.EquipmentCategory != XQConsts.EquipCategories.Belt
                    )
                .OrderBy(x => (int)x.EquipmentCategory)
                .ThenBy(x => x.GoldCost)
                .ToList();
            // Orders heroes by a fresh random GUID, which shuffles who gets first pick of the
            // merchant stock and the gold.
            heroes = heroes.OrderBy(x => System.Guid.NewGuid().ToString()).ToList();

            // Buy better equipments for the hero
            foreach (Hero hero in heroes)
            {
                // Goes backward so unique items taken out of merchantEqs do not shift the indices
                // still to be visited.
                for (int i = merchantEqs.Count - 1; i >= 0; i--)
                {
                    GameCardEquipment equip = merchantEqs[i];
                    // Buys only when gold is strictly greater than the cost. With 100 gold, an
                    // item costing 100 is skipped.
                    if (XQContext.Slot.QuestStatus.PlayerGold <= equip.GoldCost)
                    {
                        continue;
                    }

                    if (!CardsHelper.IsEquipmentEquippable(equip, hero))
                    {
                        continue;
                    }

                    GameCardEquipment equippedEq = hero.Equipments.Where(
                        x => x.EquipmentCategory == equip.EquipmentCategory).FirstOrDefault();
                    if (equippedEq != null)
                    {
                        // Reads the full, non-base price by clearing IsBaseVersion for the read,
                        // then restores the flag. A base item counts at 95 percent, so a full
                        // price of 200 becomes 190.
                        bool isBase = equippedEq.IsBaseVersion;
                        equippedEq.IsBaseVersion = false;
                        int eqq2Cost = equippedEq.GoldCost;
                        equippedEq.IsBaseVersion = isBase;
                        if (isBase)
                        {
                            eqq2Cost = (int)(eqq2Cost * 0.95f);
                        }

                        // Upgrades only on a strictly higher price. Later, cheaper items of the
                        // same category are then compared against the new one and are not bought.
                        if (equip.GoldCost > eqq2Cost)
                        {
                            XQContext.Slot.QuestStatus.Equipments.Add(equip);
                            // The replaced item leaves the inventory, and its sell cost is added
                            // back after the purchase is paid.
                            XQContext.Slot.QuestStatus.Equipments.Remove(equippedEq);
                            XQContext.Slot.QuestStatus.PlayerGold -= equip.GoldCost;
                            XQContext.Slot.QuestStatus.PlayerGold += equippedEq.SellCost;

                            hero.Equipments.Remove(equippedEq);
                            hero.Equipments.Add(equip);

                            if (equip.IsUnique)
                            {
                                merchantEqs.Remove(equip);
                            }

                            XTestLog("  Hero [" + hero.HeroType + "] Sell and Remove equip: [" + eqstr(equippedEq) + "] Buy and Add equip: [" + eqstr(equip) + "] Buy cost: " + equip.GoldCost.ToString("0") +
                        " Current gold: " + XQContext.Slot.QuestStatus.PlayerGold.ToString("0"));
                        }
                    }
                    else
                    {
                        // With nothing equipped in this category, any affordable, equippable item
                        // is bought. Cheaper items of the same category met later are then weighed
                        // against it as an upgrade.
                        XQContext.Slot.QuestStatus.Equipments.Add(equip);
                        XQContext.Slot.QuestStatus.PlayerGold -= equip.GoldCost;
                        hero.Equipments.Add(equip);

                        if (equip.IsUnique)
                        {
                            merchantEqs.Remove(equip);
                        }

                        XTestLog("  Hero [" + hero.HeroType + "] Buy and add equip: [" + eqstr(equip) + "] Buy cost: " + equip.GoldCost.ToString("0") +
                            " Current gold: " + XQContext.Slot.QuestStatus.PlayerGold.ToString("0"));
                    }
                }
            }

            // Equip also the items in inventory (that the hero don't have already equipped)
            foreach (Hero hero in heroes)
            {
                foreach (GameCardEquipment equip in XQContext.Slot.QuestStatus.Equipments)
                {
                    bool isEquippedByOtherHero = false;
                    // Checks every hero, this one included, so any item already equipped by anyone
                    // is skipped.
                    foreach (Hero otherHero in heroes)
                    {
                        if (otherHero.IsEquipped(equip))
                        {
                            isEquippedByOtherHero = true;
                        }
                    }

                    if (isEquippedByOtherHero)
                    {
                        continue;
                    }

                    if (CardsHelper.IsEquipmentEquippable(equip, hero))
                    {
                        GameCardEquipment equippedEq = hero.Equipments.Where(
                            x => x.EquipmentCategory == equip.EquipmentCategory).FirstOrDefault();
                        if (equippedEq != null)
                        {
                            bool isBase = equippedEq.IsBaseVersion;
                            equippedEq.IsBaseVersion = false;
                            int eqq2Cost = equippedEq.GoldCost;
                            equippedEq.IsBaseVersion = isBase;
                            if (isBase)
                            {
                                eqq2Cost = (int)(eqq2Cost * 0.95f);
                            }
                            // Prices the candidate the same way as the equipped item, at full
                            // price with a 95 percent rate for base versions, so both are compared
                            // on one scale.
                            isBase = equip.IsBaseVersion;
                            equip.IsBaseVersion = false;
                            int eqgCost = equip.GoldCost;
                            equip.IsBaseVersion = isBase;
                            if (isBase)
                            {
                                eqgCost = (int)(eqgCost * 0.95f);
                            }

                            // Equips the inventory item only when it scores strictly higher than
                            // the equipped one. Ties keep the current item.
                            if (eqgCost > eqq2Cost)
                            {
                                hero.EquipItem(equip, true);

                                XTestLog("  Hero [" + hero.HeroType + "] Equip only: [" + eqstr(equip) + "]");
                            }
                        }
                        else
                        {
                            hero.EquipItem(equip, true);

                            XTestLog("  Hero [" + hero.HeroType + "] Equip only: [" + eqstr(equip) + "]");
                        }
                    }
                }
            }
            // Sell also not equipped equipments
            for (int i = XQContext.Slot.QuestStatus.Equipments.Count - 1; i >= 0; i--)
            {
                GameCardEquipment equip = XQContext.Slot.QuestStatus.Equipments[i];
                bool isEquippedByOtherHero = false;
                foreach (Hero hero in heroes)
                {
                    if (hero.IsEquipped(equip))
                    {
                        isEquippedByOtherHero = true;
                    }
                }

                // Sells only items no hero has equipped, adding each one's sell cost to the gold.
                if (!isEquippedByOtherHero)
                {
                    XQContext.Slot.QuestStatus.Equipments.Remove(equip);
                    XQContext.Slot.QuestStatus.PlayerGold += equip.SellCost;

                    XTestLog("  Sell equipment: [" + eqstr(equip) + "] Sell gold: " + equip.SellCost.ToString("0") + " Current gold: " + XQContext.Slot.QuestStatus.PlayerGold.ToString("0"));
                }
            }
        }

        /// <summary>
        /// Eq to string
        /// </summary>
        /// <param name="eq"> Equipment</param>
        /// <returns></returns>
        private string eqstr(GameCardEquipment eq)
        {
            // Gives the equipment type, with " (B)" added for base versions. Used only in the
            // debug log lines.
            return string.Empty + eq.EquipmentType.ToString() + (eq.IsBaseVersion ? " (B)" : string.Empty);
        }

        /// <summary>
        /// Log starting quest
        /// </summary>
        private void XLogStartingQuest()
        {
            string s = string.Empty;
            string sep = ",";

            // The header row starts with the quest system file name, then the column names, each
            // followed by a comma.
            s = "*** " + XQContext.Slot.QuestStatus.QuestSystemFileName + sep;
            s += "HERO" + sep;
            s += "MAX HP" + sep;
            s += "ATK" + sep;
            s += "DEF" + sep;
            s += "EQUIPS" + sep;
            s += Environment.NewLine;

            List<Hero> heroes = XQContext.Slot.QuestStatus.Heroes;

            foreach (Hero hero in heroes)
            {
                // Each hero row starts with an empty cell, so its values line up under the column
                // names that follow the file name.
                s += " " + sep;

                s += hero.HeroType.ToString().ToUpper() + sep;

                s += hero.GetMaxHealthPoints().ToString() + sep;

                int heroAtk = hero.GetCurrentAttackDices();
                s += heroAtk.ToString() + sep;
                // The defense column shows the defense dice against melee attacks only.
                int heroDef = hero.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee);
                s += heroDef.ToString() + sep;

                // Every equipped item gets its own comma-separated cell, so rows can have
                // different lengths.
                foreach (GameCardEquipment eq in hero.Equipments)
                {
                    s += eqstr(eq) + sep;
                }
                s += Environment.NewLine;
            }

            s += "***" + Environment.NewLine;

            XTestLog(s);
        }

        /// <summary>
        /// X test log
        /// </summary>
        /// <param name="message"> Message</param>
        private void XTestLog(string message)
        {
            // All automated-test output goes to the debug log.
            LogHelper.LogDebug(message);
        }
    }
}
