/*
 * Tests the menus, scenes and stored settings by running the real scenes in the player loop. Each
 * test opens a scene, calls the handler a button click would call, and presses Escape through
 * Back. It then restarts the app to check what was written to storage: settings, save slots, the
 * review-prompt count, purchases, equipment and local scores. Screens that report only through
 * logging (opening a URL, the social achievements list) are checked by swapping Console.Error for
 * a StringWriter and restoring it afterwards. The hero-panel indices and OpenDialog, Find and
 * ActiveScene come from the base class and select what each assertion reads.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Scenes;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Achievements;
using Zenvodor.XQuest1.Engine.Leaderboards;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Scenes;
using static Zenvodor.XQuest1.Common.XQConsts;
using Object = UnityEngine.Object;

namespace XQuest1.Tests
{
    /// <summary>The menu jobs, through the scenes as the player loop runs them and the buttons a click calls.</summary>
    public class MenuTests : GameTest
    {
        // Hero panels of the team selection, in its sorted order.
        private const int Barbarian = 0, Wizard = 1, Dwarf = 2, Paladin = 3, Druid = 4, Assassin = 5, Warmage = 7;

        /// <summary>
        /// Escape is the back action on every screen these tests use; Run lets one frame handle the
        /// key press.
        /// </summary>
        private static void Back()
        {
            // The frame a screen marked the key used survives Player.Reset, which restarts the frame count.
            InputContext.IsEscKeyConsumed = false;
            Input.PressKey(KeyCode.Escape);
            Run();
        }

        [Fact]
        public void MainMenuShowsLoadOnlyWithASlotAndAsksBeforeQuitting()
        {
            // With no saved slot, Load is hidden, and the quit button is hidden as well.
            var menu = Open<MainMenuScene>("MainMenuScene");
            Assert.False(menu.btnLoadGame.gameObject.activeSelf);
            Assert.False(menu.btnQuitApp.gameObject.activeSelf);

            menu.HelpButtonClicked();
            Run();
            // The first Escape closes the help dialog and nothing else, so no other dialog opens.
            Back();
            Assert.False(menu.helpDlg.IsOpen);
            Assert.Null(OpenDialog());

            // Escape on the main menu itself asks for confirmation instead of quitting; a further
            // Escape dismisses that question and the menu stays.
            Back();
            Assert.Equal("mainConfirmExit", OpenDialog().txtMessage.text);
            Back();
            Assert.Null(OpenDialog());
            Assert.Equal("MainMenuScene", ActiveScene);

            // A saved slot only shows up after a restart, when the menu is built again.
            SaveNewSlot(ShippedQuest, 0, HeroesTypes.barbarian);
            Restart();
            Assert.True(Open<MainMenuScene>("MainMenuScene").btnLoadGame.gameObject.activeSelf);
        }

        [Fact]
        public void SettingsAreSavedAppliedAndReadBackAfterRestart()
        {
            var menu = Open<MainMenuScene>("MainMenuScene");
            Assert.True(MusicManager.Instance.player.IsPlaying);
            menu.SettingsButtonClicked();
            Run();
            SettingsDialog dlg = menu.settingsDlg;
            // Setting isOn alone does not call the handlers, so the music, sound-effects and
            // language handlers are called here directly. The remaining options have taken effect
            // by the time Back closes the dialog, as the quality asserts show.
            dlg.chkMusic.isOn = false;
            dlg.ToggleMusicValueChanged(false);
            dlg.chkSfx.isOn = false;
            dlg.ToggleSfxValueChanged(false);
            dlg.chkGameplaySpeedNormal.isOn = false;
            dlg.chkGameplaySpeedSuper.isOn = true;
            dlg.chkGameplayDiceNormal.isOn = false;
            dlg.chkGameplayDiceLong.isOn = true;
            dlg.chkGameplayCameraControls.isOn = true;
            dlg.chkQualityLow.isOn = true;
            dlg.chkQualityAANone.isOn = false;
            dlg.chkQualityAA2X.isOn = true;
            dlg.chkLanguageEnglish.isOn = false;
            dlg.chkLanguageItalian.isOn = true;
            dlg.ToggleLanguageValueChanged(true);
            Back();

            Assert.False(dlg.IsOpen);
            Assert.False(MusicManager.Instance.player.IsPlaying);
            Assert.False(menu.helpPanel.helpSfx.enabled);
            // Low quality is level 0, and the 2x option sets anti-aliasing to 2 samples.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(2, QualitySettings.antiAliasing);
            Assert.Equal("it", XQContext.CurrentCulture);

            // After the restart every choice is read back from storage into the dialog, and music
            // stays off from the first frame.
            Restart();
            menu = Open<MainMenuScene>("MainMenuScene");
            Assert.False(MusicManager.Instance.player.IsPlaying);
            menu.SettingsButtonClicked();
            Run();
            dlg = menu.settingsDlg;
            Assert.False(dlg.chkMusic.isOn || dlg.chkSfx.isOn || dlg.chkGameplaySpeedNormal.isOn || dlg.chkGameplayDiceNormal.isOn);
            Assert.True(dlg.chkGameplaySpeedSuper.isOn && dlg.chkGameplayDiceLong.isOn && dlg.chkGameplayCameraControls.isOn);
            Assert.True(dlg.chkQualityLow.isOn && dlg.chkQualityAA2X.isOn && dlg.chkLanguageItalian.isOn);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReviewPromptComesOncePerStartFromTheFifthUntilAnswered(bool yes)
        {
            // Starts 1 to 4 never show the prompt; each loop pass opens the menu once and
            // restarts.
            for (int start = 1; start < 5; start++)
            {
                Assert.False(Open<MainMenuScene>("MainMenuScene").reviewDlg.IsOpen);
                Restart();
            }
            Assert.True(Open<MainMenuScene>("MainMenuScene").reviewDlg.IsOpen);
            // On the fifth start the prompt shows once; opening the menu again in the same start
            // does not show it again.
            Assert.False(Open<MainMenuScene>("MainMenuScene").reviewDlg.IsOpen);
            Restart();
            var menu = Open<MainMenuScene>("MainMenuScene");
            // The prompt was not answered, so the sixth start shows it again.
            Assert.True(menu.reviewDlg.IsOpen);

            // Opening a URL is written to stderr, so stderr is captured for the answer and
            // restored in finally, even if the handler throws.
            TextWriter stderr = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            try
            {
                Run(yes ? (Action)menu.reviewDlg.ButtonYesClicked : menu.reviewDlg.ButtonNoClicked);
            }
            finally
            {
                Console.SetError(stderr);
            }

            // Only Yes opens the store page; after either answer the prompt never returns.
            Assert.Equal(yes, log.ToString().Contains("[OpenURL] https://play.google.com/store/apps/details"));
            Restart();
            Assert.False(Open<MainMenuScene>("MainMenuScene").reviewDlg.IsOpen);
        }

        [Theory]
        [InlineData("AdventureButtonClicked", "QuestListScene")]
        [InlineData("MarketplaceButtonClicked", "MarketplaceScene")]
        [InlineData("InfoButtonClicked", "InfoScene")]
        [InlineData("ButtonHeroesClicked", "HeroesManagementScene")]
        [InlineData("ButtonBlacksmithClicked", "ShopEquipmentScene")]
        public void BackReturnsToTheScreenThatOpenedIt(string button, string opened)
        {
            // Handlers whose names begin with "Button" belong to QuestHubScene, which needs a game
            // in progress; the others belong to the main menu.
            string from = button.StartsWith("Button") ? "QuestHubScene" : "MainMenuScene";
            if (from == "QuestHubScene") NewGame(0, Barbarian);
            else Open<MainMenuScene>(from);
            BaseUIScene scene = Find<BaseUIScene>();
            // The handler is found by name via reflection and called on whichever scene is active,
            // just as a click would.
            scene.GetType().GetMethod(button).Invoke(scene, null);
            Run();
            Assert.Equal(opened, ActiveScene);

            // Back must return to the scene that opened the screen, taken from the scenes stack.
            Back();

            Assert.Equal(from, ActiveScene);
        }

        [Fact]
        public void NewGameGoesFromAdventureToTheHubAndSavesTheSlot()
        {
            // Game mode 1 is hardcore, which the reloaded slot confirms at the end; the main menu
            // is the only scene under team selection.
            ToTeamSelection(1);
            Assert.Equal(1, XQContext.ScenesStack.Count);
            Assert.Equal("MainMenuScene", XQContext.ScenesStack.Peek());
            Select(Barbarian, Wizard);
            var win = Find<SpellsCategoriesSelectionWindow>();
            Assert.False(win.IsOpen);
            // Adding the warmage after the wizard opens the spell-category choice. Three panels
            // are hidden, matching the wizard's three categories, so the two heroes share none, as
            // the last assert checks.
            HeroPanels()[Warmage].ButtonSelectClicked();
            Run(0.1f);
            Assert.True(win.IsOpen);
            Assert.Equal(3, win.categoriesPanels.Count(p => !p.gameObject.activeSelf));

            win.categoriesIcons.First(i => i.gameObject.activeSelf).OnButtonClick();
            // Continue saves the new slot; the tuple compares quest title, current dungeon 1 and
            // the quest's 2 dungeons.
            Find<TeamSelectionScene>().ButtonContinueClicked();
            Run();

            Assert.Equal("QuestHubScene", ActiveScene);
            SaveSlotInfo info = XQContext.Slots.SavedSlotsInfos.Single();
            Assert.Equal(1, info.GameMode);
            Assert.Equal((ShippedQuestTitle, 1, 2), (info.QuestTitle, info.DungeonNumber, info.TotalDungeons));
            RestartAndInitialize();
            XQContext.LoadSavedSlot(XQContext.Slots.SavedSlotsInfos.Single());
            Assert.True(XQContext.IsHardcoreMode);
            Assert.Equal(ShippedQuestTitle, XQContext.Slot.QuestStatus.Quest.QuestTitle);
            // A new slot has level info ready but no dungeon in play.
            Assert.Null(XQContext.Slot.LevelStatus);
            Assert.NotNull(XQContext.Slot.LevelInfo);
            var heroes = XQContext.Slot.QuestStatus.Heroes;
            Assert.Equal(new[] { HeroesTypes.barbarian, HeroesTypes.wizard, HeroesTypes.warmage }, heroes.Select(h => h.HeroType));
            Assert.Equal(3, heroes[1].SpellsCategories.Count);
            Assert.Empty(heroes[2].SpellsCategories.Intersect(heroes[1].SpellsCategories));
        }

        [Fact]
        public void TeamSelectionKeepsToTheTeamSizeAndTheHubAsksBeforeLeaving()
        {
            ToTeamSelection(0);
            var team = Find<TeamSelectionScene>();
            Assert.False(team.BtnContinue.gameObject.activeSelf);

            // Select takes up to four heroes: the fifth pick, the assassin, is refused and its
            // select button stays on.
            Select(Barbarian, Dwarf, Paladin, Druid, Assassin);
            Assert.Equal(4, HeroPanels().Count(p => p.btnDeSelectHero.gameObject.activeSelf));
            Assert.True(HeroPanels()[Assassin].btnSelectHero.gameObject.activeSelf);
            // Freeing a place by deselecting the dwarf lets the assassin in, and the team still
            // has four.
            HeroPanels()[Dwarf].ButtonDeselectClicked();
            Select(Assassin);
            team.ButtonContinueClicked();
            Run();
            Assert.Equal(4, XQContext.Slot.QuestStatus.Heroes.Count);
            Assert.DoesNotContain(XQContext.Slot.QuestStatus.Heroes, h => h.HeroType == HeroesTypes.dwarf);

            Back();
            // Escape on the hub asks first: No stays on the hub, Yes goes back to the main menu.
            Assert.Equal("questHubConfirmExit", OpenDialog().txtMessage.text);
            OpenDialog().ButtonNoClicked();
            Run();
            Assert.Equal("QuestHubScene", ActiveScene);
            Back();
            OpenDialog().ButtonYesClicked();
            Run();
            Assert.Equal("MainMenuScene", ActiveScene);
        }

        [Fact]
        public void TeamSelectionShowsTheLeaderboardBonusOfASmallerTeam()
        {
            ToTeamSelection(0);
            var team = Find<TeamSelectionScene>();
            // Select adds heroes cumulatively, so the second check is for a team of four.
            Assert.True(team.txtLeaderboardInfo.gameObject.activeSelf);

            Select(Barbarian, Dwarf);
            // Two heroes give +50% and four give 0%. The quest-end test's 75% for one hero fits
            // 25% for each hero short of four.
            Assert.Equal("leaderboardBonusScore: +50%", team.txtLeaderboardBonus.text);
            Select(Paladin, Druid);
            Assert.Equal("leaderboardBonusScore: 0%", team.txtLeaderboardBonus.text);
        }

        [Fact]
        public void HeroesScreenEquipsAndUnequipsAndSavesOnBack()
        {
            NewGame(0, Barbarian);
            // Enough gold to buy Accessories1 through XQContext, so it is in stock before the
            // heroes screen opens.
            XQContext.Slot.QuestStatus.PlayerGold = 400;
            XQContext.BuyEquipment(CardsHelper.GetAllEquipmentCards().Single(e => e.EquipmentType == EquipCardTypes.Accessories1));
            Find<QuestHubScene>().ButtonHeroesClicked();
            Run();
            var screen = Find<HeroesManagementScene>();
            var hero = XQContext.Slot.QuestStatus.Heroes[0];
            int health = hero.GetMaxHealthPoints();
            // Opens the accessory slot's equipment list and returns its single card, so each call
            // reflects the hero's current state.
            ItemDetailsPanel AccessoryCard()
            {
                screen.equipPanel.equippedItemsPanels[(int)EquipCategories.Accessories].OnButtonClick();
                Run();
                return screen.equipPanel.equipmentListDlg.GetComponentsInChildren<ItemDetailsPanel>().Single();
            }

            ItemDetailsPanel card = AccessoryCard();
            Assert.True(card.btnSingle.gameObject.activeSelf);
            card.BtnSingleClicked();
            Run();
            // Equipping raises max health by 1; the card then shows the equipped mode, and its
            // button unequips the accessory.
            Assert.Equal(health + 1, hero.GetMaxHealthPoints());
            Assert.Equal(XQConsts.ItemDetailsModes.HeroManagementEquipped, AccessoryCard().Mode);
            AccessoryCard().BtnSingleClicked();
            Run();
            Assert.Equal(health, hero.GetMaxHealthPoints());
            // The third click equips the accessory again, so Back has something to save.
            AccessoryCard().BtnSingleClicked();
            Run();
            Back();

            Assert.Equal("QuestHubScene", ActiveScene);
            // After the restart the slot still has the accessory on the hero, so Back saved the
            // heroes.
            RestartAndInitialize();
            XQContext.LoadSavedSlot(XQContext.Slots.SavedSlotsInfos.Single());
            Assert.Contains(XQContext.Slot.QuestStatus.Heroes[0].Equipments, e => e.EquipmentType == EquipCardTypes.Accessories1);
        }

        [Fact]
        public void BlacksmithSellsAndBuysWithTheGoldThereIsAndUniqueItemsOnce()
        {
            NewGame(0, Barbarian);
            XQContext.Slot.QuestStatus.PlayerGold = 600;
            Find<QuestHubScene>().ButtonBlacksmithClicked();
            Run();
            var shop = Find<ShopEquipmentScene>();
            // Finds the listed shop entry of a type, or null when the shop does not list it.
            EquipmentListItem Listed(EquipCardTypes type) => Object.FindObjectsOfType<EquipmentListItem>().SingleOrDefault(i => i.Item.EquipmentType == type);
            // Selects the entry, presses the details panel's button, and answers Yes to the
            // confirmation, running a frame after each step.
            void Confirm(EquipCardTypes type)
            {
                Listed(type).OnButtonClick();
                shop.detailsPanel.BtnSingleClicked();
                Run();
                OpenDialog().ButtonYesClicked();
                Run();
            }

            Confirm(EquipCardTypes.Accessories1);
            // Buying from 600 gold leaves 200, and the bought unique item leaves the buy list.
            Assert.Equal("200", shop.txtGoldNoIAP.text);
            Assert.Null(Listed(EquipCardTypes.Accessories1));
            Listed(EquipCardTypes.Belt_h1).OnButtonClick();
            // With 200 gold the belt's buy button is hidden, and clicking it anyway opens no
            // confirmation.
            Assert.False(shop.detailsPanel.btnSingle.gameObject.activeSelf);
            shop.detailsPanel.BtnSingleClicked();
            Run();
            Assert.Null(OpenDialog());

            shop.ButtonTabSellClicked();
            Run();
            // Selling the accessory and then buying the belt leaves 50 gold. The sold accessory
            // returns to the buy list and the belt stays listed.
            Confirm(EquipCardTypes.Accessories1);
            shop.ButtonTabBuyClicked();
            Run();
            Confirm(EquipCardTypes.Belt_h1);
            Assert.Equal("50", shop.txtGoldNoIAP.text);
            Assert.NotNull(Listed(EquipCardTypes.Accessories1));
            Assert.NotNull(Listed(EquipCardTypes.Belt_h1));
            RestartAndInitialize();
            XQContext.LoadSavedSlot(XQContext.Slots.SavedSlotsInfos.Single());
            Assert.Equal(50, XQContext.Slot.QuestStatus.PlayerGold);
            // After reload the slot holds 50 gold and only the belt.
            Assert.Equal(EquipCardTypes.Belt_h1, XQContext.Slot.QuestStatus.Equipments.Single().EquipmentType);
        }

        [Fact]
        public void PlayLoadsTheDungeonAndLoadGameResumesEachSlotWhereItWas()
        {
            // The first game goes back to the main menu at its hub; the second, a hardcore dwarf,
            // enters its dungeon.
            NewGame(0, Barbarian);
            Back();
            OpenDialog().ButtonYesClicked();
            Run();
            NewGame(1, Dwarf);
            Find<QuestHubScene>().ButtonPlayClicked();
            // Play first shows LoadingGameScene, and GameScene follows within four seconds.
            Run(0.05f);
            Assert.Equal("LoadingGameScene", ActiveScene);
            Run(4f);
            Assert.Equal("GameScene", ActiveScene);
            Assert.NotNull(GameScene.Instance.level.Squares);
            // The help panel that opens in the dungeon is closed first, so Back opens the pause
            // dialog.
            Find<HelpPanel>().ClosePanel();
            Run(1f);
            Back();
            Find<GamePausedDialog>().ButtonSaveAndExitClicked();
            Run();
            Assert.Equal("MainMenuScene", ActiveScene);

            Find<MainMenuScene>().LoadGameButtonClicked();
            Run();
            QuestSavedGameListItem[] slots = Object.FindObjectsOfType<QuestSavedGameListItem>();
            // The list puts the slot saved inside a dungeon first and marks it in-game; the hub
            // slot has no such mark.
            Assert.Equal("gameSaveInGame", slots[0].txtInGame.text);
            Assert.False(slots[1].txtInGame.gameObject.activeSelf);
            slots[1].ButtonPlayClicked();
            Run();
            Assert.Equal("QuestHubScene", ActiveScene);
            Assert.Equal(HeroesTypes.barbarian, XQContext.Slot.QuestStatus.Heroes.Single().HeroType);

            // The in-game slot resumes straight into GameScene with the dwarf, even after a
            // restart.
            Restart();
            Open<MainMenuScene>("MainMenuScene").LoadGameButtonClicked();
            Run();
            Object.FindObjectsOfType<QuestSavedGameListItem>()[0].ButtonPlayClicked();
            Run(3f);
            Assert.Equal("GameScene", ActiveScene);
            Assert.Equal(HeroesTypes.dwarf, ((Zenvodor.XQuest1.Items.Hero)GameScene.Instance.level.Heroes.Single()).HeroType);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MarketplacePurchaseIsLeftUnpaidUnlessTheStorePays(bool paid)
        {
            var market = Open<MarketplaceScene>("MarketplaceScene");
            Assert.True(market.detailsPanel.gameObject.activeSelf);
            Assert.True(XQContext.IsAdsEnabled);

            // Without this call the purchase is not paid.
            if (paid) StandInStore.SucceedNextPurchase();
            market.detailsPanel.OnPurchaseButtonClick();
            Run();

            // A paid purchase records the product, turns ads off, hides the offer, and shows a
            // dialog; an unpaid one changes nothing. The restart checks the same state was stored.
            Assert.Equal(paid, XQContext.IsProductPurchased("aq1_adspack1"));
            Assert.Equal(!paid, XQContext.IsAdsEnabled);
            Assert.Equal(!paid, market.detailsPanel.gameObject.activeSelf);
            Assert.Equal(paid, OpenDialog() != null);
            RestartAndInitialize();
            Assert.Equal(paid, XQContext.IsProductPurchased("aq1_adspack1"));
            Assert.Equal(!paid, XQContext.IsAdsEnabled);
        }

        [Fact]
        public void AchievementsListShowsTheUnlockedFirstAndTheProgressOfTheOthers()
        {
            XQContext.Initialize();
            // Two unlocks before opening the list: the purchase achievement, and 400 gold towards
            // the gold-spent achievement.
            AchievementContext.IAPPurchased();
            AchievementContext.EquipmentPurchased(CardsHelper.GetAllEquipmentCards().First(e => e.GoldCost == 400));

            Open<AchievementsScene>("AchievementsScene");

            AchievementGridItem[] items = Object.FindObjectsOfType<AchievementGridItem>();
            // The unlocked achievement is listed first and uncovered; the gold-spent one stays
            // covered and shows its progress as 400 of 100,000.
            Assert.Equal("ach_purchiapitem_title", items[0].txtTitle.text);
            Assert.False(items[0].imgCover.gameObject.activeSelf);
            AchievementGridItem gold = items.Single(i => i.txtTitle.text == "ach_goldspent_title");
            Assert.True(gold.imgCover.gameObject.activeSelf);
            Assert.Equal("400/100,000", gold.txtProgress.text);
        }

        [Fact]
        public void SocialAchievementsListTheUnlockedOneAtFullProgress()
        {
            // Opens the achievements scene from the main menu; the unlock follows once the scene
            // is open.
            Run(Open<MainMenuScene>("MainMenuScene").AchievementsButtonClicked);
            AchievementContext.IAPPurchased();
            var log = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(log);
            try
            {
                // The social list is written to stderr, so it is read from the captured log;
                // stderr is restored even if the call throws.
                Find<AchievementsScene>().OpenSocialAchievementsClick();
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("aq3_purchiapitem: 100 %", log.ToString());
        }

        /// <summary>The shipped quest with one hero, each dungeon won at its exit (GameScene.LevelCompleted, Level's call there).</summary>
        [Fact]
        public void QuestEndScoresEveryDungeonAndTheLocalScoreOutlastsARestart()
        {
            NewGame(0, Barbarian);
            for (int dungeon = 1; dungeon <= 2; dungeon++)
            {
                // Each of the two dungeons is played, won by calling LevelCompleted directly, and
                // continued from its end window.
                Run(Find<QuestHubScene>().ButtonPlayClicked);
                Run(3f);
                Run(GameScene.Instance.LevelCompleted);
                Run(3f);
                Run(GameScene.Instance.levelEndWindow.ButtonContinueClicked);
                Run(2f);
            }

            // (500 + 550 gold found) * 3 + (100 - 0 turns) * 100, plus 75% for one hero of the four suggested.
            Assert.Equal("23,012", Find<QuestEndScene>().txtLeaderboardScore.text);
            // The comment's sum: 3,150 + 10,000 = 13,150, times 1.75 = 23,012.5, shown as 23,012.
            // The restart checks the local score was stored.
            RestartAndInitialize();
            Assert.Equal(23012, XQContext.LeaderboardsLocalScores.Scores.Single().ScoreValue);
        }

        [Fact]
        public void LeaderboardWindowShowsTheLocalBestAndTheSocialScores()
        {
            Open<MainMenuScene>("MainMenuScene").AdventureButtonClicked();
            Run();
            var list = Find<QuestListScene>();
            // The reported score then appears both as the player's best and in the social list.
            LeaderboardsHelper.ReportScore(4321, LeaderboardsHelper.GetLeaderboardId(QuestsHelper.GetEmbeddedQuestInfo(ShippedQuest)), ok => { });

            Run(QuestListed(ShippedQuestTitle).ButtonLeaderboardClicked);

            Assert.True(list.leaderboardWin.playerScorePanel.gameObject.activeSelf);
            Assert.Equal("4,321", list.leaderboardWin.playerScorePanel.txtScore.text);
            Assert.Contains(list.leaderboardWin.GridItems.GetComponentsInChildren<LeaderboardListItem>(), i => i.txtScore.text == "4,321");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QuestEndSubmitsTheScoreAndContinueShowsTheInterstitialWhenAdsAreOn(bool adsOn)
        {
            Open<MainMenuScene>("MainMenuScene");
            // Unlocking the product and recording its purchase turns ads off before the quest end
            // scene opens.
            if (!adsOn)
            {
                XQContext.UnlockedItems.UnlockItem("aq1_adspack1");
                XQContext.IAPPurchased("aq1_adspack1");
            }
            XQContext.TmpCompletedQuest = QuestsHelper.GetEmbeddedQuestInfo(ShippedQuest);
            // Quest stats set directly, without playing; the scene scores them as 3,000 and stores
            // that score locally.
            XQContext.TmpQuestStats = new QuestStats { EnemiesKilled = 2, HeroesCount = 2, TotalTurns = 90 };
            var end = Open<QuestEndScene>("QuestEndScene");

            Assert.Equal(ShippedQuestTitle, end.txtTitle.text);
            Assert.Equal("3,000", end.txtLeaderboardScore.text);
            Assert.Equal(3000, XQContext.LeaderboardsLocalScores.Scores.Single().ScoreValue);
            int shown = Advertisement.ShownCount;
            end.ButtonContinueClicked();
            Run();

            Assert.Equal("MainMenuScene", ActiveScene);
            // Continue shows an interstitial ad only when ads are on.
            Assert.Equal(adsOn ? shown + 1 : shown, Advertisement.ShownCount);
        }
    }
}
