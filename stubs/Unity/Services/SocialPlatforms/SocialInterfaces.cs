// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces and enums (ISocialPlatform, ILocalUser, IUserProfile,
// ILeaderboard, IScore, UserScope, TimeScope), with the members and values the game uses.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A social platform (leaderboards, users, achievements UI).</summary>
    public interface ISocialPlatform
    {
        /// <summary>The user of this device.</summary>
        ILocalUser localUser { get; }

        /// <summary>Reports a score of the local user to a leaderboard.</summary>
        void ReportScore(long score, string board, Action<bool> callback);

        /// <summary>Reports an achievement's progress in percent (100 unlocks it).</summary>
        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        /// <summary>Creates an unloaded leaderboard object.</summary>
        ILeaderboard CreateLeaderboard();

        /// <summary>Loads the profiles of the given user ids.</summary>
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);

        /// <summary>Shows the achievements UI.</summary>
        void ShowAchievementsUI();
    }

    /// <summary>A user's public profile.</summary>
    public interface IUserProfile
    {
        /// <summary>Display name.</summary>
        string userName { get; }

        /// <summary>Unique user id.</summary>
        string id { get; }
    }

    /// <summary>The user of this device.</summary>
    public interface ILocalUser : IUserProfile
    {
        /// <summary>Signs the user in; the callback gets whether it worked.</summary>
        void Authenticate(Action<bool> callback);
    }

    /// <summary>One score on a leaderboard.</summary>
    public interface IScore
    {
        /// <summary>Id of the leaderboard the score belongs to.</summary>
        string leaderboardID { get; }

        /// <summary>The score value.</summary>
        long value { get; }

        /// <summary>Id of the user who made the score.</summary>
        string userID { get; }

        /// <summary>Position on the leaderboard, 1 for the best.</summary>
        int rank { get; }
    }

    /// <summary>A leaderboard: set id and filters, then LoadScores.</summary>
    public interface ILeaderboard
    {
        /// <summary>Leaderboard id.</summary>
        string id { get; set; }

        /// <summary>Whose scores to load.</summary>
        UserScope userScope { get; set; }

        /// <summary>Over which time span to load.</summary>
        TimeScope timeScope { get; set; }

        /// <summary>The local user's score after loading, or null when there is none.</summary>
        IScore localUserScore { get; }

        /// <summary>The loaded scores, best first.</summary>
        IScore[] scores { get; }

        /// <summary>Loads the scores; the callback gets whether it worked.</summary>
        void LoadScores(Action<bool> callback);
    }

    /// <summary>Whose scores a leaderboard loads.</summary>
    public enum UserScope
    {
        /// <summary>Every user.</summary>
        GlobalUsers
    }

    /// <summary>Over which time span a leaderboard loads scores.</summary>
    public enum TimeScope
    {
        /// <summary>All time.</summary>
        AllTime
    }
}
