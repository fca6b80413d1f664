using System;
using System.Globalization;
using static Zenvodor.XQuest1.Common.XQConsts;
using Object = System.Object;

namespace Zenvodor.XQuest1.Online.Entity
{
	public class ListLevelsSingleResult
	{
		public string QuestId { get; set; }				//the q_id
		public string QuestStatus { get; set; }			//the q_status_code
		public string QuestTitle { get; set; }			//the q_title
		public string QuestSupportedCultures { get; set; }	//the q_culture
		public string QuestAuthor { get; set; }			//the q_author
		public string QuestDifficulty { get; set; }     //difficulty
		public int QuestSuggestedTeamSize { get; set; }	//the suggestedteam
		public int QuestLevelsCount { get; set; }		// the nolevels
		public Boolean IsPaidAppOnly { get; set; }		//if the quest is for the paid app only
		public Boolean IsZenvodorQuest { get; set; }			//if the quest is available in the official version
		public int QuestVersion { get; set; }			//q_lev_version
		public string QuestVersionDate { get; set; }
		public int DownloadsCount { get; set; }
		public int RatingsCount { get; set; }			//the NUMBER of ratings
		public double RatingsAvgValue { get; set; }		//avg downloadvalue calculated
		public int RatingIndicator { get; set; }		//the actual rating value calculated
		public Boolean IsZenvodorVerified { get; set; }		//only our set of levels can be verified
		public Boolean IsLevelsAutoGen { get; set; }		//determines whether the levels were genreted by algorithm
		public Boolean IsZenvodorFeatured { get; set; }			//if it's in featured

		//set by the screen
		public Boolean IsDownloaded { get; set; } //is set when downloading from the internet
		public Boolean IsNewVersion { get; set; }	//is set when getting it from the storage
		public DateTime DownloadDate { get; set; } //date when the level was downloaded for the first time (useful for sorting)


		/// <summary>
		/// Entries are equal when their QuestIds match, whatever their version or other fields, so
		/// list lookups match by quest only.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj != null && obj is ListLevelsSingleResult && QuestId == ((ListLevelsSingleResult)obj).QuestId;
		}

		//use this flag to show the TEST sign in the list, and also
		//the message telling the user to contact the author if the level didn't load or crash
		public Boolean IsTestVersion
		{
			get
			{
				// The comparison is case-sensitive; only "TEST" exactly marks a test version.
				return "TEST" == QuestStatus;
			}
		}

		public DateTime QuestVersionDateLocal
		{
			get
			{
				//convert from UTC to local
				DateTime dateUtc;
				// AssumeUniversal treats a timestamp without an offset as UTC before converting it
				// to local time.
				if (DateTime.TryParse(
						QuestVersionDate, 
						CultureInfo.InvariantCulture, 
						DateTimeStyles.AssumeUniversal, 
						out dateUtc))
				{
					return dateUtc.ToLocalTime();	//needed because QuestVersionDate will be an utc date sent from the server		
				}

				// A null, empty or unparsable date gives DateTime.MinValue instead of throwing.
				return DateTime.MinValue;
			}
		}
	}
}
