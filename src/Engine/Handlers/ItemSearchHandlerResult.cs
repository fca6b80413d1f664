/*
 * Carries one search outcome with short JSON names; callers read FoundCardType, the equipment
 * fields and the gold amount.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class ItemSearchHandlerResult
    {
        [JsonProperty("ct")]
        public XQConsts.ItemCardTypes FoundCardType;

        [JsonProperty("eqt")]
        public XQConsts.EquipCardTypes FoundEquipmentType;

        [JsonProperty("iseb")]
        public bool IsEquipmentBaseVersion;

        [JsonProperty("isef")]
        public bool IsEquipmentFound;

        [JsonProperty("fga")]
        public int FoundGoldAmount;

        [JsonProperty("rw")]
        public int DropRow;

        [JsonProperty("cl")]
        public int DropCol;

        /// <summary>
        /// These defaults mean an empty find, which GetRewardForSearchItem detects in order to
        /// report an empty search.
        /// </summary>
        public ItemSearchHandlerResult()
        {
            IsEquipmentFound = false;
            IsEquipmentBaseVersion = false;
            FoundCardType = XQConsts.ItemCardTypes.EmptyChest;
            FoundGoldAmount = 0;
        }
    }
}
