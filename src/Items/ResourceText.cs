using System;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Items
{
	//this class will load the text from the resources file, and put in the associated text object
	public class ResourceText : MonoBehaviour
	{
		//IMPORTANT - DO NOT CHANGE THE VALUE BECAUSE IT WILL FREAK OUT WITH YOUR UNITY SETUP
		public string OriginalText; //the original, untranslated text
		public string ResourceCode;

		private void Awake()
		{
			LoadLanguageResource();
		}

		/// <summary>
		/// Replaces the Text on this object with the translated string. An empty code, a missing
		/// string or any error leaves the existing text unchanged.
		/// </summary>
		public void LoadLanguageResource()
		{
			try
			{
				if (!string.IsNullOrEmpty(ResourceCode))
				{
					string text = null;
					// Codes with the "help" prefix are looked up in the help resources; all other
					// codes use the UI resources.
					if (ResourceCode.StartsWith("help"))
					{
						text = XHelpRes.GetString(ResourceCode);
					}
					else
					{
						text = XUIRes.GetString(ResourceCode);
					}

					if (!string.IsNullOrEmpty(text))
					{
						Text t = gameObject.GetComponent<Text>();
						if (t != null)
						{
							t.text = text;
						}
						else
						{
							LogHelper.LogDebug("RESOURCE TEXT IS NOT ATTACHED TO TEXT OBJECT: " + ResourceCode);
						}
					}
					else
					{
						LogHelper.LogDebug("RESOURCE STRING IS EMPTY: " + ResourceCode);
					}
				}
			}
			catch (Exception)
			{
				// Errors are logged with the code and never thrown, so one bad entry cannot stop
				// the Awake calls on other objects.
				LogHelper.LogDebug("Error loading resource: " + ResourceCode);
			}
		}
	}
}
