using System.Collections.Generic;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// The durable in-app products the player has bought, stored as JSON under
    /// settings/xqunlocked. Only a completed purchase adds a product (MarketplaceScene.ProcessPurchase
    /// calls UnlockItem).
    /// </summary>
    public class GameUnlockedItems
    {
        private const string PREF_FOLDER = "settings";
        private const string PREF_NAME = "xqunlocked";

        /// <summary>
        /// Ids of the durable products bought.
        /// </summary>
        public List<string> IAPDurableProducts;

        /// <summary>
        /// Constructor: nothing bought.
        /// </summary>
        public GameUnlockedItems()
        {
            this.IAPDurableProducts = new List<string>();
        }

        /// <summary>
        /// Records a bought product and saves; a failed write is only logged.
        /// </summary>
        public void UnlockItem(string productId)
        {
            if (!this.IAPDurableProducts.Contains(productId))
            {
                this.IAPDurableProducts.Add(productId);
            }
            ObjectHelper<GameUnlockedItems>.SaveFile(PREF_FOLDER, PREF_NAME, this);
        }

        /// <summary>
        /// Loads the bought products, or returns an empty record when the file is missing or
        /// unreadable.
        /// </summary>
        public static GameUnlockedItems Load()
        {
            return ObjectHelper<GameUnlockedItems>.LoadFile(PREF_FOLDER, PREF_NAME) ?? new GameUnlockedItems();
        }
    }
}
