using Newtonsoft.Json;
using System;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// Holds saved slot informations (to show in Game Load Screen)
    /// </summary>
    public class SaveSlotInfo
    {
		/// <summary>
        /// The quest fs slot identifier.
		/// </summary>
        [JsonProperty("ssid")]
        public string SlotId;

        /// <summary>
        /// The quest fs title.
        /// </summary>
        [JsonProperty("ssqtt")]
        public string QuestTitle;

        /// <summary>
        /// The quest fs level title.
        /// </summary>
        [JsonProperty("ssltt")]
		public string LevelTitle;
		
		/// <summary>
        /// The quest fs quest dungeon number.
		/// </summary>
        [JsonProperty("xdnn")]
        public int DungeonNumber;

        /// <summary>
        /// The quest fs quest total dungeons.
		/// </summary>
        [JsonProperty("xdnt")]
        public int TotalDungeons;

        /// <summary>
        /// The quest fs slot file name.
		/// </summary>
        [JsonProperty("ssfn")]
        public string SlotFileName;

        /// <summary>
        /// Gets or sets the quest file name (used only to load thumbnail without QuestInfo)
        /// </summary>
        /// <value>
        /// The quest file name.
        /// </value>
        [JsonProperty("ssoid")]
        public string QuestFileName;

        /// <summary>
        /// Indicates if is a downloaded quest or embedded quest
        /// </summary>
        [JsonProperty("ssisdx")]
        public bool IsDownloadedQuest;

        /// <summary>
        /// Gets a value indicating whether [is playing dungeon].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is playing dungeon]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty("ssipd")]
        public bool IsPlayingDungeon;

		/// <summary>
		/// Gets or sets the game mode.
		/// </summary>
		/// <value>
		/// The game mode.
		/// </value>
		[JsonProperty("ssfgm")]
		public int GameMode;

		/// <summary>
		/// Gets or sets the save time.
		/// </summary>
		/// <value>
		/// The save time.
		/// </value>
		[JsonProperty("ssst")]
		public DateTime SaveTime;

		/// <summary>
		/// Gets or sets the total play time. (game duration in ticks)
		/// </summary>
		/// <value>
		/// The total play ticks.
		/// </value>
		[JsonProperty("sstptt")]
		public long TotalPlayTimeTicks;
    }
}
