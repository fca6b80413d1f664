/*
 * Level fetch result that adds the downloaded level contents as text.
 */
namespace Zenvodor.XQuest1.Online.Entity
{
	public class GetLevelResult : BaseResult
	{
		public string LevelContents { get; set; }
	}
}
