using Zenvodor.XQuest1.Items;
using System.Collections.Generic;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// Hero entry to hold killed and hurt enemies
    /// </summary>
    public class GameHeroStats
    {
		/// <summary>
		/// The character level previous
		/// </summary>
        public int CharLevelPrevious;
            
        /// <summary>
		/// The character level next
        /// </summary>
        public int CharLevelNext;
            
        /// <summary>
		/// The Xp start previous level
        /// </summary>
        public long XPStartPrevLevel;

        /// <summary>
		/// The Xp needed previous level
        /// </summary>
        public long XPNeededPrevLevel;

        /// <summary>
		/// The Xp previous
        /// </summary>
        public long XPPrevious;

        /// <summary>
		/// The Xp start current level
        /// </summary>
        public long XPStartCurrLevel;

        /// <summary>
		/// The Xp needed current level
        /// </summary>
        public long XPNeededCurrLevel;

        /// <summary>
		/// The Xp current
        /// </summary>
        public long XPCurrent;

        /// <summary>
        /// The Xp earned
        /// </summary>
        public long XPEarned;

        /// <summary>
        /// List of killed enemies in game
        /// </summary>
        public List<GameHeroStatsEnemy> KilledEnemies;

        /// <summary>
        /// List of hurt enemies in game (at least 1)
        /// </summary>
        public List<GameHeroStatsEnemy> HurtEnemies;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameHeroStats" /> class.
        /// </summary>
        public GameHeroStats()
        {
            // Both lists start empty; entries compare by enemy CharId, so Contains treats enemies
            // of the same id as duplicates.
            this.KilledEnemies = new List<GameHeroStatsEnemy>();
            this.HurtEnemies = new List<GameHeroStatsEnemy>();
        }
    }
}
