using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Items;
using System;

namespace Zenvodor.XQuest1.Domain.Status
{
    /// <summary>
    /// Enemy entry for hero stats (killed/hurt) enemy list
    /// </summary>
    public class GameHeroStatsEnemy
    {
        /// <summary>
        /// The enemy character id
        /// </summary>
        public string CharId;

        /// <summary>
        /// The enemy type
        /// </summary>
        public XQConsts.EnemiesTypes EnemyType;

        /// <summary>
        /// The enemy char level
        /// </summary>
        public int CharLevel;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameHeroStatsEnemy" /> class.
        /// </summary>
        public GameHeroStatsEnemy()
        {
                
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameHeroStatsEnemy" /> class.
        /// </summary>
        /// <param name="enemy">The enemy.</param>
        public GameHeroStatsEnemy(Enemy enemy)
        {
            // CharLevel is not copied and stays 0 unless set separately.
            this.CharId = enemy.CharId;
            this.EnemyType = enemy.EnemyType;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(Object obj)
        {
            // Equality by CharId only; the same enemy type at different levels counts as one
            // entry.
            return (obj != null) && (obj is GameHeroStatsEnemy) && (((GameHeroStatsEnemy)obj).CharId == this.CharId);
        }
    }
}
