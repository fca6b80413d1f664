using System.IO;
using System.Text;
using UnityEngine;

namespace Zenvodor.XQuest1.Common.Storage
{
    /// <summary>
    /// File store of the game: every file lives in a named folder (e.g. "settings", "aqsvs",
    /// "downloads") under Application.persistentDataPath. Folders are created on first write.
    /// Text is stored as UTF-8.
    /// </summary>
    public class StorageEngine
    {
        /// <summary>
        /// True when the file exists in the folder.
        /// </summary>
        public static bool FileExists(string folder, string fileName)
        {
            return File.Exists(GetFilePath(folder, fileName));
        }

        /// <summary>
        /// Reads a whole text file; throws when it does not exist.
        /// </summary>
        public static string ReadFile(string folder, string fileName)
        {
            return File.ReadAllText(GetFilePath(folder, fileName), Encoding.UTF8);
        }

        /// <summary>
        /// Reads a whole binary file; throws when it does not exist.
        /// </summary>
        public static byte[] ReadFileBytes(string folder, string fileName)
        {
            return File.ReadAllBytes(GetFilePath(folder, fileName));
        }

        /// <summary>
        /// Writes (or replaces) a text file, creating the folder when needed.
        /// </summary>
        public static void WriteFile(string folder, string fileName, string contents)
        {
            File.WriteAllText(GetFilePathForWrite(folder, fileName), contents, Encoding.UTF8);
        }

        /// <summary>
        /// Writes (or replaces) a binary file, creating the folder when needed.
        /// </summary>
        public static void WriteFile(string folder, string fileName, byte[] contents)
        {
            File.WriteAllBytes(GetFilePathForWrite(folder, fileName), contents);
        }

        /// <summary>
        /// Deletes the file; nothing happens when it does not exist.
        /// </summary>
        public static void DeleteFile(string folder, string fileName)
        {
            File.Delete(GetFilePath(folder, fileName));
        }

        /// <summary>
        /// Opens the file for reading; the caller disposes the stream.
        /// </summary>
        public static Stream OpenStream(string folder, string fileName)
        {
            return File.OpenRead(GetFilePath(folder, fileName));
        }

        private static string GetFilePath(string folder, string fileName)
        {
            return Path.Combine(Application.persistentDataPath, folder, fileName);
        }

        private static string GetFilePathForWrite(string folder, string fileName)
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, folder));
            return GetFilePath(folder, fileName);
        }
    }
}
