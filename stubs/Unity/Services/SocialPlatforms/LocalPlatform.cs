// Stand-in for Unity's local social platform (UnityEngine.SocialPlatforms.Local) and its user, leaderboard and
// score objects: the user of this machine signs in, scores reported in this run are kept in memory and loaded back
// with ranks, best first (one best score per user).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The local social platform: one user, scores kept in memory for this run.</summary>
    internal sealed class LocalPlatform : ISocialPlatform
    {
        private readonly LocalUser user;
        private readonly List<LocalScore> reported = new List<LocalScore>();

        internal LocalPlatform()
        {
            user = new LocalUser();
        }

        /// <summary>The user of this machine.</summary>
        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>Keeps the score for the signed-in user; fails when nobody is signed in or the board has no id.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                reported.Add(new LocalScore(board, score, user.id, DateTime.Now, 0));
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

        /// <summary>Creates a leaderboard of this platform (all users, all time, ranks 1-10).</summary>
        public ILeaderboard CreateLeaderboard()
        {
            return new LocalLeaderboard(this);
        }

        /// <summary>Returns the profiles of the known users among the ids (only the signed-in local user is known).</summary>
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            var found = new List<IUserProfile>();
            if (userIDs != null && user.authenticated)
            {
                foreach (string id in userIDs)
                {
                    if (id == user.id)
                    {
                        found.Add(user);
                    }
                }
            }
            if (callback != null)
            {
                callback(found.ToArray());
            }
        }

        /// <summary>There is no achievements UI here; logs the request.</summary>
        public void ShowAchievementsUI()
        {
            ServicesLog.Write("Social", "ShowAchievementsUI: the local platform has no achievements UI");
        }

        /// <summary>Loads the kept scores of the board's id into it, ranked best first.</summary>
        internal void LoadScores(LocalLeaderboard board, Action<bool> callback)
        {
            if (!user.authenticated || string.IsNullOrEmpty(board.id))
            {
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            DateTime since = DateTime.MinValue;
            if (board.timeScope == TimeScope.Today)
            {
                since = DateTime.Now.AddDays(-1);
            }
            else if (board.timeScope == TimeScope.Week)
            {
                since = DateTime.Now.AddDays(-7);
            }

            // The local user has no friends here, so FriendsOnly leaves the user's own scores.
            var best = reported
                .Where(s => s.leaderboardID == board.id && s.date >= since)
                .Where(s => board.userScope == UserScope.GlobalUsers || s.userID == user.id)
                .GroupBy(s => s.userID)
                .Select(g => g.OrderByDescending(s => s.value).ThenBy(s => s.date).First())
                .OrderByDescending(s => s.value).ThenBy(s => s.date)
                .ToList();

            var ranked = new List<LocalScore>();
            for (int i = 0; i < best.Count; i++)
            {
                ranked.Add(new LocalScore(best[i].leaderboardID, best[i].value, best[i].userID, best[i].date, i + 1));
            }

            int from = Math.Max(1, board.range.from);
            int count = Math.Max(0, board.range.count);
            board.SetLoaded(
                ranked.Skip(from - 1).Take(count).ToArray<IScore>(),
                ranked.FirstOrDefault(s => s.userID == user.id));

            if (callback != null)
            {
                callback(true);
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
            userScope = UserScope.GlobalUsers;
            timeScope = TimeScope.AllTime;
            range = new Range(1, 10);
            scores = new IScore[0];
        }

        public string id { get; set; }

        public UserScope userScope { get; set; }

        public Range range { get; set; }

        public TimeScope timeScope { get; set; }

        public IScore localUserScore { get; private set; }

        public IScore[] scores { get; private set; }

        /// <summary>Loads the scores kept for this board's id.</summary>
        public void LoadScores(Action<bool> callback)
        {
            platform.LoadScores(this, callback);
        }

        internal void SetLoaded(IScore[] loaded, IScore local)
        {
            scores = loaded;
            localUserScore = local;
        }
    }

    /// <summary>A score kept by the local platform.</summary>
    internal sealed class LocalScore : IScore
    {
        internal LocalScore(string leaderboardID, long value, string userID, DateTime date, int rank)
        {
            this.leaderboardID = leaderboardID;
            this.value = value;
            this.userID = userID;
            this.date = date;
            this.rank = rank;
        }

        public string leaderboardID { get; private set; }

        public long value { get; private set; }

        public string userID { get; private set; }

        public int rank { get; private set; }

        /// <summary>When the score was reported.</summary>
        internal DateTime date { get; private set; }
    }
}
