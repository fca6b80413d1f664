/*
 * Holds the online session state and the local catalog of downloaded quests, all in static
 * members. The static constructor seeds empty strings and then calls Init, which fills in the
 * device and OS details from Unity's SystemInfo. LoadAll loads the catalog once from a JSON list
 * file in the downloads folder into Quests, which is kept sorted with the newest DownloadDate
 * first. The save and delete methods change Quests, then rewrite that list file and the per-quest
 * file beside it. Quests stays null until LoadAll or LoadQuestsList runs, so one of those must
 * come before any lookup, save or delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Common.Storage;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain.QuestSystem;

namespace Zenvodor.XQuest1.Online
{
    public class PCContext
    {
        /// <summary>
        /// Starts true in the static constructor, and nothing in this class changes it afterwards.
        /// </summary>
        public static bool IsLoginRequested;

        public static string DeviceId;
        public static int AppVersionNumber;
        public static string OsVersion;
        public static bool IsPaidApp;

        public static string PlayerId;
        public static string PassCode;
        public static string PlayerName;

        private const string DLS_FOLDER = "downloads";
        private const string DLS_LIST_FILE_NAME = "questslist";
        public const string FILE_NAME_SEPARATOR = "_";
        private const string QUEST_FILE_NAME_PREFIX = "DL";
        private const string QUEST_FILE_NAME_EXTENSION = ".xqs";

        /// <summary>
        /// This is null until it is loaded; every method that reads it, other than LoadAll, assumes
        /// a load has already run.
        /// </summary>
        public static List<DownloadedQuest> Quests;

        public static bool IsLoaded;

        static PCContext()
        {
            DeviceId = string.Empty;
            OsVersion = string.Empty;
            PlayerId = string.Empty;
            PlayerName = string.Empty;

            IsLoginRequested = true;

            IsLoaded = false;

            // Init runs after the defaults, so the Unity values overwrite the empty DeviceId and
            // OsVersion set above.
            Init();
        }

        public static void Init()
        {
            DeviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            AppVersionNumber = 101;
            OsVersion = UnityEngine.SystemInfo.operatingSystem;
        }

        /// <summary>
        /// Joins the device values into one comma-separated key=value string, for example
        /// "DeviceID=abc,AppVersion=101,OsVersion=X".
        /// </summary>
        public static string GetPropertiesString()
        {
            return "DeviceID=" + DeviceId 
                +",AppVersion=" + AppVersionNumber
                + ",OsVersion=" + OsVersion;
        }

        /// <summary>
        /// Returns true while PlayerId is null or empty. As a side effect, it reruns Init if
        /// DeviceId has been cleared.
        /// </summary>
        public static bool IsExpired
        {
            get
            {
                if (String.IsNullOrEmpty(DeviceId))
                {
                    Init();
                }
                return String.IsNullOrEmpty(PlayerId);
            }
        }

        //pubblico
        public static void LoadAll()
        {
            // Loads only once; it reloads only if IsLoaded is false or Quests has been reset to
            // null.
            if (!IsLoaded || Quests == null)
            {
                LoadQuestsList();

                IsLoaded = true;
            }
        }

        /// <summary>
        /// Starts from an empty list, so a missing or unreadable file leaves an empty catalog and
        /// no old entries. Any read or parse exception is swallowed.
        /// </summary>
        public static void LoadQuestsList()
        {
            Quests = new List<DownloadedQuest>();

            try
            {
                if (StorageEngine.FileExists(DLS_FOLDER, DLS_LIST_FILE_NAME))
                {
                    var xml = StorageEngine.ReadFile(DLS_FOLDER, DLS_LIST_FILE_NAME);
                    Quests = ObjectHelper<List<DownloadedQuest>>.JSonDeserialize(xml);
                }
            }
            catch
            { }

            // Deserializing can also return null, and that is replaced with an empty list.
            if (Quests == null)
            {
                Quests = new List<DownloadedQuest>();
            }

            // Sorts newest download first; every later change to Quests restores this order.
            Quests = Quests.OrderByDescending(x => x.DownloadDate).ToList();
        }

        /// <summary>
        /// Writes the whole of Quests as JSON over the list file. Any exception is swallowed, so
        /// callers get no sign of a failed write.
        /// </summary>
        private static void SaveQuestsList()
        {
            try
            {
                var xml = ObjectHelper<List<DownloadedQuest>>.JSonSerialize(Quests);
                StorageEngine.WriteFile(DLS_FOLDER, DLS_LIST_FILE_NAME, xml);
            }
            catch { }
        }


        /// <summary>
        /// Returns the first entry whose QuestFileName matches exactly, or null when none does.
        /// </summary>
        public static DownloadedQuest GetDownloadedQuestByFileName(string fileName)
        {
            return Quests.FirstOrDefault(x => x.QuestFileName == fileName);
        }

        /// <summary>
        /// Replaces an entry equal to quest (using the type's Equals) or adds it, then re-sorts. It
        /// writes the quest file before the list. SaveQuestFile is not guarded, so if it throws,
        /// the list file is not rewritten.
        /// </summary>
        public static void SaveDownloadedQuest(DownloadedQuest quest, byte[] fileContents)
        {
            if (Quests.Contains(quest))
            {
                Quests.Remove(quest);
            }
            Quests.Add(quest);
            Quests = Quests.OrderByDescending(x => x.DownloadDate).ToList();

            SaveQuestFile(quest, fileContents);
            SaveQuestsList();
        }

        public static void SaveQuestFile(DownloadedQuest quest, byte[] levelContents)
        {
            StorageEngine.WriteFile(DLS_FOLDER, quest.QuestFileName, levelContents);
        }

        /// <summary>
        /// The stream is disposed when LoadCompressedQuest returns or throws.
        /// </summary>
        public static EditorQuestInfo OpenQuestFile(DownloadedQuest quest)
        {
            using (var stream = StorageEngine.OpenStream(DLS_FOLDER, quest.QuestFileName))
            {
                return Engine.LevelHelper.LoadCompressedQuest(stream);
            }
        }

        /// <summary>
        /// Unlike OpenQuestFile, this takes the file name directly and loads only the level
        /// numbered levelNumber.
        /// </summary>
        public static EditorLevelInfo OpenLevelFile(string levelFileName, int levelNumber)
        {
            using (var stream = StorageEngine.OpenStream(DLS_FOLDER, levelFileName))
            {
                return Engine.LevelHelper.LoadCompressedLevel(stream, levelNumber);
            }
        }

        /// <summary>
        /// Removes the entry, re-sorts, and rewrites the list before deleting the quest file. Any
        /// exception from the file delete is ignored.
        /// </summary>
        public static void DeleteDownloadedQuest(DownloadedQuest quest)
        {
            if (Quests.Contains(quest))
            {
                Quests.Remove(quest);
            }
            Quests = Quests.OrderByDescending(x => x.DownloadDate).ToList();

            SaveQuestsList();

            try
            {
                DeleteQuestFile(quest);
            }
            catch
            { }
        }

        public static void DeleteQuestFile(DownloadedQuest quest)
        {
            if (StorageEngine.FileExists(DLS_FOLDER, quest.QuestFileName))
            {
                StorageEngine.DeleteFile(DLS_FOLDER, quest.QuestFileName);
            }
        }

        /// <summary>
        /// Joins prefix, separator, id and extension; for example, questId "42" gives "DL_42.xqs".
        /// </summary>
        public static string BuildQuestFileName(string questId)
        {
            string fileName = QUEST_FILE_NAME_PREFIX;
            fileName += FILE_NAME_SEPARATOR;
            fileName += questId;
            fileName += QUEST_FILE_NAME_EXTENSION;
            return fileName;
        }

        /// <summary>
        /// Combines the entry's ToQuestSystem conversion with the quest data read from its file.
        /// The entry must already be in Quests, because FirstOrDefault returns null for an unknown
        /// file name.
        /// </summary>
        public static QuestSystemQuest GetQuestSystemQuest(string fileName)
        {
            var dq = GetDownloadedQuestByFileName(fileName);
            QuestSystemQuest quest = dq.ToQuestSystem();
            quest.QuestInfo = OpenQuestFile(dq);
            return quest;
        }
    }

}
