using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// Completed Quest status
    /// </summary>
    public class CompletedQuestStatus
    {
		/// <summary>
		/// The quest system file name
		/// </summary>
        [JsonProperty("ewsfn")]
        public string QuestSystemFileName;

		/// <summary>
		/// The quest type
		/// </summary>
        [JsonProperty("ewsqt")]
        public XQConsts.QuestTypes QuestType;

		/// <summary>
		/// The quest info id
		/// </summary>
        [JsonProperty("ewsqid")]
        public string QuestInfoId;

		/// <summary>
		/// The current completed date
		/// </summary>
        [JsonProperty("ewsdttm")]
        public DateTime CompletedDate;

		/// <summary>
		/// The list of <see cref="CompletedDungeonStatus" /> items
		/// </summary>
        [JsonProperty("ewscdddm")]
        public List<CompletedDungeonStatus> CompletedDungeons;

        /// <summary>
        /// Constructor
        /// </summary>
        public CompletedQuestStatus()
        {
            // Default constructor used by the JSON deserializer; if the saved JSON has a null
            // list, that null replaces this empty one.
            this.CompletedDungeons = new List<CompletedDungeonStatus>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompletedQuestStatus" /> class.
        /// </summary>
        /// <param name="questStatus">The quest status.</param>
        public CompletedQuestStatus(Status.QuestStatus questStatus)
        {
            this.QuestSystemFileName = questStatus.QuestSystemFileName;
            // Requires questStatus.Quest and its QuestInfo to be set (after InitAfterLoad); for a
            // downloaded quest QuestInfo may be absent, and this line then throws.
            this.QuestType = questStatus.Quest.QuestType;
            this.QuestInfoId = questStatus.Quest.QuestInfo.QuestId;
            this.CompletedDate = DateTime.Now;
            this.CompletedDungeons = new List<CompletedDungeonStatus>();
            // Copies the references into a new list: adding later does not affect the source list,
            // but the entries are shared objects.
            this.CompletedDungeons.AddRange(questStatus.CompletedDungeonStatuses);
        }
    }
}
