using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// Game status for current dungeon while playing
    /// </summary>
	public class DungeonStatus
	{
		/// <summary>
		/// The level number
		/// </summary>
		[JsonProperty("dwln")]
		public int LevelNumber;

		/// <summary>
		/// Indicates if current dungeon is completed
		/// </summary>
		[JsonProperty("dwic")]
		public bool IsCompleted;

		/// <summary>
		/// The current player gold
		/// </summary>
		[JsonProperty("dwppdgg")]
		public int PlayerGold;

		/// <summary>
		/// The level status
		/// </summary>
		[JsonProperty("dwllv")]
		public LevelState Level;

		/// <summary>
		/// The current game status
		/// </summary>
		[JsonProperty("dwgmgs")]
		public XQConsts.GameStatuses GameStatus;

        /// <summary>
        /// Number of times saved the dungeon
        /// </summary>
        [JsonProperty("dwscc")]
        public int SavesCount;

		/// <summary>
		/// The list of heroes
		/// </summary>
		[JsonProperty("dwhs")]
		public List<Hero> Heroes;

		/// <summary>
		/// The list of equipments (from heroes/enemies) for player
		/// </summary>
		[JsonProperty("dwwees")]
		public List<GameCardEquipment> Equipments;

        /// <summary>
        /// The current player session stats
        /// </summary>
        [JsonProperty("dwsttts")]
        public QuestStats Stats;

        /// <summary>
        /// Temporary property while playing the dungeon (consumed on ResultsScreen)
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public int ResultBonusGold;

		/// <summary>
		/// Constructor
        /// </summary>
        public DungeonStatus()
		{
			// The JSON deserializer may replace these with null, so InitAfterLoad repeats the null
			// checks.
			this.Heroes = new List<Hero>();
            this.Equipments = new List<GameCardEquipment>();
            this.Stats = new QuestStats();
		}

        /// <summary>
        /// Initializes the after load.
        /// </summary>
        public void InitAfterLoad()
        {
            // Restores empty collections if the saved JSON held nulls, so the loops below and
            // later callers can iterate safely.
            if (this.Heroes == null)
            {
                this.Heroes = new List<Hero>();
            }

            if (this.Equipments == null)
            {
                this.Equipments = new List<GameCardEquipment>();
            }

            if (this.Stats == null)
            {
                this.Stats = new QuestStats();
            }

            // Hero and equipment runtime state is rebuilt after the null guards above; an empty
            // list simply skips this step.
            foreach (var hero in this.Heroes)
            {
                hero.Init();
            }

            foreach (var equip in this.Equipments)
            {
                equip.Init();
            }
        }
    }
}
