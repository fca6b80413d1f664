using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Domain.Common
{
    /// <summary>
    /// One rolled die: the face that came up and the value it scores (for combat dice a face may
    /// score 0 or 1; for movement dice the value is the face).
    /// </summary>
    public class DieRollResult
    {
        /// <summary>
        /// Value the die scores.
        /// </summary>
        [JsonProperty("rs")]
        public int Result;

        /// <summary>
        /// Face that came up (1-6).
        /// </summary>
        [JsonProperty("df")]
        public int DieFace;
    }
}
