using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Domain.Quest
{
    /// <summary>
    /// Quest info for editor
    /// </summary>
    public class EditorQuestInfo
    {
        /// <summary>
        /// Constructor. Initialize items/levels lists
        /// </summary>
        public EditorQuestInfo()
        {
            // A fresh random id per instance; a deserialized quest keeps its id only because the
            // stored value overwrites this one afterwards.
            this.QuestId = Guid.NewGuid().ToString();
            // Lists start empty so lookups such as GetCurrentTranslatedData can iterate without
            // null checks.
            this.TranslatedItems = new List<EditorQuestTranslatedData>();
            // Levels is ignored by both serializers, so after loading it holds only what is added
            // at run time.
            this.Levels = new List<EditorLevelInfo>();
            this.LevelsFileNames = new List<string>();
        }

        /// <summary>
        /// The File name of quest (used to save)
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Quest ID
        /// </summary>
        public string QuestId { get; set; }

        /// <summary>
        /// The game version at which the quest was created
        /// </summary>
        public int GameVersion { get; set; }

        /// <summary>
        /// The suggested minimum hero team size
        /// </summary>
        public int SuggestedTeamSize { get; set; }

        /// <summary>
        /// Quest author (used to identify user login)
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Indicate if all levels was auto-generated (not designed by quest author)
        /// </summary>
        public bool IsLevelsAutogen { get; set; }

        /// <summary>
        /// Indicate if the quest is for paid users only (requires in-app purchase of full game at Google Play)
        /// </summary>
        public bool IsPaidAppOnly { get; set; }

        // ============ Additional data ======================

        /// <summary>
        /// The current version number
        /// </summary>
        public int CurrentVersionNumber { get; set; }

        /// <summary>
		/// The current version date
        /// </summary>
        public DateTime CurrentVersionDate { get; set; }

        /// <summary>
        /// Indicate if the quest was verified by the developer team
        /// </summary>
        public bool IsZenvodorVerified { get; set; }

        /// <summary>
        /// Indicate if the quest was featured by the developer team
        /// </summary>
        public bool IsZenvodorFeatured { get; set; }

        /// <summary>
        /// Indicate is the last version is published for test
        /// </summary>
        public bool IsPublishedTest { get; set; }

        /// <summary>
        /// Indicate is the last version is published for release
        /// </summary>
        public bool IsPublishedRelease { get; set; }

        // ============ PublishDates ==========================

        /// <summary>
		/// The date of latest publication for test
        /// </summary>
        public DateTime PubTestDate { get; set; }

        /// <summary>
        /// The version number of latest publication for test
        /// </summary>
        public int PubTestVersionNumber { get; set; }

        /// <summary>
        /// The version date of latest publication for test
        /// </summary>
        public DateTime PubTestVersionDate { get; set; }

        /// <summary>
		/// The date of latest publication for release
        /// </summary>
        public DateTime PubReleaseDate { get; set; }

        /// <summary>
        /// The version number of latest publication for release
        /// </summary>
        public int PubReleaseVersionNumber { get; set; }

        /// <summary>
        /// The version date of latest publication for release
        /// </summary>
        public DateTime PubReleaseVersionDate { get; set; }


        // ======================================================
        /// <summary>
        /// Gets or sets the translated data list.
        /// </summary>
        /// <value>
        /// The translated data list.
        /// </value>
        public List<EditorQuestTranslatedData> TranslatedItems { get; set; }

        /// <summary>
        /// List of levels file names to load/parse in order. The first dungeon is 1 (idx 0)
        /// (used for quest editor to save in preferences order)
        /// </summary>
        /// <value>
        /// The levels file names.
        /// </value>
        public List<string> LevelsFileNames { get; set; }

        /// <summary>
        /// Gets or sets the levels list.
        /// </summary>
        /// <value>
        /// The levels list.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public List<EditorLevelInfo> Levels { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(Object obj)
        {
            // Identity is QuestId alone; two infos with the same id but different texts or
            // versions compare equal, and GetHashCode follows it.
            return (obj != null) && (obj is EditorQuestInfo) && (((EditorQuestInfo)obj).QuestId == this.QuestId);
        }

        public override int GetHashCode()
        {
            return QuestId == null ? 0 : QuestId.GetHashCode();
        }

        /// <summary>
        /// Gets the current translated data.
        /// </summary>
        /// <returns></returns>
        public EditorQuestTranslatedData GetCurrentTranslatedData()
        {
            // Lookup order is exact current language, then any culture starting with "en", then
            // the first entry, then null when the list is empty.
            string currentLang = XQHelper.GetCurrentLanguage();

            // Get current language first
            foreach (var transItem in this.TranslatedItems)
            {
                // Exact, case-sensitive match; "fr-FR" does not match "fr".
                if (transItem.CultureId == currentLang)
                {
                    return transItem;
                }
            }

            // Get english version
            foreach (var transItem in this.TranslatedItems)
            {
                // Null culture ids are skipped here; the match is case-insensitive, so "EN-us" and
                // "en" both count, and the first one in list order wins.
                if ((transItem.CultureId != null) && transItem.CultureId.ToLower().StartsWith("en"))
                {
                    return transItem;
                }
            }

            // Get first translated version
            return (this.TranslatedItems.Count > 0) ? this.TranslatedItems[0] : null;
        }
    }
}
