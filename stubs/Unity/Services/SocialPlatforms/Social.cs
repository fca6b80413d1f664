// Stand-in for Unity's UnityEngine.Social: the static front of the active social platform (the local platform
// below unless another one, e.g. Google Play Games, was activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Static access to the active social platform.</summary>
    public static class Social
    {
        /// <summary>The platform in use when none was activated; other platforms hand on to it.</summary>
        internal static readonly LocalPlatform LocalPlatform = new LocalPlatform();

        private static ISocialPlatform active;

        /// <summary>The active social platform (the local one until another is set).</summary>
        public static ISocialPlatform Active
        {
            get { return active ?? LocalPlatform; }
            set { active = value; }
        }

        /// <summary>The user of this device.</summary>
        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        /// <summary>Reports a score of the local user to a leaderboard.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        /// <summary>Reports the local user's progress (in percent) on an achievement.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        /// <summary>Creates an unloaded leaderboard object to set up and load.</summary>
        public static ILeaderboard CreateLeaderboard()
        {
            return Active.CreateLeaderboard();
        }

        /// <summary>Loads the profiles of the given user ids.</summary>
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            Active.LoadUsers(userIDs, callback);
        }

        /// <summary>Shows the platform's achievements UI.</summary>
        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}
