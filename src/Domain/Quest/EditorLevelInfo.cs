using System.Collections.Generic;
using Zenvodor.XQuest1.Engine.Autogen;

namespace Zenvodor.XQuest1.Domain.Quest
{
    /// <summary>
    /// One dungeon of a quest as stored in a level file: the map grid, the turn limit, the
    /// options for a generated map and the level's texts per language.
    /// </summary>
    public class EditorLevelInfo
    {
        /// <summary>
        /// Constructor. Initialize the translations list
        /// </summary>
        public EditorLevelInfo()
        {
            this.TranslatedItems = new List<EditorQuestTranslatedData>();
        }

        /// <summary>
        /// Gets or sets the turns limit (0 = no limit).
        /// </summary>
        public int TurnsLimit { get; set; }

        /// <summary>
        /// Gets or sets the map grid, by row then column. Even cells are squares, odd cells the
        /// separators between them; a generated level fills it at load.
        /// </summary>
        public List<List<MapItem>> MapItems { get; set; }

        /// <summary>
        /// Gets or sets the generator options for a generated level (null = defaults).
        /// </summary>
        public GeneratorOptions AutogenOptions { get; set; }

        /// <summary>
        /// Gets or sets the level's title and texts per language.
        /// </summary>
        public List<EditorQuestTranslatedData> TranslatedItems { get; set; }

        /// <summary>
        /// Gets the translated data in the current language, else the first English one, else the
        /// first one (the lookup of the quest's own texts); null when the level has none.
        /// </summary>
        public EditorQuestTranslatedData GetCurrentTranslatedData()
        {
            return (this.TranslatedItems == null) ? null
                : new EditorQuestInfo { TranslatedItems = this.TranslatedItems }.GetCurrentTranslatedData();
        }
    }
}
