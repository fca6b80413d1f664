namespace Zenvodor.XQuest1.Online.Entity
{
	public class LoginResult : BaseResult
	{
		public LoginResult()
		{
			// InfoMessage stays null when the server sends no message.
			InfoMessage = null;
		}

		public string PlayerId { get; set; }       // the player id
		public string PassCode { get; set; }		// the password code
		public string PlayerName { get; set; }     // the player name
		public InfoMessage InfoMessage { get; set; } //contains a message for the player
	}
}
