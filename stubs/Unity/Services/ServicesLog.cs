// Stand-in helper for the service stand-ins (Social, Google Play Games, Ads, IAP): writes their log lines to stderr,
// where the real services would log to the device log.
using System;

namespace UnityEngine
{
    /// <summary>Log output of the service stand-ins.</summary>
    internal static class ServicesLog
    {
        /// <summary>Writes one line tagged with the stand-in's area.</summary>
        internal static void Write(string area, string message)
        {
            Console.Error.WriteLine("[" + area + "] " + message);
        }
    }
}
