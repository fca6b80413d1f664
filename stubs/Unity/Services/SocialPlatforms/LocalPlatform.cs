// Stand-in for Unity's local social platform (UnityEngine.SocialPlatforms.Local) and its user, leaderboard and
// score objects: the user of this machine signs in, and a board keeps the best score reported to it in this run
// (the only user's, so it loads back as rank 1); the achievements keep the highest progress reported in this run.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The local social platform: one user, scores kept in memory for this run.</summary>
    internal sealed class LocalPlatform : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();
        private readonly Dictionary<string, long> best = new Dictionary<string, long>();
        private readonly SortedDictionary<string, double> progress = new SortedDictionary<string, double>();

        /// <summary>The user of this machine.</summary>
        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>Keeps the score if it is the board's best; fails when nobody is signed in or the board has no id.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                if (!best.TryGetValue(board, out long kept) || score > kept)
                {
                    best[board] = score;
                }
                ServicesLog.Write("Social", "ReportScore " + score + " to " + board);
            }
            else
            {
                ServicesLog.Write("Social", "ReportScore refused: " + (user.authenticated ? "no leaderboard id" : "user not signed in"));
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        /// <summary>Keeps the achievement's progress (in percent) if it is the highest; fails when nobody is signed in.</summary>
        public void ReportProgress(string achievementID, double percent, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok && (!progress.TryGetValue(achievementID, out double kept) || percent > kept))
            {
                progress[achievementID] = percent;
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        /// <summary>Creates a leaderboard of this platform.</summary>
        public ILeaderboard CreateLeaderboard()
        {
            return new LocalLeaderboard(this);
        }

        /// <summary>Returns the profiles of the known users among the ids (only the signed-in local user is known).</summary>
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            var found = new List<IUserProfile>();
            if (userIDs != null && user.authenticated && Array.IndexOf(userIDs, user.id) >= 0)
            {
                found.Add(user);
            }
            if (callback != null)
            {
                callback(found.ToArray());
            }
        }

        /// <summary>Lists the achievements reported in this run, a line each with its progress.</summary>
        public void ShowAchievementsUI()
        {
            ServicesLog.Write("Social", "achievements: " + progress.Count + " reported");
            foreach (KeyValuePair<string, double> entry in progress)
            {
                ServicesLog.Write("Social", "  " + entry.Key + ": " + entry.Value.ToString("0.##", CultureInfo.InvariantCulture) + " %");
            }
        }

        /// <summary>Loads the board's best score, if any, into it as the local user's rank 1.</summary>
        internal void LoadScores(LocalLeaderboard board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board.id);
            if (ok && best.TryGetValue(board.id, out long value))
            {
                board.localUserScore = new LocalScore(board.id, value, user.id);
                board.scores = new[] { board.localUserScore };
            }
            if (callback != null)
            {
                callback(ok);
            }
        }
    }

    /// <summary>The user of this machine; signing in takes the operating system's user name.</summary>
    internal sealed class LocalUser : ILocalUser
    {
        /// <summary>Display name, set on sign-in.</summary>
        public string userName { get; private set; }

        /// <summary>User id, set on sign-in.</summary>
        public string id { get; private set; }

        /// <summary>Whether the user signed in.</summary>
        public bool authenticated { get; private set; }

        /// <summary>Signs in the user of this machine.</summary>
        public void Authenticate(Action<bool> callback)
        {
            string name = Environment.UserName;
            if (string.IsNullOrEmpty(name))
            {
                name = "player";
            }
            userName = name;
            id = "local:" + name;
            authenticated = true;
            ServicesLog.Write("Social", "signed in local user " + userName);
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    /// <summary>A leaderboard of the local platform.</summary>
    internal sealed class LocalLeaderboard : ILeaderboard
    {
        private readonly LocalPlatform platform;

        internal LocalLeaderboard(LocalPlatform platform)
        {
            this.platform = platform;
        }

        public string id { get; set; }

        public UserScope userScope { get; set; }

        public TimeScope timeScope { get; set; }

        public IScore localUserScore { get; internal set; }

        public IScore[] scores { get; internal set; } = new IScore[0];

        /// <summary>Loads the scores kept for this board's id.</summary>
        public void LoadScores(Action<bool> callback)
        {
            platform.LoadScores(this, callback);
        }
    }

    /// <summary>A score kept by the local platform: the best of its board, so rank 1.</summary>
    internal sealed class LocalScore : IScore
    {
        internal LocalScore(string leaderboardID, long value, string userID)
        {
            this.leaderboardID = leaderboardID;
            this.value = value;
            this.userID = userID;
        }

        public string leaderboardID { get; private set; }

        public long value { get; private set; }

        public string userID { get; private set; }

        public int rank
        {
            get { return 1; }
        }
    }
}
