/*
 * A plain data holder pairing an achievement code with its display text and unlocked flag.
 */
namespace Zenvodor.XQuest1.Engine.Achievements
{
	public class AchievementListItem
	{
		public string Code
		{
			get;
			set;
		}

		public string Title
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public bool IsAchieved
		{
			get;
			set;
		}
	}
}
