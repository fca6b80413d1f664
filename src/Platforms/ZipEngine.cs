using System.IO;
using System.IO.Compression;
using System.Text;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Quest;

namespace Zenvodor.XQuest1.Platforms
{
    /// <summary>
    /// Reads a downloaded quest file (".xqs"). The file is a zip archive holding, at its root, the
    /// quest as UTF-8 JSON in "quest.json" (an EditorQuestInfo) and each dungeon as UTF-8 JSON in
    /// "level1.json", "level2.json"... (an EditorLevelInfo; the number is the dungeon number,
    /// starting at 1). The quest server serves files in this layout.
    /// </summary>
    public class ZipEngine
    {
        /// <summary>
        /// Entry name of the quest JSON.
        /// </summary>
        private const string QUEST_ENTRY_NAME = "quest.json";

        /// <summary>
        /// Entry name format of a level JSON; {0} is the dungeon number (1 = first).
        /// </summary>
        private const string LEVEL_ENTRY_FORMAT = "level{0}.json";

        /// <summary>
        /// Reads the quest from a quest file; the stream is left open.
        /// </summary>
        public EditorQuestInfo LoadCompressedQuest(Stream stream)
        {
            string json = ReadEntry(stream, QUEST_ENTRY_NAME);
            return ObjectHelper<EditorQuestInfo>.JSonDeserialize(json);
        }

        /// <summary>
        /// Reads dungeon number levelNumber (1 = first) from a quest file; the stream is left open.
        /// </summary>
        public EditorLevelInfo LoadCompressedLevel(Stream stream, int levelNumber)
        {
            string json = ReadEntry(stream, string.Format(LEVEL_ENTRY_FORMAT, levelNumber));
            return ObjectHelper<EditorLevelInfo>.JSonDeserialize(json);
        }

        /// <summary>
        /// Text of one archive entry; throws InvalidDataException when the stream is no zip
        /// archive or the entry is missing.
        /// </summary>
        private static string ReadEntry(Stream stream, string entryName)
        {
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                ZipArchiveEntry entry = archive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidDataException("Quest file has no entry '" + entryName + "'");
                }
                using (StreamReader reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
