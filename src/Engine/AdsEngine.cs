/*
 * Wraps Unity Ads for interstitial videos behind a lazily created single instance. Initialize
 * builds the ShowOptions whose callback logs each video's outcome, then starts the ads SDK.
 * ShowInterstitial reuses those options, so Initialize should run first. Failures in both calls
 * are logged rather than thrown.
 */
using System;

using UnityEngine;
using UnityEngine.Advertisements;

using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Engine
{
    public class AdsEngine
    {
		private static AdsEngine _instance;

		private ShowOptions options;

		private const bool TEST_MODE = false;

		public static AdsEngine Instance
		{
			get
			{
				if (AdsEngine._instance == null)
				{
					LogHelper.LogDebug("ADS - Creating new AdsEngine intance...");
					AdsEngine._instance = new AdsEngine();
				}
				return AdsEngine._instance;
			}
		}

		public void Initialize()
		{
			try
			{
				this.options = new ShowOptions();
				this.options.resultCallback = new Action<ShowResult>(this.HandleShowResult);
				// Skips platforms without ad support and avoids a second initialization when
				// Initialize runs again. The second argument, false, turns test mode off.
				if (Advertisement.isSupported && !Advertisement.isInitialized)
				{
					Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
					LogHelper.LogDebug("ADS Initialized...");
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogDebug("Error init ads: " + ex);
			}
		}

		private void HandleShowResult(ShowResult result)
		{
			if (result == ShowResult.Finished)
			{
				LogHelper.LogDebug("ADS - Video completed. Offer a reward to the player.");
			}
			else if (result == ShowResult.Skipped)
			{
				LogHelper.LogDebug("ADS - Video was skipped.");
			}
			else if (result == ShowResult.Failed)
			{
				LogHelper.LogDebug("ADS - Video failed to show.");
			}
		}

		public void ShowInterstitial()
		{
			try
			{
				// Shows nothing unless ads are enabled in XQContext and an ad is ready to play.
				if (XQContext.IsAdsEnabled && Advertisement.IsReady())
				{
					Advertisement.Show(null, this.options);
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogDebug("Error showing interstitial: " + ex);
			}
		}

		public void OnAdsDisabled()
		{
		}
    }
}
