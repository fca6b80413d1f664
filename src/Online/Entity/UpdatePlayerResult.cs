/*
 * Player update result with only the inherited status and error fields.
 */
namespace Zenvodor.XQuest1.Online.Entity
{
	public class UpdatePlayerResult : BaseResult
	{
	}
}
