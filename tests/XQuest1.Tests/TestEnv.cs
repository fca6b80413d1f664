using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Online;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Scenes;
using static Zenvodor.XQuest1.Common.XQConsts;

// The engine stand-in and the game keep global state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XQuest1.Tests
{
    /// <summary>
    /// Base of the tests: each test starts the game as a fresh install (an empty data folder, no objects, no
    /// scene, XQContext not initialized) with a seeded random source, the way the host starts it.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>The quest that ships with the game: its folder (file name) and its title.</summary>
        protected const string ShippedQuest = "TheLostTreasure", ShippedQuestTitle = "The Lost Treasure of Greymoss";

        protected readonly string DataPath;

        protected GameTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "xquest1-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("XQUEST_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("XQUEST_QUIET", "1");
            Restart();
        }

        /// <summary>Stops the running game and starts it again on the same data folder (an app restart).</summary>
        protected void Restart(int seed = 1)
        {
            Player.Reset();
            InputContext.IsEscKeyConsumed = false;
            XQContext.IsInitialized = false;
            XQContext.Slot = null;
            XQContext.TmpQuest = null;
            XQContext.TmpGameMode = XQConsts.GameModes.None;
            XQContext.IsInterstitialRequested = false;
            XQContext.ScenesStack.Clear();
            PCContext.IsLoaded = false;
            PCContext.Quests = null;
            PCContext.PlayerId = string.Empty;
            PCContext.IsLoginRequested = true;
            PCContext.Init();
            XQGameContext.Rnd = new System.Random(seed);
        }

        /// <summary>An app restart, then XQContext loads the data folder again.</summary>
        protected void RestartAndInitialize()
        {
            Restart();
            XQContext.Initialize();
        }

        /// <summary>Opens a scene as the player does and lets it start.</summary>
        protected T Open<T>(string scene, float seconds = 0.5f) where T : UnityEngine.Object
        {
            SceneManager.LoadScene(scene);
            Player.Run(seconds);
            return Find<T>();
        }

        /// <summary>The first live component of a type.</summary>
        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>Runs the player loop (half a second of game time by default).</summary>
        protected static void Run(float seconds = 0.5f) => Player.Run(seconds);

        /// <summary>A click: the method the button calls, then half a second of the loop.</summary>
        protected static void Run(Action click)
        {
            click();
            Run();
        }

        /// <summary>The confirmation or alert dialog that is open, if any.</summary>
        protected static ConfirmDialog OpenDialog() => UnityEngine.Object.FindObjectsOfType<ConfirmDialog>().SingleOrDefault(d => d.IsOpen);

        /// <summary>TeamSelectionScene's Continue without its screens: a new slot of a quest folder with these heroes, saved.</summary>
        protected static void SaveNewSlot(string quest, int gameMode, params HeroesTypes[] team)
        {
            XQContext.Initialize();
            var heroes = XQContext.GetAllHeroes().Where(h => team.Contains(h.HeroType)).ToList();
            heroes.ForEach(h => h.IsSelected = true);
            XQContext.CreateNewGameSlot(gameMode, QuestsHelper.GetEmbeddedQuestInfo(quest), heroes);
            XQContext.SaveCurrentSlot();
        }

        protected static QuestListItem QuestListed(string title) => UnityEngine.Object.FindObjectsOfType<QuestListItem>().Single(i => i.txtTitle.text == title);

        /// <summary>The hero panels of the team selection, in its sorted order (barbarian first).</summary>
        protected static HeroDetailsPanel[] HeroPanels() => UnityEngine.Object.FindObjectsOfType<HeroDetailsPanel>();

        /// <summary>Adventure → the quest → begin → the mode (0 normal, 1 hardcore).</summary>
        protected void ToTeamSelection(int gameMode, string quest = ShippedQuestTitle)
        {
            Run(Open<MainMenuScene>("MainMenuScene").AdventureButtonClicked);
            Run(QuestListed(quest).ButtonPlayClicked);
            Run(Find<QuestDetailsWin>().ButtonBeginAdventureClick);
            var mode = Find<ModeSelectionScene>();
            Run(gameMode == 1 ? (Action)mode.ButtonHardcoreClicked : mode.ButtonNormalClicked);
        }

        /// <summary>Selects heroes by panel index, picking each one's free spell categories in order.</summary>
        protected static void Select(params int[] heroes)
        {
            foreach (int i in heroes)
            {
                HeroPanels()[i].ButtonSelectClicked();
                Run(0.1f);
                var win = Find<SpellsCategoriesSelectionWindow>();
                for (int c = 0; c < win.categoriesIcons.Length && win.IsOpen; c++)
                {
                    if (win.categoriesPanels[c].gameObject.activeSelf) win.categoriesIcons[c].OnButtonClick();
                }
            }
        }

        /// <summary>A new game of one hero up to the quest hub.</summary>
        protected void NewGame(int gameMode, int hero, string quest = ShippedQuestTitle)
        {
            ToTeamSelection(gameMode, quest);
            Select(hero);
            Run(Find<TeamSelectionScene>().ButtonContinueClicked);
        }

        /// <summary>Every non-empty text shown by an active Text, in hierarchy order.</summary>
        protected static string[] ShownTexts()
        {
            return Player.LiveGameObjects()
                .Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponents<UnityEngine.UI.Text>())
                .Where(t => t.enabled && !string.IsNullOrEmpty(t.text))
                .Select(t => t.text).ToArray();
        }

        public virtual void Dispose()
        {
            Player.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
