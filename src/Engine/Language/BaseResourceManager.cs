/*
 * Loads key=value string tables from Unity Resources text assets and serves lookups through a
 * fallback chain. The constructor loads everything at once: a base table that is always read and,
 * when the current culture is not English, a second table for that language. Lookups try the
 * localized table, then the base one, then return the key itself. The culture is read only at
 * construction, so a change of language needs a new instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Engine.Language
{
    public class BaseResourceManager
    {
        public BaseResourceManager(string fileName)
        {
            BaseFileName = fileName;
            LoadResources();
        }


        public string BaseFileName;
        public string LocalFileName;
        public string Culture;
        public Dictionary<string, string> LocalizedEntries;
        public Dictionary<string, string> BaseEntries;


        private void LoadResources()
        {
            try
            {
                BaseEntries = new Dictionary<string, string>();
                LocalizedEntries = null;

                // load resources based on selected culture                
                Culture = XQContext.CurrentCulture;

                if (Culture != null && Culture.Length > 2)
                {
                    // Keeps only the language part, so "es-ES" becomes "es".
                    Culture = Culture.Substring(0, 2);
                }

                LogHelper.LogDebug("Resource manager loading with culture: " + Culture);

                // load general strings resources (language-independent)
                LoadResources(BaseFileName, BaseEntries);

                // English uses the base table alone; culture "es" with base "xres" loads
                // "Lang/es/xres-es".
                if (!string.IsNullOrEmpty(Culture) && Culture != "en")
                {
                    // load strings resources of the culture
                    string localFileName = Culture + "/" + BaseFileName + "-" + Culture;

                    LocalizedEntries = new Dictionary<string, string>();

                    LoadResources(localFileName, LocalizedEntries);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error initializing resources: " + e);
            }
        }

        private void LoadResources(string fileName, Dictionary<string, string> entries)
        {
            try
            {
                TextAsset xmlResStrings = Resources.Load("Lang/" + fileName ) as TextAsset;

                if (xmlResStrings != null)
                {
                    string strXmlResStrings = xmlResStrings.text;

                    if (!string.IsNullOrEmpty(strXmlResStrings))
                    {
                        string[] result =  strXmlResStrings.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None) ;

                        string currentKey = string.Empty;
                        string currentValue = string.Empty;
                        int posToSplit ;

                        foreach (string line in result)
                        {
                            // A line with "=" after its first character starts a new entry: its
                            // key is trimmed and lower-cased, and its value is the raw text after
                            // the first "=". Any other line, including an empty one, is appended
                            // to the current value after a line break, which allows multi-line
                            // values.
                            if ((posToSplit = line.IndexOf("=")) > 0)
                            {
                                // An entry is stored only when the next key starts, or at the end
                                // of the file. If a key repeats, the first value is kept.
                                if (currentKey.Length > 0 && !entries.ContainsKey(currentKey))
                                {
                                    entries.Add(currentKey, currentValue);
                                }

                                currentKey = line.Substring(0, posToSplit).Trim().ToLower() ;
                                currentValue = line.Substring(posToSplit + 1);
                            }
                            else
                            {
                                // Text before the first key builds up a value that is discarded
                                // when the first key replaces it.
                                currentValue = currentValue + Environment.NewLine + line;
                            }                            
                        }

                        if (currentKey.Length > 0 && !entries.ContainsKey(currentKey))
                        {
                            entries.Add(currentKey, currentValue);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Resource file not found: " + fileName);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error initializing resources: " + e);
            }
        }


        /// <summary>
        /// Keys are matched trimmed and lower-cased. A missing key throws inside the try and is
        /// ignored, and an empty localized value also falls back to the base table. If both lookups
        /// miss, the key is logged and returned as is, so a null key ends with null returned.
        /// </summary>
        public String GetString(string key)
        {
            string retString = string.Empty;

            try
            {
                if (LocalizedEntries != null)
                {
                    retString = LocalizedEntries[key.Trim().ToLower()];
                }
            }
            catch { }

            if (string.IsNullOrEmpty(retString))
            {
                try
                {
                    retString = BaseEntries[key.Trim().ToLower()];
                }
                catch
                { }
            }

            if (string.IsNullOrEmpty(retString))
            {
                Debug.LogError("Cannot find resource key: '" + key + "' ");
                retString = key;
            }

            return retString;
        }
    }
}
