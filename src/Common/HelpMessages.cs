using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// The help codes ("gamestart", "quests", ...) whose help pages were already shown, stored as
    /// JSON under settings/xqhelpmsgs.
    /// </summary>
    public class HelpMessages
    {
        private const string PREF_FOLDER = "settings";
        private const string PREF_NAME = "xqhelpmsgs";

        /// <summary>
        /// The codes already shown.
        /// </summary>
        [JsonProperty]
        private List<string> shownCodes;

        /// <summary>
        /// Constructor: nothing shown yet.
        /// </summary>
        public HelpMessages()
        {
            this.shownCodes = new List<string>();
        }

        /// <summary>
        /// True when the help of this code was already shown.
        /// </summary>
        public bool IsMessageShown(string code)
        {
            return this.shownCodes.Contains(code);
        }

        /// <summary>
        /// Records the code as shown and saves.
        /// </summary>
        public void SetMessageShown(string code)
        {
            if (!this.shownCodes.Contains(code))
            {
                this.shownCodes.Add(code);
                this.Save();
            }
        }

        /// <summary>
        /// Forgets every shown code, so all help shows again, and saves.
        /// </summary>
        public void Clear()
        {
            this.shownCodes.Clear();
            this.Save();
        }

        /// <summary>
        /// Loads the shown codes, or returns an empty record when the file is missing or
        /// unreadable.
        /// </summary>
        public static HelpMessages Load()
        {
            return ObjectHelper<HelpMessages>.LoadFile(PREF_FOLDER, PREF_NAME) ?? new HelpMessages();
        }

        /// <summary>
        /// Saves the shown codes; a failed write is only logged.
        /// </summary>
        private void Save()
        {
            ObjectHelper<HelpMessages>.SaveFile(PREF_FOLDER, PREF_NAME, this);
        }
    }
}
