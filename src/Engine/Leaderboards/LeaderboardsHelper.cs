/*
 * Maps quests to leaderboard IDs and reports scores both to the on-device best-score store and to
 * the platform leaderboard through Unity's Social API. Showing a board goes through Google Play
 * Games.
 */
using System;
using Zenvodor.XQuest1.Common;
using GooglePlayGames;
using UnityEngine;
using Zenvodor.XQuest1.Domain.QuestSystem;

namespace Zenvodor.XQuest1.Engine.Leaderboards
{
    public class LeaderboardsHelper
    {
        /// <summary>
        /// FileName must match exactly, including case; any other quest gets null.
        /// </summary>
        public static string GetLeaderboardId(QuestSystemQuest quest)
        {
            if (quest.FileName == "Aworldindanger")
                return LeaderboardsConsts.LeaderboardIds.AWorldInDanger;
            if (quest.FileName == "Latorreoscura")
                return LeaderboardsConsts.LeaderboardIds.TheDarkTower;
            if (quest.FileName == "TheArena")
                return LeaderboardsConsts.LeaderboardIds.TheArena;
            if (quest.FileName == "TheLostRune")
                return LeaderboardsConsts.LeaderboardIds.TheLostRune;
            if (quest.FileName == "TheLostTreasure")
                return LeaderboardsConsts.LeaderboardIds.TheLostTreasure;

            return null;
        }

        public static void ShowLeaderboard(string leaderboardId)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
        }

        public static void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            // Report to Local leaderboards
            try
            {
                XQContext.LeaderboardsLocalScores.ReportScore(leaderboardId, score);
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Error reporting local score: " + e);
            }

            // report to Google leaderboards
            Social.ReportScore(score, leaderboardId, callback);
        }
    }
}
