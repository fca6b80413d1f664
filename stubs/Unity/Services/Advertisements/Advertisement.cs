// Stand-in for the legacy Unity Ads API (UnityEngine.Advertisements: Advertisement, ShowOptions, ShowResult): no ad
// network; after Initialize an ad is always ready, showing one counts it and reports it finished.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>Unity Ads entry point.</summary>
    public static class Advertisement
    {
        private static bool initialized;

        /// <summary>Whether ads work on this platform (always here).</summary>
        public static bool isSupported
        {
            get { return true; }
        }

        /// <summary>Whether Initialize was called.</summary>
        public static bool isInitialized
        {
            get { return initialized; }
        }

        /// <summary>
        /// Stand-in only: how many ads were shown in this run, so a test can see that one (e.g. an interstitial) was
        /// shown.
        /// </summary>
        public static int ShownCount { get; private set; }

        /// <summary>Initializes ads for the game id.</summary>
        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
            ServicesLog.Write("Ads", "initialized for game id " + appId + (testMode ? " (test mode)" : ""));
        }

        /// <summary>Whether an ad is ready to show (as soon as ads are initialized).</summary>
        public static bool IsReady()
        {
            return initialized;
        }

        /// <summary>Shows an ad of the placement (null: the default one) and reports the result to the options' callback.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (initialized)
            {
                ShownCount++;
                result = ShowResult.Finished;
            }
            ServicesLog.Write("Ads", "Show(" + (placementId ?? "default placement") + "): " + result);
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }

    /// <summary>Options of one ad show.</summary>
    public class ShowOptions
    {
        /// <summary>Called with the result when the ad closes.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>How an ad show ended.</summary>
    public enum ShowResult
    {
        /// <summary>The ad could not be shown.</summary>
        Failed,

        /// <summary>The user skipped the ad.</summary>
        Skipped,

        /// <summary>The ad was watched to the end.</summary>
        Finished
    }
}
