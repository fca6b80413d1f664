/*
 * Serializable per-player counters that GetAchievementValues reads as achievement progress.
 * Several fields back more than one achievement.
 */
using System;
using System.Collections.Generic;

using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Engine.Achievements
{
    [Serializable]
    public class AchievementStats
    {
		public long evokedCreaturesKilled;

		public long creaturesKilled;

		public long trapsDiscovered;

		public long trapsDisarmed;

		public long trapsArmed;

		public long spellsCasted;

		public long totalGoldFromSearch;

		public long totalGoldSpent;

		public long totalGoldFromSales;

		/// <summary>
		/// Only the element count is read as progress, and null counts as 0.
		/// </summary>
		public List<XQConsts.EquipCardTypes> purchasedEquipments;

		public long itemsSearched;

		public long itemsEmptyFound;

		public long itemsPassed;

		public long diceRolled;

		public long questSideCompleted;

		public long questSideHardcoreCompleted;

		public long maxArcaneItemsFound;
	}
}
