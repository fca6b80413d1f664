/*
 * A data pair of an image name and an IsSpecial flag.
 */
namespace Zenvodor.XQuest1.Engine.Achievements
{
	public class AchievementTrophyItem
	{
		public bool IsSpecial;

		public string ImageName;
	}
}
