/*
 * Rolls a character's trap-disarm dice when constructed, keeping each die and a single result die
 * under short JSON names; the character reference is not serialized.
 */
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class TrapHandler
    {
        [JsonIgnore]
        public LevelCharacter Character;

        #region ++++ S T A R T    D I S A R M    T R A P    R E S U L T ++++

        [JsonProperty("dr")]
        public DieRollResult DisarmResult;

        [JsonProperty("dd")]
        public List<DieRollResult> DisarmDices;

        public TrapHandler()
        {
            
        }

        public TrapHandler(LevelCharacter character)
        {
            Character = character;
            CalculateDisarmResult();
        }

        /// <summary>
        /// Public, so the same handler can reroll; the dice count is read from the character on
        /// each call, so Character must be set.
        /// </summary>
        public void CalculateDisarmResult()
        {
            DisarmDices = DiceHelper.GetDisarmRollingResult(Character.GetCurrentDisarmTrapDiceCount(), out DisarmResult);
        }

        #endregion --------  S T A R T    D I S A R M    T R A P    R E S U L T  --------
    }
}
