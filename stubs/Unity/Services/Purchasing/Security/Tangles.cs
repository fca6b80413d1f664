// Stand-in for the key classes Unity IAP generates into a project (UnityEngine.Purchasing.Security.GooglePlayTangle
// and AppleTangle, absent from src): they hold no key.
namespace UnityEngine.Purchasing.Security
{
    /// <summary>The Google Play public key (none here).</summary>
    public class GooglePlayTangle
    {
        /// <summary>The key bytes: empty, no key.</summary>
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>The Apple root certificate (none here).</summary>
    public class AppleTangle
    {
        /// <summary>The certificate bytes: empty, no key.</summary>
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
