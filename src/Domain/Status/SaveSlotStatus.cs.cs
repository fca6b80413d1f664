using Newtonsoft.Json;
using System;
using System.Xml.Serialization;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Common.Storage;
using UnityEngine;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// The slot data
    /// </summary>
    public class SaveSlotStatus
    {
		/// <summary>
		/// Gets or sets a value indicating whether this instance is a new slot.
		/// </summary>
		/// <value>
        /// <c>true</c> if this instance is a new slot; otherwise, <c>false</c>.
		/// </value>
        [XmlIgnore]
		[JsonIgnore]
		public bool IsNewSlot;

        /// <summary>
        /// Gets or sets the load time (used by ScreenPlaySaved)
        /// </summary>
        /// <value>
        /// The load time.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public DateTime LoadTime;

		/// <summary>
		/// Gets the slot information.
		/// </summary>
		/// <value>
		/// The slot information.
		/// </value>
		[JsonProperty("sd")]
		public string SlotId;

		/// <summary>
		/// The game mode
		/// </summary>
		[JsonProperty("gm")]
		public int GameMode;

		/// <summary>
		/// Indicates if is a downloaded quest or embedded quest
		/// </summary>
		[JsonProperty("idq")]
		public bool IsDownloadedQuest;

		/// <summary>
		/// The quest common information (for quest system)
		/// </summary>
		[JsonProperty("ccqq")]
		public QuestStatus QuestStatus;

        /// <summary>
        /// Constructor
        /// </summary>
        public SaveSlotStatus()
		{
			// A random id per new slot; loading from JSON overwrites it with the stored id.
			this.SlotId = Guid.NewGuid().ToString();
		}

        /// <summary>
        /// The preferences name prefix used to save player saved slots on browser
        /// </summary>
        public const string PREF_NAME_PREFIX = "aqss";

        /// <summary>
        /// The preferences filename extension
        /// </summary>
        public const string PREF_NAME_EXTENSION = ".xqqs";

        /// <summary>
        /// Deletes the specified slot info.
        /// </summary>
        /// <param name="slotInfo">The slot information.</param>
        /// <returns></returns>
        public static void Delete(SaveSlotInfo slotInfo)
        {
            // Saves live in the "aqsvs" storage folder under the file name from the slot info;
            // deleting a missing file does nothing.
            if (StorageEngine.FileExists("aqsvs", slotInfo.SlotFileName))
            {
                StorageEngine.DeleteFile("aqsvs", slotInfo.SlotFileName);
            }
        }

        /// <summary>
        /// Loads the specified slot information.
        /// </summary>
        /// <param name="slotInfo">The slot information.</param>
        /// <returns></returns>
        public static SaveSlotStatus Load(SaveSlotInfo slotInfo)
        {
            // Returns null when the slot file does not exist. Callers must still call
            // InitAfterLoad to rebuild the members that are not serialized.
            SaveSlotStatus result = null;

            if (StorageEngine.FileExists("aqsvs", slotInfo.SlotFileName))
            {
                string slotData = StorageEngine.ReadFile("aqsvs", slotInfo.SlotFileName);
                result = ObjectHelper<SaveSlotStatus>.JSonDeserialize(slotData);
            }

            return result;
        }

        /// <summary>
        /// Saves the specified slot information.
        /// </summary>
        /// <param name="slotInfo">The slot information.</param>
        public virtual void Save(SaveSlotInfo slotInfo)
        {
            try
            {
                // Save errors are logged and swallowed, so the caller is not told that the write
                // failed.
                var dataSerialized = ObjectHelper<SaveSlotStatus>.JSonSerialize(this);

                StorageEngine.WriteFile("aqsvs", slotInfo.SlotFileName, dataSerialized);
			}
            catch (Exception ex)
			{
				Debug.LogError("--> Error saving slot: " + ex);
			}
		}

        /// <summary>
        /// Initializes the after load.
        /// </summary>
        public void InitAfterLoad()
        {
            // Without a QuestStatus there is nothing to rebuild; the getters below then return
            // null.
            if (this.QuestStatus != null)
            {
                this.QuestStatus.InitAfterLoad();
            }
        }

        #region Retrieve Last Status Utils ...

        /// <summary>
        /// Gets the level status.
        /// </summary>
        /// <value>
        /// The level status.
        /// </value>
        [JsonIgnore]
        [XmlIgnore]
        public DungeonStatus LevelStatus
        {
            get
            {
                if (this.QuestStatus != null)
                {
                    return this.QuestStatus.PlayingDungeonStatus;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the level info.
        /// </summary>
        /// <value>
        /// The level info.
        /// </value>
        [JsonIgnore]
        [XmlIgnore]
        public EditorLevelInfo LevelInfo
        {
            get
            {
                if (this.QuestStatus != null)
                {
                    return this.QuestStatus.CurrentLevelInfo;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the quest information.
        /// </summary>
        /// <value>
        /// The quest information.
        /// </value>
        [JsonIgnore]
        [XmlIgnore]
        public EditorQuestInfo QuestInfo
        {
            get
            {
                if (this.QuestStatus != null)
                {
                    if (this.QuestStatus.Quest != null)
                    {
                        // Null when the slot is for a downloaded quest whose QuestInfo was not
                        // filled in, even if QuestStatus is set.
                        return this.QuestStatus.Quest.QuestInfo;
                    }
                }

                return null;
            }
        }

        #endregion
    }
}
