/*
 * Converts server reply values and keeps a second, separate store of downloaded quests. PCHelper
 * turns server strings into dates, booleans and numbers, and falls back to a default instead of
 * throwing. It also replaces disallowed characters in user text with '*' and maps a device type
 * string to an icon name. PCStorageHelper keeps its list and quest files in the "dlquests" folder,
 * apart from PCContext's "downloads" store, and reads the list from storage on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Common.Storage;
using Zenvodor.XQuest1.Domain.Quest;

namespace Zenvodor.XQuest1.Online
{
    public class PCHelper
    {
        /// <summary>
        /// Expects "yyyy-MM-dd HH:mm:ss" read as UTC and returns it in the device's local time.
        /// Empty or non-matching input gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertServerToLocalDate(string serverStr)
        {
            if (!String.IsNullOrEmpty(serverStr))
            {
                DateTime result = DateTime.MinValue;
                if (DateTime.TryParseExact(serverStr, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out result))
                {
                    return result.ToLocalTime();
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Only "1" or "true" (exact case) count as true; anything else, including "True" or null,
        /// is false.
        /// </summary>
        public static bool ConvertServerToBool(string serverStr)
        {
            if (!String.IsNullOrEmpty(serverStr))
            {
                return serverStr == "1" || serverStr == "true";
            }
            return false;
        }

        /// <summary>
        /// Returns 0 both for "0" and for empty, non-numeric or out-of-range input, so a result of
        /// 0 cannot show a parse failure. ConvertServerToLong below works the same way.
        /// </summary>
        public static int ConvertServerToInt(string serverStr)
        {
            if (!String.IsNullOrEmpty(serverStr))
            {
                int result = 0;
                if (int.TryParse(serverStr, out result))
                {
                    return result;
                }
            }
            return 0;
        }

        public static long ConvertServerToLong(string serverStr)
        {
            if (!String.IsNullOrEmpty(serverStr))
            {
                long result = 0;
                if (long.TryParse(serverStr, out result))
                {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Every character other than ASCII letters, digits, space and underscore becomes '*'; for
        /// example, "a#b|c!" gives "a*b*c*". Null or empty input returns an empty string.
        /// </summary>
        public static string GetSafeValue(string value)
        {
            string newValue = value;
            if (String.IsNullOrEmpty(newValue))
            {
                return string.Empty;
            }

            newValue = newValue.Replace("#", "*");
            newValue = newValue.Replace("|", "*");

            try
            {
                string regexpattern = @"[^a-zA-Z0-9 _]";
                System.Text.RegularExpressions.Regex regex =
                    new System.Text.RegularExpressions.Regex(regexpattern);
                newValue = regex.Replace(newValue, "*");
            }
            catch
            { }

            return newValue;
        }

        /// <summary>
        /// Chooses an icon by prefix of the lower-cased type: "wp.7" gives device_wp7, other "wp"
        /// types give device_wp8, and "and" gives device_android. Every other non-null value gives
        /// device_ios, and null gives device_wp7.
        /// </summary>
        public static string GetDeviceTypeIcon(string deviceType)
        {
            if (deviceType != null)
            {
                deviceType = deviceType.ToLower();
                if (deviceType.StartsWith("wp"))
                {
                    if (deviceType.StartsWith("wp.7"))
                    {
                        return "device_wp7";
                    }
                    return "device_wp8";
                }
                if (deviceType.StartsWith("and"))
                {
                    return "device_android";
                }
                return "device_ios";
            }
            return "device_wp7";
        }
    }

    public class PCStorageHelper
    {
        private const string QUEST_FOLDER = "dlquests";
        private const string QUEST_LIST_FILENAME = "dlquestlist";
        public const string FILE_NAME_SEPARATOR = "_";
        private const string QUEST_FILE_NAME_PREFIX = "DL";
        private const string QUEST_FILE_NAME_EXTENSION = ".xqs";

        /// <summary>
        /// Returns the stored list sorted newest DownloadDate first, or an empty list if the file
        /// is missing or deserializes to null. Read and parse exceptions are not caught and reach
        /// the caller.
        /// </summary>
        public static List<DownloadedQuest> GetDownloadedQuests()
        {
            List<DownloadedQuest> list = null;
            if (StorageEngine.FileExists(QUEST_FOLDER, QUEST_LIST_FILENAME))
            {
                var xml = StorageEngine.ReadFile(QUEST_FOLDER, QUEST_LIST_FILENAME);
                list = ObjectHelper<List<DownloadedQuest>>.JSonDeserialize(xml);
            }

            if (list == null)
            {
                list = new List<DownloadedQuest>();
            }

            list = list.OrderByDescending(x => x.DownloadDate).ToList();

            return list;
        }

        /// <summary>
        /// Reloads the list, replaces any entry equal to downloadedLevel, then writes the quest
        /// file before the list. The list is saved in insertion order, and GetDownloadedQuests
        /// sorts it on the next read.
        /// </summary>
        public static void SaveDownloadedQuest(DownloadedQuest downloadedLevel, byte[] fileContents)
        {
            var levelsList = GetDownloadedQuests();
            if (levelsList.Contains(downloadedLevel))
            {
                levelsList.Remove(downloadedLevel);
            }
            levelsList.Add(downloadedLevel);

            SaveQuest(downloadedLevel, fileContents);
            SaveLevelsList(levelsList);
        }

        public static void DeleteDownloadedQuest(DownloadedQuest level)
        {
            var levelsList = GetDownloadedQuests();
            if (levelsList.Contains(level))
            {
                levelsList.Remove(level);
            }

            SaveLevelsList(levelsList);

            DeleteQuestFile(level);
        }

        private static void SaveQuest(DownloadedQuest level, byte[] levelContents)
        {
            // The per-quest file holds the downloaded contents; the entry itself goes in the list.
            DeleteQuestFile(level);

            StorageEngine.WriteFile(QUEST_FOLDER, level.QuestFileName, levelContents);
        }

        /// <summary>
        /// Deletes any old list file, then writes the whole list as new JSON.
        /// </summary>
        private static void SaveLevelsList(List<DownloadedQuest> levelsList)
        {
            if (StorageEngine.FileExists(QUEST_FOLDER, QUEST_LIST_FILENAME))
            {
                StorageEngine.DeleteFile(QUEST_FOLDER, QUEST_LIST_FILENAME);
            }
            var xml = ObjectHelper<List<DownloadedQuest>>.JSonSerialize(levelsList);
            StorageEngine.WriteFile(QUEST_FOLDER, QUEST_LIST_FILENAME, xml);
        }

        private static void DeleteQuestFile(DownloadedQuest level)
        {
            if (StorageEngine.FileExists(QUEST_FOLDER, level.QuestFileName))
            {
                StorageEngine.DeleteFile(QUEST_FOLDER, level.QuestFileName);
            }
        }

        /// <summary>
        /// Builds the same name pattern as PCContext.BuildQuestFileName: "DL_" + id + ".xqs".
        /// </summary>
        public static string BuildQuestFileName(string questId)
        {
            string fileName = QUEST_FILE_NAME_PREFIX;
            fileName += FILE_NAME_SEPARATOR;
            fileName += questId;
            fileName += QUEST_FILE_NAME_EXTENSION;
            return fileName;
        }
    }

}
