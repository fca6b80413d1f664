using System.Collections.Generic;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// The record of completed quests, one entry per completion in the order they happened,
    /// stored as JSON under settings/xqgamestatus. The quest list reads it back for each quest's
    /// IsCompleted, CompletedCount and CompletedStatus.
    /// </summary>
    public class GameStatus
    {
        private const string PREF_FOLDER = "settings";
        private const string PREF_NAME = "xqgamestatus";

        /// <summary>
        /// Every quest completion, oldest first.
        /// </summary>
        public List<CompletedQuestStatus> CompletedQuests;

        /// <summary>
        /// Constructor: no quest completed.
        /// </summary>
        public GameStatus()
        {
            this.CompletedQuests = new List<CompletedQuestStatus>();
        }

        /// <summary>
        /// Adds a quest completion to the record and saves.
        /// </summary>
        public void StoreQuestCompletedStatus(CompletedQuestStatus completedStatus)
        {
            this.CompletedQuests.Add(completedStatus);
            this.Save();
        }

        /// <summary>
        /// Loads the record, or returns an empty one when the file is missing or unreadable.
        /// </summary>
        public static GameStatus Load()
        {
            return ObjectHelper<GameStatus>.LoadFile(PREF_FOLDER, PREF_NAME) ?? new GameStatus();
        }

        /// <summary>
        /// Saves the record; a failed write is only logged.
        /// </summary>
        private void Save()
        {
            ObjectHelper<GameStatus>.SaveFile(PREF_FOLDER, PREF_NAME, this);
        }
    }
}
