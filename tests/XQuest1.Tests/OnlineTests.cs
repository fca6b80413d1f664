/*
 * Tests that drive the online download scene and the scenes around it against a local quest
 * server, and tests that feed raw replies straight to the reply parsers. QuestServerRun finds the
 * server address once per process. It uses XQUEST_SERVER_ADDRESS if that is set; otherwise it
 * starts the QuestServer assembly on a background thread, on a free port with a fresh store, and
 * waits until the port accepts connections. The OnlineTests constructor writes that address into
 * XQUEST_SERVER_ADDRESS for the game. Each fact gets GameTest's empty data folder, and calls to
 * Restart check what the game kept on disk. All tests in a process share one server store, so
 * server-side state such as ratings and player names carries over between them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Online;
using Zenvodor.XQuest1.Online.Entity;
using Zenvodor.XQuest1.Online.Parser;
using Zenvodor.XQuest1.Panels;
using Zenvodor.XQuest1.Platforms;
using Zenvodor.XQuest1.Scenes;
using static Zenvodor.XQuest1.Common.XQConsts;
using Object = UnityEngine.Object;

namespace XQuest1.Tests
{
    /// <summary>
    /// The quest server stand-in of the online tests: the one at XQUEST_SERVER_ADDRESS (.ci/run starts it), else one
    /// started here once, in this process, on a free port with a fresh store (its sample quest and message).
    /// </summary>
    internal static class QuestServerRun
    {
        /// <summary>
        /// Lazy runs Start at most once, even when several threads ask at the same time; every
        /// later read of Address returns the same string.
        /// </summary>
        private static readonly Lazy<string> address = new Lazy<string>(Start);

        public static string Address => address.Value;

        private static string Start()
        {
            string set = Environment.GetEnvironmentVariable("XQUEST_SERVER_ADDRESS");
            // When an address is already given, no server is started and no store is made.
            if (!string.IsNullOrEmpty(set)) return set;
            // FreePort releases its probe, so the server binds this port later.
            int port = FreePort();
            // A new folder for every process, so stored players and ratings from earlier runs are
            // never seen.
            string store = Path.Combine(Path.GetTempPath(), "xquest1-tests", "store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(store);
            // The store starts out holding only the message file taken from the test output
            // folder.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "store", "message.txt"), Path.Combine(store, "message.txt"));
            // The server's entry point takes its arguments by position: port, quests folder, store
            // folder.
            string[] args = { port.ToString(), Path.Combine(AppContext.BaseDirectory, "quests"), store };
            // The args array is wrapped in an object[] because Invoke takes the parameter list.
            // The thread stays inside Main while the server runs, and being a background thread it
            // does not keep the process alive.
            new Thread(() => Assembly.Load("QuestServer").EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
            // Up to 100 attempts, 100 ms apart, which is about ten seconds. If the server is still
            // not up, the address is returned anyway and the tests fail when they connect.
            for (int i = 0; i < 100; i++)
            {
                // A connection that succeeds is closed at once; it only proves that the server is
                // listening.
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // The trailing slash lets page names such as "gamelogin.php" be appended directly.
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>A port nothing listens on.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose an unused loopback port, which is read back from
            // LocalEndpoint before the listener stops.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    /// <summary>The online jobs through the scenes against the quest server stand-in, and the reply parsers' error paths.</summary>
    public class OnlineTests : GameTest
    {
        /// <summary>
        /// The title the server lists for its quest and the title the downloaded file carries.
        /// </summary>
        private const string Sample = "The Flooded Mill";
        /// <summary>
        /// Used for direct requests that bypass the game, such as reading ratings or setting up
        /// another player.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Blocks until the whole reply body has been read.
        /// </summary>
        private static string Get(string url) => Http.GetStringAsync(url).GetAwaiter().GetResult();

        /// <summary>
        /// The file a download is expected to write, under this test's data folder.
        /// </summary>
        private string QuestFile => Path.Combine(DataPath, "downloads", "DL_flooded-mill.xqs");

        public OnlineTests()
        {
            // This runs before every test, so the first test in a process is the one that starts
            // the server. Some tests change the variable later to point elsewhere.
            Environment.SetEnvironmentVariable("XQUEST_SERVER_ADDRESS", QuestServerRun.Address);
        }

        /// <summary>
        /// One second of loop instead of the default half second, so the scene's login and list
        /// requests finish before the test looks at it.
        /// </summary>
        private OnlineDownloadQuestsScene OpenOnline() => Open<OnlineDownloadQuestsScene>("OnlineDownloadQuestsScene", 1f);

        private static DownloadedQuestListItem[] Listed() => Object.FindObjectsOfType<DownloadedQuestListItem>();

        private static string[] ListedTitles() => Listed().Select(i => i.txtTitle.text).ToArray();

        private static string[] QuestListTitles() => Object.FindObjectsOfType<QuestListItem>().Select(i => i.txtTitle.text).ToArray();

        /// <summary>
        /// Single throws unless exactly one row shows the sample title, so the sample must not be
        /// downloaded yet.
        /// </summary>
        private OnlineDownloadQuestsScene Download()
        {
            OnlineDownloadQuestsScene scene = OpenOnline();
            Run(Listed().Single(i => i.txtTitle.text == Sample).ButtonDownloadClicked);
            return scene;
        }

        /// <summary>
        /// The name is written straight into the dialog's field instead of being typed.
        /// </summary>
        private static void Rename(OnlineDownloadQuestsScene scene, string name)
        {
            Run(scene.ButtonEditNameClicked);
            scene.dlgEditName.txtEditName.text = name;
            Run(scene.dlgEditName.ButtonConfirmClicked);
        }

        [Fact]
        public void LoginShowsThePlayerAndMarksTheNewInfoMessageUntilRead()
        {
            OnlineDownloadQuestsScene scene = OpenOnline();
            string name = PCContext.PlayerName;
            Assert.False(string.IsNullOrEmpty(name));
            Assert.Equal(name, scene.txtPlayerName.text);
            // The " (!)" suffix marks the server message as unread.
            Assert.EndsWith(" (!)", scene.txtMessagesButton.text);
            Run(scene.ButtonMessagesClicked);
            // The dialog text is the title key, a newline, then a message body that is not empty.
            Assert.Matches("^onlineServerMessageTitle:\n.+", OpenDialog().txtMessage.text);

            // Only the data folder survives the restart, so the missing mark shows that the read
            // state was saved to disk.
            Restart();
            scene = OpenOnline();
            Assert.Equal(name, scene.txtPlayerName.text);
            Assert.DoesNotContain("(!)", scene.txtMessagesButton.text);
        }

        [Fact]
        public void FiltersListQuestsNotDownloadedAndUpdatesListNewerVersionsOfDownloadedOnes()
        {
            OnlineDownloadQuestsScene scene = OpenOnline();
            // Each of the three lists includes the sample while it has not been downloaded.
            foreach (Action filter in new Action[] { scene.ButtonBestRatedClicked, scene.ButtonFeaturedClicked, scene.ButtonNewestClicked })
            {
                Run(filter);
                Assert.Contains(Sample, ListedTitles());
            }
            Run(scene.ButtonUpdatesClicked);
            // Nothing has been downloaded yet, so there is nothing to update.
            Assert.Empty(Listed());

            Run(scene.ButtonNewestClicked);
            Run(Listed().Single(i => i.txtTitle.text == Sample).ButtonDownloadClicked);
            Assert.DoesNotContain(Sample, ListedTitles());

            Restart();
            // Restart sets Quests to null; LoadAll reads the downloaded quest back in before its
            // version is changed.
            PCContext.LoadAll();
            PCContext.Quests.Single().QuestVersion = 0; // as if the copy on the device were older than the server's version 1
            scene = OpenOnline();
            Run(scene.ButtonUpdatesClicked);
            Assert.Equal(new[] { Sample }, ListedTitles());
        }

        [Fact]
        public void DownloadStoresTheQuestFileAndTheQuestListListsItAsDownloaded()
        {
            Download();
            Assert.Equal("onlineDownloadComplete", OpenDialog().txtMessage.text);
            using (FileStream file = File.OpenRead(QuestFile))
            {
                // The stored file is a compressed quest that ZipEngine can read, and its first
                // translated item carries the sample title.
                Assert.Equal(Sample, PlatformContext.ZipEngine.LoadCompressedQuest(file).TranslatedItems[0].Title);
            }

            Restart();
            Open<QuestListScene>("QuestListScene");
            // After a restart, the list shows a rate button on the downloaded quest's row.
            Assert.True(QuestListed(Sample).btnRate.gameObject.activeSelf);
        }

        [Fact]
        public void DownloadedQuestPlaysIntoItsFirstDungeon()
        {
            Download();
            NewGame(0, 0, Sample);
            Run(Find<QuestHubScene>().ButtonPlayClicked);
            // Extra loop time for the move into GameScene and its first dungeon.
            Run(3f);

            Assert.Equal("GameScene", ActiveScene);
            Assert.Contains("The Grinding Floor", ShownTexts());
        }

        [Fact]
        public void RatingIsSentAndTheNewAverageShowsInTheListAfterReloading()
        {
            Download();
            // The rating is read from the server before rating, because earlier tests in the same
            // process may already have rated the sample.
            ListLevelsSingleResult before = ListLevelsParser.ParseResult(Get(PCClient.GetListLevelsUrl()))
                .Results.Single(r => r.QuestTitle == Sample);
            Open<QuestListScene>("QuestListScene");
            Run(QuestListed(Sample).ButtonRateClicked);
            Run(() => Find<DownloadedQuestRateDialog>().ButtonRatingClicked(5));
            Assert.Equal("onlineMainRateComplete", OpenDialog().txtMessage.text);

            PCContext.DeleteDownloadedQuest(PCContext.Quests.Single()); // listed online again
            OpenOnline();
            // For example, an average of 4.0 over 2 ratings plus a 5 gives (8 + 5) / 3 = 4.333.
            // This rounds to 4.33 and shows as "4.3".
            double average = (before.RatingsAvgValue * before.RatingsCount + 5) / (before.RatingsCount + 1);
            Assert.Equal(string.Format("{0:0.0}", Math.Round(average, 2)), Listed().Single(i => i.txtTitle.text == Sample).txtRating.text);
        }

        [Fact]
        public void RenameRefusesABlankNameAndATakenOneAndKeepsAFreeOne()
        {
            // Random suffixes keep these names apart from those of other tests that share the
            // server store.
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 8), taken = "Taken" + suffix, free = "Free " + suffix;
            string other = Guid.NewGuid().ToString("N");
            // Logs a second player in directly and reads its id from the text before the first
            // '#'.
            string otherId = Get(QuestServerRun.Address + "gamelogin.php?z=" + other + "&c=0").Split('#')[0];
            // The server replies "1" once the other player holds the name, so the game's rename to
            // that name must be refused.
            Assert.Equal("1", Get(QuestServerRun.Address + "updateplayer.php?z=" + other + "&u=" + otherId + "&n=" + taken));

            OnlineDownloadQuestsScene scene = OpenOnline();
            string name = PCContext.PlayerName;
            Run(scene.ButtonMessagesClicked); // read the info message, out of the way
            Run(OpenDialog().ButtonYesClicked);
            Rename(scene, "   ");
            // A name of only spaces is turned down without any dialog opening.
            Assert.Null(OpenDialog());
            Rename(scene, taken);
            Assert.Equal("onlineErrorAlreadyExist", OpenDialog().txtMessage.text);
            // The refused rename leaves the shown name unchanged.
            Assert.Equal(name, scene.txtPlayerName.text);
            Run(OpenDialog().ButtonYesClicked);
            Rename(scene, free);
            Assert.Equal(free, scene.txtPlayerName.text);

            Restart();
            OpenOnline();
            // After the restart, the login returns the new name, so the server kept it.
            Assert.Equal(free, PCContext.PlayerName);
        }

        [Fact]
        public void InformationScreenShowsThePassCode()
        {
            OnlineDownloadQuestsScene scene = OpenOnline();
            Assert.False(string.IsNullOrEmpty(PCContext.PassCode));
            // The pass code is shown after a colon and a space, at the end of the label.
            Assert.EndsWith(": " + PCContext.PassCode, scene.txtPassCode.text);
            Run(scene.ButtonInformationClicked);
            Assert.Equal("Your pass code: " + PCContext.PassCode, Find<OnlineInfoScene>().txtInfo.text);
        }

        [Fact]
        public void LoadGameLeavesOutTheSavesOfADeletedQuest()
        {
            Download();
            NewGame(0, 0, Sample);
            // A dwarf save of the shipped quest, added next to the game just started on the
            // downloaded quest.
            SaveNewSlot(ShippedQuest, 0, HeroesTypes.dwarf);
            PCContext.DeleteDownloadedQuest(PCContext.Quests.Single());

            Restart();
            Open<MainMenuScene>("MainMenuScene").LoadGameButtonClicked();
            Run();
            // Single expects exactly one saved game in the list after the downloaded quest is
            // deleted.
            Run(Object.FindObjectsOfType<QuestSavedGameListItem>().Single().ButtonPlayClicked);
            Assert.Equal("QuestHubScene", ActiveScene);
            Assert.Equal(HeroesTypes.dwarf, XQContext.Slot.QuestStatus.Heroes.Single().HeroType);
        }

        [Fact]
        public void DeletingTheDownloadedQuestRemovesItsFileAndItsListEntry()
        {
            Download();
            Open<QuestListScene>("QuestListScene");
            Run(QuestListed(Sample).ButtonPlayClicked);
            Run(Find<QuestDetailsWin>().ButtonDeleteClicked);
            // Confirms the deletion that the details window asked about.
            Run(OpenDialog().ButtonYesClicked);

            Assert.DoesNotContain(Sample, QuestListTitles());
            // Deleting the quest also removes the file that the download wrote.
            Assert.False(File.Exists(QuestFile));
            Restart();
            Open<QuestListScene>("QuestListScene");
            Assert.DoesNotContain(Sample, QuestListTitles());
        }

        [Fact]
        public void ErrorPanelOffersRetryWhileTheServerIsDown()
        {
            // A port nothing listens on, so the scene's first request fails.
            Environment.SetEnvironmentVariable("XQUEST_SERVER_ADDRESS", "http://127.0.0.1:" + QuestServerRun.FreePort() + "/");
            OnlineDownloadQuestsScene scene = OpenOnline();
            Assert.True(scene.pnlError.gameObject.activeSelf && scene.btnErrorRetry.gameObject.activeSelf);
            // The error text is the key, a newline, then the error code in parentheses.
            Assert.Equal("onlineConnectionError" + Environment.NewLine + "(ERRER01)", scene.txtErrorMessage.text);

            Environment.SetEnvironmentVariable("XQUEST_SERVER_ADDRESS", QuestServerRun.Address); // the server is back
            // Retry reaches the server at the restored address, hides the error panel and fills
            // the list.
            Run(scene.ButtonErrorRetryClicked);
            Assert.False(scene.pnlError.gameObject.activeSelf);
            Assert.Contains(Sample, ListedTitles());
        }

        /// <summary>
        /// Chooses a parser by page name; any other name, such as "rename", goes to
        /// UpdatePlayerParser.
        /// </summary>
        private static BaseResult Parse(string page, string reply) => page switch
        {
            "login" => LoginParser.ParseResult(reply),
            "list" => ListLevelsParser.ParseResult(reply),
            "get" => GetLevelParser.ParseResult(reply),
            "rate" => RateLevelParser.ParseResult(reply),
            _ => UpdatePlayerParser.ParseResult(reply),
        };

        /// <summary>
        /// Each raw reply must give an error whose message contains the expected text. Contains is
        /// used so that messages carrying extra detail, such as a code in parentheses, still match.
        /// </summary>
        [Theory]
        [InlineData("login", "7", "onlineMaintenanceError")]
        [InlineData("login", "8", "onlineVersionError")]
        [InlineData("login", "6", "onlineErrorGeneric")]
        [InlineData("login", "12#AB", "onlineDataError")]
        [InlineData("list", "998", "onlineServerError(998)")]
        [InlineData("list", "999", "onlineParamsError")]
        [InlineData("get", "4", "onlineQuestNotFoundError")]
        [InlineData("get", "5", "onlineServerError")]
        [InlineData("get", "XXX#Banned#x", "Banned")]
        [InlineData("rate", "5", "onlineServerError")]
        [InlineData("rename", "8", "onlineErrorAlreadyExist")]
        [InlineData("rename", "9", "onlinePlayerNotFoundError")]
        public void StatusRepliesAreErrors(string page, string reply, string message)
        {
            BaseResult result = Parse(page, reply);
            Assert.True(result.HasError && !result.IsOk);
            Assert.Contains(message, result.ErrorMessage);
        }

        [Fact]
        public void AReplyBeyondItsMaximumLengthIsAnError()
        {
            // A reply of exactly 4000 characters has no length error. ErrorMessage may be null
            // when there is no error, hence the fallback to "".
            Assert.DoesNotContain("(ERREX01)", LoginParser.ParseResult(new string('1', 4000)).ErrorMessage ?? "");
            // One character more than 4000 gives the length error code.
            Assert.Contains("(ERREX01)", LoginParser.ParseResult(new string('1', 4001)).ErrorMessage);
        }

        [Fact]
        public void AnEmptyListIsNoError()
        {
            // The reply "5" is an ok result with an empty list of rows.
            ListLevelsResult result = ListLevelsParser.ParseResult("5");
            Assert.True(result.IsOk && !result.HasError);
            Assert.Empty(result.Results);
        }
    }
}
