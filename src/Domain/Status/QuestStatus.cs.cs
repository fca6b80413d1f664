using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Online;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// Game status while playing, for quest system.
    /// </summary>
    public class QuestStatus
    {
		/// <summary>
		/// The current quest system file name
		/// </summary>
		[JsonProperty("qqsfn")]
		public string QuestSystemFileName;

		/// <summary>
		/// Indicates if is a downloaded quest or embedded quest
		/// </summary>
		[JsonProperty("qioq")]
		public bool IsDownloadedQuest;

		/// <summary>
		/// The player current gold
		/// </summary>
		[JsonProperty("qppg")]
		public int PlayerGold;

        /// <summary>
        /// Completed dungeons stats list
        /// </summary>
        [JsonProperty("qccds")]
        public List<CompletedDungeonStatus> CompletedDungeonStatuses;

		/// <summary>
		/// The last completed dungeon number (starting with 0)
		/// </summary>
		[JsonProperty("qcld")]
		public int LastCompletedDungeonNumber;

		/// <summary>
		/// The heroes list 
		/// </summary>
		[JsonProperty("qhs")]
		public List<Hero> Heroes;

		/// <summary>
		/// The equipments
		/// </summary>
		[JsonProperty("qees")]
		public List<GameCardEquipment> Equipments;

		/// <summary>
		/// The current dungeon status to restore/save
		/// (Only used for Quest System - Story Mode)
		/// </summary>
		[JsonProperty("qpddss")]
		public DungeonStatus PlayingDungeonStatus;

        /// <summary>
        /// The current player session stats
        /// </summary>
		[JsonProperty("qstts")]
		public QuestStats Stats;

		/// <summary>
		/// Gets or sets the dungeon info.
		/// </summary>
		/// <value>
        /// The dungeon info.
        /// </value>
        [XmlIgnore]
		[JsonIgnore]
		public QuestSystemQuest Quest;

		/// <summary>
        /// Gets or sets the current level info.
		/// </summary>
		/// <value>
		/// The current level info.
		/// </value>
		[JsonIgnore]
		[XmlIgnore]
		public EditorLevelInfo CurrentLevelInfo;

		/// <summary>
		/// Constructor
		/// </summary>
		public QuestStatus()
		{
            // The short JsonProperty names are the stored keys; renaming one makes older saves
            // load that field as its default.
            this.CompletedDungeonStatuses = new List<CompletedDungeonStatus>();
			this.Heroes = new List<Hero>();
			this.Equipments = new List<GameCardEquipment>();
            this.Stats = new QuestStats();
		}

        /// <summary>
        /// Gets the next dungeon number (the one after the last completed dungeon).
        /// </summary>
        /// <returns></returns>
        public int GetNextDungeonNumber()
        {
            // LastCompletedDungeonNumber starts at 0, so with a value of 0 this returns 1, e.g.
            // "level1".
            int nextDungeonNum = this.LastCompletedDungeonNumber + 1;

            return nextDungeonNum;
		}

        /// <summary>
        /// Initializes the after load.
        /// </summary>
        public void InitAfterLoad()
		{
			if (this.IsDownloadedQuest)
			{
				// The quest must be resolved before loading the level, because the level file path
				// uses Quest.FileName.
				this.Quest = PCContext.GetQuestSystemQuest(this.QuestSystemFileName);
				this.CurrentLevelInfo = PCContext.OpenLevelFile(this.Quest.FileName, this.GetNextDungeonNumber());
			}
			else
			{
				this.Quest = QuestsHelper.GetEmbeddedQuestInfo(this.QuestSystemFileName);
				// Embedded level resources are named by the file name without spaces plus "level"
				// and the next dungeon number, e.g. "My Quest" with next 3 loads "MyQuest",
				// "level3".
				this.CurrentLevelInfo = LevelHelper.LoadLevel(this.QuestSystemFileName.Replace(" ", string.Empty), "level" + this.GetNextDungeonNumber());
			}

            // Null checks run after the quest lookup, so a failed lookup above throws before
            // collections are repaired.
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

            foreach (var hero in this.Heroes)
            {
                hero.Init();
            }

            foreach (var equip in this.Equipments)
            {
                equip.Init();
            }

            // The nested dungeon is only present while a dungeon is being played, so it is
            // initialized only when saved.
            if (this.PlayingDungeonStatus != null)
            {
                this.PlayingDungeonStatus.InitAfterLoad();
            }
        }
	}
}
