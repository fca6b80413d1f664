using System;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Common.Storage;
using Object = System.Object;

namespace Zenvodor.XQuest1.Online.Entity
{

	//this object is sent from the server containing a message to deliver to all players.
	//Will be downloaded when checking for the version number. In case an error occurs, the method checkappversion will fail
	//so it will try to download it again the next time it starts.
	public class InfoMessage
	{
		public int MessageNum { get; set; }	//used to ignore duplicate messages
		public string MessageText { get; set; } //the message text
		public Boolean IsRead { get; set; }		//if it has been shown to the user already

	}




	/// <summary>
	/// Keeps a single message in one storage file; every store replaces the previous message.
	/// </summary>
	public class InfoMessagesStorage
	{
		private const string PREF_FOLDER = "messages";
		private const string PREF_NAME = "infmsgs";

		public static InfoMessage GetLastMessage()
		{
			try
			{
				if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
				{
					string s = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
					return ObjectHelper<InfoMessage>.JSonDeserialize(s);
				}
			}
			catch
			{
				//NOT IMPORTANT
			}
			// Null means either no stored message or a read or parse failure; the two cases cannot
			// be told apart.
			return null;
		}

		public static void StoreMessage(InfoMessage message)
		{
			try
			{
				//now store the json string to a file
				string jsonString = ObjectHelper<InfoMessage>.JSonSerialize(message);
				// Write failures are swallowed, so a message may be shown again on a later start.
				StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, jsonString);
			}
			catch
			{
				//NOT IMPORTANT
			}
		}
	}
}
