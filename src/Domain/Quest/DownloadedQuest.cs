using System;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Online;
using Zenvodor.XQuest1.Online.Entity;

namespace Zenvodor.XQuest1.Domain.Quest
{
    /// <summary>
    /// A quest of the online list, and once downloaded an entry of the downloaded-quests index
    /// (PCContext.Quests). Two entries are the same quest when their QuestId is.
    /// </summary>
    public class DownloadedQuest
    {
        /// <summary>
        /// The online quest id.
        /// </summary>
        public string QuestId;

        /// <summary>
        /// The name of the downloaded file, "DL_&lt;QuestId&gt;.xqs".
        /// </summary>
        public string QuestFileName;

        /// <summary>
        /// The quest title.
        /// </summary>
        public string QuestTitle;

        /// <summary>
        /// The author's name.
        /// </summary>
        public string QuestAuthor;

        /// <summary>
        /// The languages of the quest texts, comma separated (e.g. "en,it").
        /// </summary>
        public string QuestSupportedCultures;

        /// <summary>
        /// The number of dungeons.
        /// </summary>
        public int QuestLevelsCount;

        /// <summary>
        /// The version number published online.
        /// </summary>
        public int QuestVersion;

        /// <summary>
        /// The date of that version, as sent by the server.
        /// </summary>
        public string QuestVersionDate;

        /// <summary>
        /// The average rating.
        /// </summary>
        public double RatingsAvgValue;

        /// <summary>
        /// The dungeons are generated at play time.
        /// </summary>
        public bool IsLevelsAutoGen;

        /// <summary>
        /// The version is published for test only.
        /// </summary>
        public bool IsTestVersion;

        /// <summary>
        /// A quest of the game's own team.
        /// </summary>
        public bool IsZenvodorQuest;

        /// <summary>
        /// A featured quest.
        /// </summary>
        public bool IsZenvodorFeatured;

        /// <summary>
        /// The quest file is on the device.
        /// </summary>
        public bool IsDownloaded;

        /// <summary>
        /// When the quest was downloaded.
        /// </summary>
        public DateTime DownloadDate;

        /// <summary>
        /// Constructor used when reading the downloaded-quests index.
        /// </summary>
        public DownloadedQuest()
        {
        }

        /// <summary>
        /// Builds the entry from an online list result.
        /// </summary>
        public DownloadedQuest(ListLevelsSingleResult result)
        {
            this.QuestId = result.QuestId;
            this.QuestFileName = PCContext.BuildQuestFileName(result.QuestId);
            this.QuestTitle = result.QuestTitle;
            this.QuestAuthor = result.QuestAuthor;
            this.QuestSupportedCultures = result.QuestSupportedCultures;
            this.QuestLevelsCount = result.QuestLevelsCount;
            this.QuestVersion = result.QuestVersion;
            this.QuestVersionDate = result.QuestVersionDate;
            this.RatingsAvgValue = result.RatingsAvgValue;
            this.IsLevelsAutoGen = result.IsLevelsAutoGen;
            this.IsTestVersion = result.IsTestVersion;
            this.IsZenvodorQuest = result.IsZenvodorQuest;
            this.IsZenvodorFeatured = result.IsZenvodorFeatured;
            this.IsDownloaded = result.IsDownloaded;
            this.DownloadDate = result.DownloadDate;
        }

        /// <summary>
        /// The quest as the quest system plays it, read from the downloaded file QuestFileName.
        /// QuestInfo is left for the caller to open (PCContext.OpenQuestFile).
        /// </summary>
        public QuestSystemQuest ToQuestSystem()
        {
            QuestSystemQuest quest = new QuestSystemQuest();
            quest.FileName = this.QuestFileName;
            quest.QuestType = XQConsts.QuestTypes.Primary;
            quest.IsDownloaded = true;
            quest.DownloadedQuest = this;
            return quest;
        }

        /// <summary>
        /// Same quest when the QuestId is the same.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is DownloadedQuest) && (((DownloadedQuest)obj).QuestId == this.QuestId);
        }

        /// <summary>
        /// Hash of the QuestId, to match Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.QuestId == null) ? 0 : this.QuestId.GetHashCode();
        }
    }
}
