/*
 * Connects Unity IAP to the game. One lazily created instance acts as the store listener, keeps
 * the controller and extension provider that Unity IAP hands back, and forwards every store event
 * to the IIAPHandler the caller assigned. The handler must be set before InitIAP for the start-up
 * result to reach the game; with no handler, events are dropped.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Engine
{
    public class IAPEngine : IStoreListener
    {
        private static IAPEngine _instance;

        public IIAPHandler IAPHandler;

        public IStoreController storeController;
        public IExtensionProvider storeExtensions;
                
        public static IAPEngine Instance
        {
            get
            {
                if (_instance == null)
                {
                    LogHelper.LogDebug("IAP - Creating new IAPEngine intance...");
                    _instance = new IAPEngine();
                }
                return _instance;
            }
        }

        public bool IsInitialized
        {
            get
            {
                // Both references are assigned together only in OnInitialized, so this stays false
                // until Unity IAP has reported a successful start.
                return (storeController != null && storeExtensions != null);
            }
        }

        public void InitIAP()
        {
            try
            {
                // Initialization is asynchronous: Unity IAP answers later through OnInitialized or
                // OnInitializeFailed on this object.
                if (!IsInitialized)
                {
                    LogHelper.LogDebug("IAP - INITIALIZING...");

                    //initialize products definitions
                    var builder = IAPHelper.GetBuilder();

                    //initialize UnityPurchasing
                    UnityPurchasing.Initialize(this, builder);
                }
                else
                {
                    LogHelper.LogDebug("IAP - ALREADY INITIALIZED...");

                    if (IAPHandler != null)
                    {
                        IAPHandler.OnInitialized();
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions from building or starting the store go to the handler; without a
                // handler they are swallowed.
                if (IAPHandler != null)
                {
                    IAPHandler.IAPGenericError(e);
                }
            }
        }




        // Unity IAP commands

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            if (IAPHandler != null)
            {
                IAPHandler.OnInitializeFailed(error);
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (IAPHandler != null)
            {
                return IAPHandler.ProcessPurchase(e);
            }

            // With no handler the purchase is reported as Pending rather than Complete, so it is
            // not acknowledged as processed.
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if (IAPHandler != null)
            {
                IAPHandler.OnPurchaseFailed(i, p);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) 
        {
            // Both references are stored before the handler is notified, so IsInitialized is
            // already true inside the handler's OnInitialized.
            storeController = controller;
            storeExtensions = extensions;

            if (IAPHandler != null)
            {
                IAPHandler.OnInitialized();
            }
        }
    }
}
