/*
 * Keeps the best score reached on each leaderboard on the device, stored as JSON in the "settings"
 * folder through StorageEngine. Load builds the object from that file, and ReportScore updates one
 * entry and immediately writes the whole list back with Save, so there is no separate flush step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Common.Storage;

namespace Zenvodor.XQuest1.Engine.Leaderboards
{
    public class LeaderboardsLocal
    {
        private const string PREF_FOLDER = "settings";
        private const string PREF_NAME = "xlocscrs";

        public List<LeaderboardsLocalScore> Scores;

        public LeaderboardsLocal()
        {
            Scores = new List<LeaderboardsLocalScore>();
        }

        #region Load & Save

        /// <summary>
        /// Load the local leaderboards, if they exist, or return a new instance.
        /// </summary>        
        public static LeaderboardsLocal Load()
        {
            // Starts from an empty instance, so a missing file, a read or parse error, or a null
            // deserialization result all give an empty score list rather than null.
            LeaderboardsLocal leaderboardsLocal = new LeaderboardsLocal();

            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    string questInfo = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    leaderboardsLocal = ObjectHelper<LeaderboardsLocal>.JSonDeserialize(questInfo);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Leader Load Error: " + e);
            }

            // if we have no info, return a new instance
            if (leaderboardsLocal == null)
            {
                leaderboardsLocal = new LeaderboardsLocal();
            }

            return leaderboardsLocal;
        }

        /// <summary>
        /// Save the current instance of leaderboards local
        /// </summary>
        public void Save()
        {
            try
            {
                // Serializes the whole object, so every entry is rewritten on each save; failures
                // are only logged.
                string xmlStr = ObjectHelper<LeaderboardsLocal>.JSonSerialize(this);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, xmlStr);
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Leader Save Error: " + e);
            }
        }

        #endregion

        #region Manage score

        public void ReportScore(string leaderboardId, long value)
        {
            try
            {
                // if the list has not been instantiate, create a new one
                if(Scores == null)
                {
                    Scores = new List<LeaderboardsLocalScore>();
                }

                // search leaderboardid on this list
                LeaderboardsLocalScore currentLeaderScore = Scores.Where(x => x.LeaderboardId == leaderboardId).FirstOrDefault();

                // Only a value at least equal to the stored one replaces it. With 120 stored,
                // reporting 100 changes nothing, and reporting 120 only refreshes the time.
                if (currentLeaderScore != null)
                {
                    if (value >= currentLeaderScore.ScoreValue)
                    {
                        currentLeaderScore.ScoreValue = value;
                        currentLeaderScore.ScoreTime = DateTime.Now;
                    }
                }
                else
                {
                    // A leaderboard seen for the first time gets an entry whatever its value, even
                    // zero or negative.
                    currentLeaderScore = new LeaderboardsLocalScore();
                    currentLeaderScore.LeaderboardId = leaderboardId;
                    currentLeaderScore.ScoreValue = value;
                    currentLeaderScore.ScoreTime = DateTime.Now;

                    Scores.Add(currentLeaderScore);
                }

                // Saves even when nothing changed; a failed save is logged by Save itself, and the
                // in-memory score stays updated.
                Save();
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Error: " + e);
            }
        }

        #endregion
    }

    /// <summary>
    /// One entry per leaderboard ID; ScoreTime is local time taken from DateTime.Now.
    /// </summary>
    public class LeaderboardsLocalScore
    {
        public string LeaderboardId { get; set; }
        public long ScoreValue { get; set; }
        public DateTime ScoreTime { get; set; }
    }
}
