/*
 * Sets each character's movement steps for a turn. Heroes roll as many movement dice as their
 * maximum movement points, keeping the dice on the hero and the total as steps, while other
 * characters simply get their maximum.
 */
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class MovementHandler
    {
        public static void CalculateResult(List<LevelCharacter> characters)
        {
            foreach (var character in characters)
            {
                if (character is Hero)
                {
                    var hero = (Hero) character;
                    int moveResult = 0;
                    hero.MoveDices = DiceHelper.GetMovementRollingResult(character.GetMaxMovementPoints(), out moveResult);
                    character.CurrentMovementSteps = moveResult;
                }
                else
                {
                    character.CurrentMovementSteps = character.GetMaxMovementPoints();
                }
            }
        }
    }
}
