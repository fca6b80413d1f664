using System.Xml.Serialization;
using Newtonsoft.Json;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Domain.Cards
{
    /// <summary>
    /// Base of every card (item, spell, equipment). Name, description, cost and sound are rebuilt
    /// by each card's Init from its type, so only AssignedCardId is saved here; lists typed as
    /// GameCard keep each card's concrete type in JSON (see ObjectHelper).
    /// </summary>
    public abstract class GameCard
    {
        /// <summary>
        /// Backing value of GoldCost.
        /// </summary>
        protected int _goldCost;

        /// <summary>
        /// Identity of this card instance; cards given to heroes are matched by it.
        /// </summary>
        [JsonProperty("aci")]
        public string AssignedCardId;

        /// <summary>
        /// Display name in the current language.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Name;

        /// <summary>
        /// Display description in the current language.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Description;

        /// <summary>
        /// Sound played when the card is used.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string SfxName;

        /// <summary>
        /// Minimum progress through the quest, in percent, before the card can turn up.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int MinLevelPct;

        /// <summary>
        /// Price in gold; reading goes through GetGoldCost so a card type can adjust it.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int GoldCost
        {
            get { return GetGoldCost(); }
            set { _goldCost = value; }
        }

        /// <summary>
        /// The card's price in gold.
        /// </summary>
        protected virtual int GetGoldCost()
        {
            return _goldCost;
        }

        /// <summary>
        /// The card's image name without path or extension, e.g. "card-it-GoldPurse".
        /// </summary>
        public abstract string GetImageFileNameNoPath();

        /// <summary>
        /// Formats a card text; a malformed format returns the text unformatted.
        /// </summary>
        protected string FormatString(string value, params object[] parameters)
        {
            return XQHelper.FormatString(value, parameters);
        }
    }
}
