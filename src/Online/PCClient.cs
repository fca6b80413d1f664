/*
 * Builds GET URLs for the level server's login, list, fetch, rate and player-update pages. Every
 * URL starts from a shared base: the server address (taken from the XQUEST_SERVER_ADDRESS
 * environment variable when it is set), the page, then device, OS, app version and language
 * parameters, an optional paid-app flag and player id, and a final tick value that differs on each
 * call. The page-specific parameters are appended after that.
 */
using Zenvodor.XQuest1.Common;
using UnityEngine;
using System;

namespace Zenvodor.XQuest1.Online
{
	public class PCClient
	{
		private static string GetBaseUrl(string page, bool includePlayerId)
		{
			// XQUEST_SERVER_ADDRESS (e.g. "http://127.0.0.1:8123/") points the client at another quest server.
			string url = (Environment.GetEnvironmentVariable("XQUEST_SERVER_ADDRESS") ?? PCConsts.SERVER_ADDRESS) + page;
			// The device id and OS version are escaped, while the app version and culture are
			// appended as they are.
			url += "?" + PCConsts.STD_PARAM_DEVICEID + "=" + WWW.EscapeURL(PCContext.DeviceId);
			url += "&" + PCConsts.STD_PARAM_DEVICE_TYPE + "=" + WWW.EscapeURL(PCContext.OsVersion);
			url += "&" + PCConsts.STD_PARAM_APPVERSION + "=" + PCContext.AppVersionNumber;
			url += "&" + PCConsts.STD_PARAM_LANGUAGE + "=" + XQContext.CurrentCulture;
			
			if (PCContext.IsPaidApp)
			{
				url += "&" + PCConsts.STD_PARAM_PAIDAPP + "=1";
			}
			// Login and rating leave out the player id; listing, fetching and player update
			// include it.
			if (includePlayerId)
			{
				url += "&" + PCConsts.STD_PARAM_PLAYERID + "=" + PCContext.PlayerId;
			}

			//try not to use the cache
			url += "&xxx=" + DateTime.Now.Ticks;
			return url;
		}

		public static string GetLoginUrl(int lastMessageNum)
		{
			string url = GetBaseUrl(PCConsts.PAGE_LOGIN, false);
			url += "&c=" + lastMessageNum;
			return url;
		}


		public static string GetListLevelsUrl()
		{
			string url = GetBaseUrl(PCConsts.PAGE_LIST_LEVELS, true);
			return url;
		}

		public static string GetLevelUrl(string questId)
		{
			string url = GetBaseUrl(PCConsts.PAGE_GET_LEVEL, true);
			url += "&j=" + WWW.EscapeURL(questId);
			return url;
		}


		public static string GetRatingUrl(string questId, int levelVersion, int rateValue)
		{
			string url = GetBaseUrl(PCConsts.PAGE_RATE_LEVEL, false);
			url += "&" + PCConsts.RATE_LEVEL_PARAM_QUEST_ID + "=" + WWW.EscapeURL(questId);
			url += "&" + PCConsts.RATE_LEVEL_PARAM_LEVEL_VERSION + "=" + levelVersion;
			url += "&" + PCConsts.RATE_LEVEL_PARAM_RATE_VALUE + "=" + rateValue;
			return url;
		}

		public static string GetUpdatePlayerUrl(string newPlayerName)
		{
			string url = GetBaseUrl(PCConsts.PAGE_UPDATE_PLAYER, true);
			// A null or empty name is appended unescaped, so the parameter ends up with no value.
			url += "&" + PCConsts.UPDATE_PLAYER_PARAM_PLAYER_NAME + "=" + (string.IsNullOrEmpty(newPlayerName) ? newPlayerName : WWW.EscapeURL(newPlayerName));
			return url;
		}
	}
}
