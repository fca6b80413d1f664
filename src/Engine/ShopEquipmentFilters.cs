using System.Collections.Generic;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Engine
{
    /// <summary>
    /// Optional filters of the merchant's stock (CardsHelper.GetMerchantEquipments).
    /// </summary>
    public class ShopEquipmentFilters
    {
        /// <summary>
        /// Keep only items some hero of the party can equip.
        /// </summary>
        public bool IsFilterEquippable;

        /// <summary>
        /// Keep only items the player can afford.
        /// </summary>
        public bool IsFilterPurchasable;

        /// <summary>
        /// When not empty, keep only items allowed to at least one of these hero types.
        /// </summary>
        public List<XQConsts.HeroesTypes> FilterHeroTypes;
    }
}
