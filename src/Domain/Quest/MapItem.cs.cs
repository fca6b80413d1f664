using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Zenvodor.XQuest1.Domain.Quest
{
	/// <summary>
	/// The quest map item
	/// </summary>
	public class MapItem : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Declared for data binding; TriggerChanged never raises it, so subscribers receive no
		/// notifications.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Backing field for PrizeGold; the property adds no logic, so reading and writing either
		/// gives the same result.
		/// </summary>
		private int intPrizeGold;

		public void TriggerChanged()
		{
			if (this.PropertyChanged != null)
			{
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a horizontal separator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is h separator; otherwise, <c>false</c>.
        /// </value>
        public bool IsHSep { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a vertical separator
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is v separator; otherwise, <c>false</c>.
        /// </value>
        public bool IsVSep { get; set; }

        /// <summary>
        /// Gets or sets the tile.
        /// </summary>
        /// <value>
        /// The tile.
        /// </value>
        public EditorItem Tile { get; set; }

        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>
        /// The item.
        /// </value>
        public EditorItem Item { get; set; }

        /// <summary>
		/// The gold amount
        /// </summary>
        public int PrizeGold
        {
            get
            {
                return this.intPrizeGold;
            }

            set
            {
                this.intPrizeGold = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [PrizeGold specified].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [PrizeGold specified]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public bool PrizeGoldSpecified
        {
            get
            {
                // The XxxSpecified pattern lets XmlSerializer omit the element when this is false,
                // so a zero gold prize is not written and reads back as the default 0.
                return !(this.PrizeGold == 0);
            }
		}

        /// <summary>
        /// The card ID of prize card (if any) for this tile (only if hasItem +10 or more)
        /// </summary>
        public int PrizeCardId { get; set; }

        /// <summary>
        /// Gets a value indicating whether [PrizeCardId specified].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [PrizeCardId specified]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public bool PrizeCardIdSpecified
        {
            get
            {
                // Zero means no prize card; a card with id 0 could not be saved by the XML
                // serializer.
                return !(this.PrizeCardId == 0);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is special.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is special; otherwise, <c>false</c>.
        /// </value>
        public bool IsSpecial { get; set; }

        /// <summary>
        /// Gets or sets the name of the special character.
        /// </summary>
        /// <value>
        /// The name of the special character.
        /// </value>
        public string SpecialCharName { get; set; }

        /// <summary>
        /// Gets or sets the custom attack dice.
        /// </summary>
        /// <value>
        /// The custom attack dice.
        /// </value>
        public int CustomAttackDice { get; set; }

        /// <summary>
        /// Gets a value indicating whether [custom attack dice specified].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [custom attack dice specified]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public bool CustomAttackDiceSpecified
        {
            get
            {
                // Zero is treated as "no custom value"; a custom attack of 0 dice cannot be
                // expressed and is left out of XML output.
                return !(this.CustomAttackDice == 0);
            }
        }

        /// <summary>
        /// Gets or sets the custom defense dice.
        /// </summary>
        /// <value>
        /// The custom defense dice.
        /// </value>
        public int CustomDefenseDice { get; set; }

        /// <summary>
        /// Gets a value indicating whether [custom defense dice specified].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [custom defense dice specified]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public bool CustomDefenseDiceSpecified
        {
            get
            {
                // Same rule as attack: 0 is omitted in XML and means the default defense dice.
                return !(this.CustomDefenseDice == 0);
            }
        }
    }
}
