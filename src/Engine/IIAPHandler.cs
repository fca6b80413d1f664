using System;
using UnityEngine.Purchasing;

namespace Zenvodor.XQuest1.Engine
{
    /// <summary>
    /// Receiver of the store callbacks that IAPEngine forwards (the open marketplace screen sets
    /// itself as IAPEngine.Instance.IAPHandler).
    /// </summary>
    public interface IIAPHandler
    {
        /// <summary>
        /// The store is ready: IAPEngine.Instance.storeController can be used.
        /// </summary>
        void OnInitialized();

        /// <summary>
        /// The store could not be initialized.
        /// </summary>
        void OnInitializeFailed(InitializationFailureReason error);

        /// <summary>
        /// A purchase arrived; Complete confirms it to the store, Pending has it delivered again.
        /// </summary>
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        /// <summary>
        /// A purchase failed or was cancelled.
        /// </summary>
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        /// <summary>
        /// Starting the store threw.
        /// </summary>
        void IAPGenericError(Exception ex);
    }
}
