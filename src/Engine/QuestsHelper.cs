using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Engine.Leaderboards;
using Zenvodor.XQuest1.Online;

namespace Zenvodor.XQuest1.Engine
{
    /// <summary>
    /// The quest catalogue: the quests shipped with the game (embedded) and the downloaded ones,
    /// with their quest info, leaderboard flag and completion record; plus the leaderboard team
    /// bonus and the preparation of quest texts for display.
    /// </summary>
    public class QuestsHelper
    {
        /// <summary>
        /// The embedded quests, in list order. Each one lives in Resources/Levels/&lt;name without
        /// spaces&gt;/: the quest file "quest" (EditorQuestInfo JSON) and its dungeons "level1",
        /// "level2"... (EditorLevelInfo JSON).
        /// </summary>
        private static readonly string[] EMBEDDED_QUESTS = { "TheLostTreasure" };

        /// <summary>
        /// Name of the quest file inside an embedded quest's folder.
        /// </summary>
        private const string EMBEDDED_QUEST_FILE_NAME = "quest";

        /// <summary>
        /// Team size used when a quest suggests none (0), as in the team selection.
        /// </summary>
        private const int DEFAULT_TEAM_SIZE = 4;

        /// <summary>
        /// The embedded quests followed by the downloaded ones (newest download first), each with
        /// its quest info, leaderboard flag and completion record. An embedded quest whose file
        /// cannot be read is left out; a downloaded one whose file cannot be read is listed
        /// without quest info (it is opened again when played).
        /// </summary>
        public static List<QuestSystemQuest> GetAllQuestsForList()
        {
            List<QuestSystemQuest> quests = new List<QuestSystemQuest>();
            foreach (string fileName in EMBEDDED_QUESTS)
            {
                QuestSystemQuest quest = GetEmbeddedQuestInfo(fileName);
                if (quest.QuestInfo != null)
                {
                    quests.Add(quest);
                }
            }

            PCContext.LoadAll();
            foreach (DownloadedQuest downloadedQuest in PCContext.Quests)
            {
                QuestSystemQuest quest = downloadedQuest.ToQuestSystem();
                try
                {
                    quest.QuestInfo = PCContext.OpenQuestFile(downloadedQuest);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
                SetQuestState(quest);
                quests.Add(quest);
            }
            return quests;
        }

        /// <summary>
        /// The embedded quest with this file name, its quest info read from Resources (null when
        /// the quest file is missing or unreadable).
        /// </summary>
        public static QuestSystemQuest GetEmbeddedQuestInfo(string fileName)
        {
            QuestSystemQuest quest = new QuestSystemQuest();
            quest.FileName = fileName;
            quest.QuestType = XQConsts.QuestTypes.Primary;
            quest.IsDownloaded = false;
            quest.QuestInfo = LevelHelper.LoadQuest(fileName.Replace(" ", string.Empty), EMBEDDED_QUEST_FILE_NAME);
            SetQuestState(quest);
            return quest;
        }

        /// <summary>
        /// A fresh copy of the quest with its quest info read again from its file (Resources for
        /// an embedded quest, the downloaded file otherwise).
        /// </summary>
        public static QuestSystemQuest GetLoadedQuest(QuestSystemQuest quest)
        {
            if (quest.IsDownloaded)
            {
                QuestSystemQuest loaded = PCContext.GetQuestSystemQuest(quest.FileName);
                SetQuestState(loaded);
                return loaded;
            }
            return GetEmbeddedQuestInfo(quest.FileName);
        }

        /// <summary>
        /// The leaderboard score bonus, as a fraction of the score, for playing with fewer heroes
        /// than the quest suggests: the missing share of the suggested team, (suggested - heroes)
        /// / suggested. With 4 suggested: 3 heroes +0.25, 2 heroes +0.5, 1 hero +0.75; a full (or
        /// larger) team gets 0. A suggested size of 0 counts as 4.
        /// </summary>
        public static float GetLeaderboardBonus(int heroesCount, int suggestedTeamSize)
        {
            if (suggestedTeamSize <= 0)
            {
                suggestedTeamSize = DEFAULT_TEAM_SIZE;
            }
            if (heroesCount >= suggestedTeamSize)
            {
                return 0f;
            }
            return (suggestedTeamSize - heroesCount) / (float)suggestedTeamSize;
        }

        /// <summary>
        /// Makes the quest texts displayable: turns the escaped quotes the texts carry (\' and
        /// \") back into plain ones. Does nothing for null.
        /// </summary>
        public static void PrepareQuestTexts(EditorQuestTranslatedData questTexts)
        {
            if (questTexts == null)
            {
                return;
            }
            questTexts.Title = PrepareText(questTexts.Title);
            questTexts.Description = PrepareText(questTexts.Description);
            questTexts.GameEndDescription = PrepareText(questTexts.GameEndDescription);
            questTexts.GameOverDescription = PrepareText(questTexts.GameOverDescription);
        }

        private static string PrepareText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return text.Replace("\\'", "'").Replace("\\\"", "\"");
        }

        /// <summary>
        /// Sets the leaderboard flag (the quest has a leaderboard id) and the completion state
        /// from the completed-quests record (XQContext.GameStatus): how often the quest was
        /// completed and its latest completion.
        /// </summary>
        private static void SetQuestState(QuestSystemQuest quest)
        {
            quest.HasLeaderboard = LeaderboardsHelper.GetLeaderboardId(quest) != null;
            if (XQContext.GameStatus != null)
            {
                List<CompletedQuestStatus> completions = XQContext.GameStatus.CompletedQuests
                    .Where(x => x.QuestSystemFileName == quest.FileName)
                    .ToList();
                quest.CompletedCount = completions.Count;
                quest.IsCompleted = completions.Count > 0;
                quest.CompletedStatus = completions.LastOrDefault();
            }
        }
    }
}
