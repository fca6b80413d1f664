namespace Zenvodor.XQuest1.Online.Entity
{
	/// <summary>
	/// Common status for server calls. The flags are independent, and nothing here keeps them
	/// mutually exclusive.
	/// </summary>
	public class BaseResult
	{

		//is everything ok?
		public bool IsOk { get; set; }

		public bool IsCancelled { get; set; }

		public bool HasError { get; set; }

		//error code
		public string ErrorCode { get; set; }

		//actual error message
		public string ErrorMessage { get; set; }

	}
}
