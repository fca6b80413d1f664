// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform: a social platform that hands every
// call on to the local Social stand-in (UnityEngine.Social's local platform); Activate makes it the active platform.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>The Play Games social platform, backed here by the local platform.</summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        /// <summary>Whether the platform writes debug log lines.</summary>
        public static bool DebugLogEnabled { get; set; }

        /// <summary>The platform instance (made on first use when not initialized).</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>Makes the instance (the configuration has nothing to set here); later calls are ignored, as the plugin does.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null)
            {
                Log("already initialized, ignoring InitializeInstance");
                return;
            }
            instance = new PlayGamesPlatform();
        }

        /// <summary>Makes this platform the active social platform (Social.Active).</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Log("activated as the social platform");
            return Instance;
        }

        /// <summary>The signed-in user (the local platform's user).</summary>
        public ILocalUser localUser
        {
            get { return Social.LocalPlatform.localUser; }
        }

        /// <summary>Reports a score through the local platform.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Social.LocalPlatform.ReportScore(score, board, callback);
        }

        /// <summary>Reports achievement progress through the local platform.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Social.LocalPlatform.ReportProgress(achievementID, progress, callback);
        }

        /// <summary>Creates a leaderboard of the local platform.</summary>
        public ILeaderboard CreateLeaderboard()
        {
            return Social.LocalPlatform.CreateLeaderboard();
        }

        /// <summary>Loads user profiles through the local platform.</summary>
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            Social.LocalPlatform.LoadUsers(userIDs, callback);
        }

        /// <summary>There is no Play Games UI here; the local platform lists the achievements reported.</summary>
        public void ShowAchievementsUI()
        {
            Social.LocalPlatform.ShowAchievementsUI();
        }

        /// <summary>There is no Play Games UI here; logs the request.</summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            ServicesLog.Write("PlayGames", "ShowLeaderboardUI(" + leaderboardId + "): no Play Games UI here");
        }

        private static void Log(string message)
        {
            if (DebugLogEnabled)
            {
                ServicesLog.Write("PlayGames", message);
            }
        }
    }
}
