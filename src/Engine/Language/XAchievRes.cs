/*
 * Gives static access to the xachievres string table through one shared BaseResourceManager,
 * created on first use. GetString passes on the manager's result, or an empty string if the lookup
 * throws.
 */
using System;
using System.Text;
using Zenvodor.XQuest1.Common;

using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;

namespace Zenvodor.XQuest1.Engine.Language
{
    public class XAchievRes
    {
        private const string FILE_NAME = "xachievres";

        protected static BaseResourceManager resManager = null;

        public static BaseResourceManager ResourceManager
        {
            get
            {
                if (resManager == null)
                {
                    resManager = new BaseResourceManager(FILE_NAME);
                }

                return resManager;
            }
        }

        public static string GetString(string key)
        {
            try
            {
                return ResourceManager.GetString(key);
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Error getting string: " + e);
            }
            return "";
        }

        /// <summary>
        /// Dropping the cached manager makes the next access reload the table with the culture
        /// current at that time.
        /// </summary>
        public static void Reset()
        {
            resManager = null;
        }
    }
}
