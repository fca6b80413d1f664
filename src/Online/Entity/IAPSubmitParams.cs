/*
 * Joins purchase details into a query string under the keys a to d, with the values left
 * unescaped.
 */
namespace Zenvodor.XQuest1.Online.Entity
{
    public class IAPSubmitParams
    {
		public string ProductId;
		public string ProductName;
		public string ProductPrice;
		public string IapReceipt;


		public string GetEncodedParams()
        {
			return "a=" + ProductId + "&b=" + ProductName + "&c=" + ProductPrice + "&d=" + IapReceipt;
        }
    }
}
