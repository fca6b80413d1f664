/*
 * Applies a used item card to a character and tells the caller what follow-up to show: an enemy
 * spawn, an effect, or nothing. Only the first matching item property, checked in a fixed order,
 * takes effect.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Engine.Achievements;
using Zenvodor.XQuest1.Items;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class ItemHandler
    {
        public enum ItemHandlerResults
        {
            None,
            SpawnEnemy,
            PlayEffect
        }

        /// <summary>
        /// Spawning changes no state here and is left to the caller. Healing and gold return None,
        /// so no effect is played for them, while any item matching none of the checks is added as
        /// lasting item effects.
        /// </summary>
        public static ItemHandlerResults HandleItemEffects(Level level, LevelCharacter targetChar, GameCardItem item)
        {
            ItemHandlerResults result = ItemHandlerResults.None;

            if (item.IsSpawnEnemy)
            {
                result = ItemHandlerResults.SpawnEnemy;
            }
            else if (item.IncreaseLifePointsNotOverMax > 0)
            {
                targetChar.IncreaseCurrentHealthPoints(item.IncreaseLifePointsNotOverMax, true);
            }
            else if (item.IncreaseGold > 0)
            {
                targetChar.IncreasePlayerGold(targetChar, item.IncreaseGold, 0f);
                // Gold is also reported to achievement tracking with the same amount.
                AchievementContext.GoldFound(item.IncreaseGold);
            }
            else if (item.IsDoubleAttacksActions)
            {
                targetChar.IncreaseCurrentAttackActions(1);
                result = ItemHandlerResults.PlayEffect;
            }
            else if (item.DiscoverTrapsByRange > 0)
            {
                level.DisarmTrapsByDistance(targetChar, item.DiscoverTrapsByRange);
                result = ItemHandlerResults.PlayEffect;
            }
            else
            {
                targetChar.AddItemEffects(item);
                result = ItemHandlerResults.PlayEffect;
            }

            return result;
        }
    }
}
