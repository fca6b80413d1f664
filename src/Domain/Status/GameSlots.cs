using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// The index of the saved games (one SaveSlotInfo per slot), stored as JSON under
    /// settings/xqslots; each slot's own data is in aqsvs/&lt;SlotFileName&gt; (SaveSlotStatus).
    /// </summary>
    public class GameSlots
    {
        private const string PREF_FOLDER = "settings";
        private const string PREF_NAME = "xqslots";

        /// <summary>
        /// The saved slots.
        /// </summary>
        public List<SaveSlotInfo> SavedSlotsInfos;

        /// <summary>
        /// Constructor: no saved slot.
        /// </summary>
        public GameSlots()
        {
            this.SavedSlotsInfos = new List<SaveSlotInfo>();
        }

        /// <summary>
        /// The slot with this id, or null.
        /// </summary>
        public SaveSlotInfo GetSlotById(string slotId)
        {
            return this.SavedSlotsInfos.FirstOrDefault(x => x.SlotId == slotId);
        }

        /// <summary>
        /// Removes the slot from the index, deletes its file and saves the index; an unknown id
        /// does nothing.
        /// </summary>
        public void DeleteSlotById(string slotId)
        {
            SaveSlotInfo slotInfo = this.GetSlotById(slotId);
            if (slotInfo != null)
            {
                this.SavedSlotsInfos.Remove(slotInfo);
                SaveSlotStatus.Delete(slotInfo);
                this.Save();
            }
        }

        /// <summary>
        /// Loads the index, or returns an empty one when the file is missing or unreadable.
        /// </summary>
        public static GameSlots Load()
        {
            return ObjectHelper<GameSlots>.LoadFile(PREF_FOLDER, PREF_NAME) ?? new GameSlots();
        }

        /// <summary>
        /// Saves the index; a failed write is only logged.
        /// </summary>
        public void Save()
        {
            ObjectHelper<GameSlots>.SaveFile(PREF_FOLDER, PREF_NAME, this);
        }
    }
}
