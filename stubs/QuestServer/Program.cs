// Stand-in for the game's quest server (the web pages gamelogin.php, listlevels.php, getlevel.php, ratelevel.php and
// updateplayer.php that the online screens call with HTTP GET): a small HTTP server on 127.0.0.1 answering them in
// the reply formats that src/Online/Parser/XQuest1OnlineParsers.cs reads, each reply computed from the request and
// the server's own store. Only the .NET base library is used.
//
// Usage: QuestServer PORT [QUESTS_FOLDER] [STORE_FOLDER]
//   QUESTS_FOLDER (default quests/ beside the program): one folder per quest, holding quest.json (the quest's
//     EditorQuestInfo JSON) and one JSON file per name in its LevelsFileNames (the levels' EditorLevelInfo JSON).
//     Read again on every request, so quests can be added or edited while the server runs.
//   STORE_FOLDER (default store/ beside the program): store.json (players, downloads, ratings; rewritten after
//     every change) and the optional info message message.txt (first line its number, the rest its text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace QuestServer
{
    /// <summary>What the server keeps between runs (store.json).</summary>
    internal class Store
    {
        public List<Player> Players { get; set; } = new List<Player>();
        public Dictionary<string, int> Downloads { get; set; } = new Dictionary<string, int>();
        public List<Rating> Ratings { get; set; } = new List<Rating>();
    }

    /// <summary>A player, one per device id (the client's z parameter).</summary>
    internal class Player
    {
        public string DeviceId { get; set; }
        public string PlayerId { get; set; }
        public string PassCode { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A device's rating of a quest (the last one given counts).</summary>
    internal class Rating
    {
        public string DeviceId { get; set; }
        public string QuestId { get; set; }
        public int Value { get; set; }
    }

    /// <summary>A quest folder as read: its id, quest JSON and level files.</summary>
    internal class Quest
    {
        public string Id;
        public string QuestFile;
        public JsonNode Info;
        public string[] LevelFiles;
        public JsonNode[] Levels;
    }

    internal static class Program
    {
        private static readonly JsonNodeOptions NodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
        private static string questsFolder, storeFolder;
        private static Store store;

        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: QuestServer PORT [QUESTS_FOLDER] [STORE_FOLDER]");
                return 2;
            }
            questsFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "quests"));
            storeFolder = Path.GetFullPath(args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "store"));
            Directory.CreateDirectory(storeFolder);
            string storeFile = Path.Combine(storeFolder, "store.json");
            store = File.Exists(storeFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(storeFile)) : new Store();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Quest server on http://127.0.0.1:" + port + "/ (quests " + questsFolder + ", store " + storeFolder + ")");
            while (true)
            {
                Serve(listener.GetContext());
            }
        }

        /// <summary>Answers one request; one at a time, so the store needs no locking.</summary>
        private static void Serve(HttpListenerContext context)
        {
            Dictionary<string, string> q = Query(context.Request.Url.Query);
            string page = context.Request.Url.AbsolutePath.TrimStart('/');
            Encoding encoding = Encoding.UTF8;
            string reply;
            try
            {
                switch (page)
                {
                    case "gamelogin.php": reply = Login(q); break;
                    case "listlevels.php": reply = ListLevels(q); encoding = Encoding.Latin1; break;
                    case "getlevel.php": reply = GetLevel(q); break;
                    case "ratelevel.php": reply = RateLevel(q); break;
                    case "updateplayer.php": reply = UpdatePlayer(q); break;
                    default: reply = null; break;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                reply = "996";
            }
            byte[] body = encoding.GetBytes(reply ?? "");
            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.ContentType = "text/plain; charset=" + encoding.WebName;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            Console.WriteLine(page + " -> " + (reply == null ? "404" : reply.Length > 70 ? reply.Substring(0, 70) + "... (" + reply.Length + " chars)" : reply));
        }

        /// <summary>gamelogin.php: the device's player (made on its first login), then the info message when newer than c.</summary>
        private static string Login(Dictionary<string, string> q)
        {
            string deviceId = Get(q, "z");
            if (deviceId.Length == 0) return "999";
            Player player = PlayerOf(deviceId);
            if (player == null)
            {
                int id = store.Players.Count + 1;
                string name = "Player" + id;
                for (int k = 2; NameTaken(name, null); k++) name = "Player" + id + "_" + k;
                const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
                string passCode = new string(Enumerable.Range(0, 8).Select(i => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
                player = new Player { DeviceId = deviceId, PlayerId = id.ToString(CultureInfo.InvariantCulture), PassCode = passCode, Name = name };
                store.Players.Add(player);
                Save();
            }
            string reply = player.PlayerId + "#" + player.PassCode + "#" + player.Name;

            string messageFile = Path.Combine(storeFolder, "message.txt");
            string[] lines = File.Exists(messageFile) ? File.ReadAllLines(messageFile) : new string[0];
            int.TryParse(Get(q, "c"), out int lastNum);
            if (lines.Length > 1 && int.TryParse(lines[0].Trim(), out int num) && num > lastNum)
            {
                reply += "|IMSG#" + num + "#" + Clean(string.Join("\n", lines.Skip(1)).Trim());
            }
            return reply;
        }

        /// <summary>listlevels.php: one line of 19 fields per quest ("5" when there is none), sent in Latin-1.</summary>
        private static string ListLevels(Dictionary<string, string> q)
        {
            if (!IsPlayer(q)) return "999";
            List<string> lines = Quests().Select(quest => ListLine(quest, Get(q, "t"))).ToList();
            return lines.Count > 0 ? string.Join("|", lines) : "5";
        }

        private static string ListLine(Quest quest, string culture)
        {
            JsonNode info = quest.Info;
            List<JsonNode> texts = (info["TranslatedItems"] as JsonArray ?? new JsonArray()).ToList();
            JsonNode text = texts.FirstOrDefault(t => Str(t, "CultureId") == culture)
                ?? texts.FirstOrDefault(t => Str(t, "CultureId").StartsWith("en", StringComparison.OrdinalIgnoreCase)) ?? texts.FirstOrDefault();
            List<Rating> ratings = store.Ratings.Where(r => r.QuestId == quest.Id).ToList();
            double average = ratings.Count > 0 ? ratings.Average(r => r.Value) : 0;
            int version = Int(info, "CurrentVersionNumber");
            DateTime date;
            if (!DateTime.TryParse(Str(info, "CurrentVersionDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date) || date.Year < 2)
            {
                date = quest.LevelFiles.Append(quest.QuestFile).Max(f => File.GetLastWriteTimeUtc(f));
            }
            string[] fields =
            {
                quest.Id,
                Bool(info, "IsPublishedTest") && !Bool(info, "IsPublishedRelease") ? "TEST" : "REL",
                Str(text, "Title"),
                string.Join(",", texts.Select(t => Str(t, "CultureId"))),
                Str(info, "Author"),
                quest.Levels.Select(l => Int(l?["AutogenOptions"], "DifficultyLevel")).DefaultIfEmpty(0).Max().ToString(CultureInfo.InvariantCulture),
                Int(info, "SuggestedTeamSize").ToString(CultureInfo.InvariantCulture),
                quest.Levels.Length.ToString(CultureInfo.InvariantCulture),
                Flag(info, "IsPaidAppOnly"),
                Flag(info, "IsZenvodorQuest"),
                (version > 0 ? version : 1).ToString(CultureInfo.InvariantCulture),
                date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                store.Downloads.GetValueOrDefault(quest.Id).ToString(CultureInfo.InvariantCulture),
                ratings.Count.ToString(CultureInfo.InvariantCulture),
                average.ToString("0.00", CultureInfo.InvariantCulture),
                ((int)Math.Round(average)).ToString(CultureInfo.InvariantCulture),
                Flag(info, "IsZenvodorVerified"),
                Flag(info, "IsLevelsAutogen"),
                Flag(info, "IsZenvodorFeatured"),
            };
            return string.Join("#", fields.Select(Clean));
        }

        /// <summary>getlevel.php: Base64 of the quest file (.xqs) the client's ZipEngine reads: a zip of quest.json and level1.json, level2.json...</summary>
        private static string GetLevel(Dictionary<string, string> q)
        {
            if (!IsPlayer(q)) return "999";
            Quest quest = Quests().FirstOrDefault(x => x.Id == Get(q, "j"));
            if (quest == null) return "4";
            using (var bytes = new MemoryStream())
            {
                using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
                {
                    AddEntry(zip, "quest.json", quest.QuestFile);
                    for (int n = 0; n < quest.LevelFiles.Length; n++) AddEntry(zip, "level" + (n + 1) + ".json", quest.LevelFiles[n]);
                }
                store.Downloads[quest.Id] = store.Downloads.GetValueOrDefault(quest.Id) + 1;
                Save();
                return Convert.ToBase64String(bytes.ToArray());
            }
        }

        /// <summary>ratelevel.php: keeps the device's rating v (1-5) of quest g.</summary>
        private static string RateLevel(Dictionary<string, string> q)
        {
            string deviceId = Get(q, "z");
            if (deviceId.Length == 0 || !int.TryParse(Get(q, "v"), out int value) || value < 1 || value > 5) return "999";
            Quest quest = Quests().FirstOrDefault(x => x.Id == Get(q, "g"));
            if (quest == null) return "5";
            store.Ratings.RemoveAll(r => r.DeviceId == deviceId && r.QuestId == quest.Id);
            store.Ratings.Add(new Rating { DeviceId = deviceId, QuestId = quest.Id, Value = value });
            Save();
            return "1";
        }

        /// <summary>updateplayer.php: renames the player to n ("8" when another player has the name, "9" for no such player).</summary>
        private static string UpdatePlayer(Dictionary<string, string> q)
        {
            if (!IsPlayer(q)) return "9";
            Player player = PlayerOf(Get(q, "z"));
            string name = Get(q, "n");
            if (name.Trim().Length == 0 || name.Length > 20 || name.IndexOfAny(new[] { '#', '|' }) >= 0) return "999";
            if (NameTaken(name, player)) return "8";
            player.Name = name;
            Save();
            return "1";
        }

        /// <summary>The quest folders that hold a quest.json and every level it names, by folder name.</summary>
        private static List<Quest> Quests()
        {
            var quests = new List<Quest>();
            if (!Directory.Exists(questsFolder)) return quests;
            foreach (string folder in Directory.GetDirectories(questsFolder).OrderBy(f => f, StringComparer.Ordinal))
            {
                string questFile = Path.Combine(folder, "quest.json");
                if (!File.Exists(questFile)) continue;
                JsonNode info = JsonNode.Parse(File.ReadAllText(questFile), NodeOptions);
                string[] levelFiles = (info["LevelsFileNames"] as JsonArray ?? new JsonArray()).Select(n => Path.Combine(folder, n.GetValue<string>() + ".json")).ToArray();
                if (levelFiles.Any(f => !File.Exists(f)))
                {
                    Console.Error.WriteLine("skipped " + folder + ": a level file it names is missing");
                    continue;
                }
                string id = Str(info, "QuestId");
                quests.Add(new Quest
                {
                    Id = id.Length > 0 ? id : Path.GetFileName(folder),
                    QuestFile = questFile,
                    Info = info,
                    LevelFiles = levelFiles,
                    Levels = levelFiles.Select(f => JsonNode.Parse(File.ReadAllText(f), NodeOptions)).ToArray(),
                });
            }
            return quests;
        }

        private static void AddEntry(ZipArchive zip, string name, string file)
        {
            using (Stream entry = zip.CreateEntry(name).Open())
            {
                byte[] data = File.ReadAllBytes(file);
                entry.Write(data, 0, data.Length);
            }
        }

        private static Player PlayerOf(string deviceId)
        {
            return store.Players.FirstOrDefault(p => p.DeviceId == deviceId);
        }

        /// <summary>True when z is a known device and u its player id.</summary>
        private static bool IsPlayer(Dictionary<string, string> q)
        {
            Player player = PlayerOf(Get(q, "z"));
            return player != null && player.PlayerId == Get(q, "u");
        }

        private static bool NameTaken(string name, Player except)
        {
            return store.Players.Any(p => p != except && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static void Save()
        {
            string file = Path.Combine(storeFolder, "store.json");
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(file + ".tmp", file, true);
        }

        /// <summary>The query's parameters, form-decoded (the client escapes with WWW.EscapeURL).</summary>
        private static Dictionary<string, string> Query(string query)
        {
            var q = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                q[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            return q;
        }

        private static string Get(Dictionary<string, string> q, string key)
        {
            return q.TryGetValue(key, out string value) ? value : "";
        }

        /// <summary>A value as a field of a reply: '#' and '|' separate fields and records, so they become spaces.</summary>
        private static string Clean(string value)
        {
            return value.Replace('#', ' ').Replace('|', ' ');
        }

        private static string Str(JsonNode node, string key)
        {
            return node?[key] is JsonValue v && v.TryGetValue(out string s) ? s : "";
        }

        private static int Int(JsonNode node, string key)
        {
            return node?[key] is JsonValue v && v.TryGetValue(out int i) ? i : 0;
        }

        private static bool Bool(JsonNode node, string key)
        {
            return node?[key] is JsonValue v && v.TryGetValue(out bool b) && b;
        }

        private static string Flag(JsonNode node, string key)
        {
            return Bool(node, key) ? "1" : "0";
        }
    }
}
