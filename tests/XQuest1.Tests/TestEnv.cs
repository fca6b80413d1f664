using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Online;
using Zenvodor.XQuest1.Panels;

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
