// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security: CrossPlatformValidator,
// IPurchaseReceipt, IAPSecurityException): a receipt is valid only if the stand-in store issued it; the keys are
// not used (the stand-in tangles hold none).
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Checks purchase receipts.</summary>
    public class CrossPlatformValidator
    {
        /// <summary>Creates a validator for the store keys and the app's bundle id.</summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>Returns the receipt's purchases; throws IAPSecurityException unless the stand-in store issued it.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            IssuedReceipt record = StandInStore.FindIssued(unityIAPReceipt);
            if (record == null)
            {
                throw new IAPSecurityException("receipt was not issued by the store");
            }
            return new IPurchaseReceipt[] { record };
        }
    }

    /// <summary>One purchase inside a receipt.</summary>
    public interface IPurchaseReceipt
    {
        /// <summary>The store's transaction id.</summary>
        string transactionID { get; }

        /// <summary>The store's product id.</summary>
        string productID { get; }
    }

    /// <summary>A receipt failed validation.</summary>
    public class IAPSecurityException : Exception
    {
        /// <summary>Creates the exception with a message.</summary>
        public IAPSecurityException(string message) : base(message)
        {
        }
    }
}
