// Stand-in for the Unity engine's Application, Screen, QualitySettings, SystemInfo and Debug on a desktop console:
// the data folder is the env var XQUEST_DATA_PATH or a folder "data" beside the program; OpenURL only logs; Debug
// writes to stderr (Log lines are silenced by XQUEST_QUIET=1); the screen is a fixed 1280x720.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>The running program.</summary>
    public static class Application
    {
        /// <summary>Always true: the game is running.</summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>Always false: this is not the Unity editor.</summary>
        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>The application id.</summary>
        public static string bundleIdentifier
        {
            get { return "com.zenvodor.xquest1"; }
        }

        /// <summary>The requested frame rate (kept only; the loop runs at 35 frames per game second).</summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder for saved data: env var XQUEST_DATA_PATH, else "data" beside the program (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("XQUEST_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Opening a link is not possible here: it is written to stderr.</summary>
        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("[OpenURL] " + url);
        }
    }

    /// <summary>The screen: a fixed 1280x720.</summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    /// <summary>Quality settings: the values set are kept.</summary>
    public static class QualitySettings
    {
        private static int s_Level = 2;

        public static int vSyncCount { get; set; } = 1;

        public static int antiAliasing { get; set; }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = index;
        }

        internal static void ResetState()
        {
            s_Level = 2;
            antiAliasing = 0;
        }
    }

    /// <summary>Facts about the machine.</summary>
    public static class SystemInfo
    {
        /// <summary>A stable id of this machine: kept in the file "device-id" in the data folder (made on first use).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id.Length > 0) return id;
                }
                string made = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, made);
                return made;
            }
        }

        /// <summary>The operating system's name and version.</summary>
        public static string operatingSystem
        {
            get { return Environment.OSVersion.VersionString; }
        }
    }

    /// <summary>Logging to stderr.</summary>
    public static class Debug
    {
        private static bool Quiet
        {
            get { return Environment.GetEnvironmentVariable("XQUEST_QUIET") == "1"; }
        }

        public static void Log(object message)
        {
            if (!Quiet) Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
