using Newtonsoft.Json;
using System;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// Completed Dungeon (Level) status
    /// </summary>
    public class CompletedDungeonStatus
    {
		/// <summary>
		/// The level number
		/// </summary>
        [JsonProperty("ywlb")]
        public int LevelNumber;

        /// <summary>
		/// The total gold found in level
        /// </summary>
        [JsonProperty("ywlfgd")]
        public int LevelGold;

        /// <summary>
        /// Number of times saved the dungeon
        /// </summary>
        [JsonProperty("ywssc")]
        public int SavesCount;
            
        /// <summary>
        /// The current completed date
        /// </summary>
        [JsonProperty("ywccddt")]
        public DateTime CompletedDate;

        /// <summary>
        /// Constructor
        /// </summary>
        public CompletedDungeonStatus()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompletedDungeonStatus" /> class.
        /// </summary>
        /// <param name="dungeonStatus">The dungeon status.</param>
        public CompletedDungeonStatus(Status.DungeonStatus dungeonStatus)
        {
            // Takes a snapshot at completion; later changes to the dungeon status are not
            // reflected.
            this.LevelNumber = dungeonStatus.LevelNumber;
            // ResultBonusGold is not serialized, so it must be set during the current session
            // before this is built; after a reload it is 0.
            this.LevelGold = dungeonStatus.ResultBonusGold;
            this.SavesCount = dungeonStatus.SavesCount;
            // Local time, not UTC, so dates from devices in different time zones do not compare
            // directly.
            this.CompletedDate = DateTime.Now;
        }
    }
}
