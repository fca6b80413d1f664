using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Common;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Domain.QuestSystem
{
    /// <summary>
    /// Quest system quest
    /// </summary>
    public class QuestSystemQuest
    {
        // ============ VARIABLES ==========================
        public string FileName;
        /// <summary>
        /// The fields without [JsonIgnore] are persisted; DownloadedQuest and QuestInfo must be set
        /// again after loading.
        /// </summary>
        public XQConsts.QuestTypes QuestType;
        public bool IsDownloaded;
        [XmlIgnore]
        [JsonIgnore]
        public DownloadedQuest DownloadedQuest;
        [XmlIgnore]
        [JsonIgnore]
        public EditorQuestInfo QuestInfo;

        public bool IsCompleted;
        public Status.CompletedQuestStatus CompletedStatus;

        public int CompletedCount;
        public bool HasLeaderboard;

        // ====================================================
        /// <summary>
        /// Gets the quest title.
        /// </summary>
        /// <value>
        /// The quest title.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public string QuestTitle
        {
            get
            {
                // Exactly one source is used, picked by IsDownloaded: DownloadedQuest when true,
                // QuestInfo otherwise. The chosen one must be non-null, or this getter throws.
                if (this.IsDownloaded)
                {
                    return this.DownloadedQuest.QuestTitle;
                }
                else
                {
                    EditorQuestTranslatedData qTranslated = this.QuestInfo.GetCurrentTranslatedData();

                    // Placeholder title when the quest has no translations at all.
                    return (qTranslated == null) ? "???" : qTranslated.Title;
                }
            }
        }

        /// <summary>
        /// Gets the quest levels count.
        /// </summary>
        /// <value>
        /// The quest levels count.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public int QuestLevelsCount
        {
            get
            {
                if (this.IsDownloaded)
                {
                    return this.DownloadedQuest.QuestLevelsCount;
                }
                else
                {
                    // The level count comes from the file-name list, not from Levels, which is not
                    // serialized and may be empty.
                    return (this.QuestInfo.LevelsFileNames == null) ? 0 : this.QuestInfo.LevelsFileNames.Count;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is levels automatic generated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is levels automatic generated; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public bool IsLevelsAutoGen
        {
            get
            {
                if (this.IsDownloaded)
                {
                    return this.DownloadedQuest.IsLevelsAutoGen;
                }
                else
                {
                    return this.QuestInfo.IsLevelsAutogen;
                }
            }
        }

        /// <summary>
        /// Gets the supported cultures.
        /// </summary>
        /// <value>
        /// The supported cultures.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public string QuestSupportedCultures
        {
            get
            {
                if (this.IsDownloaded)
                {
                    return this.DownloadedQuest.QuestSupportedCultures;
                }
                else
                {
                    // Builds a comma-separated list, e.g. "en,fr,de"; a null CultureId adds an
                    // empty entry, as in "en,,de".
                    StringBuilder sb = new StringBuilder();

                    if (this.QuestInfo.TranslatedItems != null)
                    {
                        foreach (var tItem in this.QuestInfo.TranslatedItems)
                        {
                            sb.Append(tItem.CultureId + ",");
                        }
                    }

                    if (sb.Length > 0)
                    {
                        // Drops the trailing comma; with no translations the result is an empty
                        // string.
                        sb.Length -= 1;
                    }

                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Identity is FileName alone; two null file names compare equal.
            return (obj != null) && (obj is QuestSystemQuest) && (this.FileName == ((QuestSystemQuest)obj).FileName);
        }
    }
}
