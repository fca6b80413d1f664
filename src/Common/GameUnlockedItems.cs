using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common.Storage;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// The durable in-app products the player has bought, stored like the achievements as
    /// AES-encrypted JSON under settings/xqunlocked. Only a completed purchase adds a product
    /// (MarketplaceScene.ProcessPurchase calls UnlockItem).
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
        /// Records a bought product and saves.
        /// </summary>
        public void UnlockItem(string productId)
        {
            if (!this.IAPDurableProducts.Contains(productId))
            {
                this.IAPDurableProducts.Add(productId);
            }
            this.Save();
        }

        /// <summary>
        /// Loads the bought products, or returns an empty record when the file is missing or
        /// unreadable.
        /// </summary>
        public static GameUnlockedItems Load()
        {
            GameUnlockedItems unlockedItems = null;
            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] enc = StorageEngine.ReadFileBytes(PREF_FOLDER, PREF_NAME);
                    string data = EncryptionHelper.DecryptFromBytes_AesToString(enc);
                    unlockedItems = ObjectHelper<GameUnlockedItems>.JSonDeserialize(data);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Unlocked Items Load Error: " + e);
            }
            if (unlockedItems == null)
            {
                unlockedItems = new GameUnlockedItems();
            }
            if (unlockedItems.IAPDurableProducts == null)
            {
                unlockedItems.IAPDurableProducts = new List<string>();
            }
            return unlockedItems;
        }

        /// <summary>
        /// Saves the bought products; a failed write is only logged.
        /// </summary>
        private void Save()
        {
            try
            {
                string data = ObjectHelper<GameUnlockedItems>.JSonSerialize(this);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, EncryptionHelper.EncryptToBytes_Aes(data));
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Unlocked Items Save Error: " + e);
            }
        }
    }
}
