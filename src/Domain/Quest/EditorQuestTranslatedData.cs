using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Zenvodor.XQuest1.Domain.Quest
{
    /// <summary>
    /// Quest translated data for editor
    /// </summary>
    public class EditorQuestTranslatedData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EditorQuestTranslatedData()
        {
        }

        /// <summary>
        /// Gets or sets the culture id.
        /// </summary>
        /// <value>
        /// The culture id.
        /// </value>
        public string CultureId { get; set; }

        /// <summary>
        /// Gets or sets the culture display name.
        /// </summary>
        /// <value>
        /// The culture display name.
        /// </value>
        public string CultureDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the title name.
        /// </summary>
        /// <value>
        /// The title name.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the game end description.
        /// </summary>
        /// <value>
        /// The game end description.
        /// </value>
        public string GameEndDescription { get; set; }

        /// <summary>
        /// Gets or sets the game over description.
        /// </summary>
        /// <value>
        /// The game over description.
        /// </value>
        public string GameOverDescription { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(Object obj)
        {
            // Equality is by CultureId only, so the list is expected to hold at most one item per
            // culture; two null ids compare equal.
            return (obj != null) && (obj is EditorQuestTranslatedData) && (((EditorQuestTranslatedData)obj).CultureId == this.CultureId);
        }
    }
}
