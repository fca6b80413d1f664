using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// In-game quest stats
    /// </summary>
    public class QuestStats
    {
        /// <summary>
        /// The enemies killed
        /// </summary>
        [JsonProperty("xsek")]
        public int EnemiesKilled;

        /// <summary>
        /// The damage done to enemies
        /// </summary>
        [JsonProperty("xsdd")]
        public int DamageDone;

        /// <summary>
        /// The damage taken from enemies
        /// </summary>
        [JsonProperty("xsdt")]
        public int DamageTaken;

        /// <summary>
        /// The gold found
        /// </summary>
        [JsonProperty("xsggf")]
        public int GoldFound;

        /// <summary>
        /// The items found
        /// </summary>
        [JsonProperty("xsittm")]
        public int ItemsFound;

        /// <summary>
        /// The items used
        /// </summary>
        [JsonProperty("xsitu")]
        public int ItemsUsed;

        /// <summary>
        /// The spells used
        /// </summary>
        [JsonProperty("xsspsu")]
        public int SpellsUsed;

        /// <summary>
        /// The total turns
        /// </summary>
        [JsonProperty("xsttu")]
        public int TotalTurns;

        /// <summary>
        /// The heroes count
        /// </summary>
        [JsonProperty("xshcont")]
        public int HeroesCount;
    }
}
