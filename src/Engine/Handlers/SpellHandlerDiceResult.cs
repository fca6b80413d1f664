/*
 * Holds a pre-rolled spell dice set and its total under short JSON names, so HandleSpellEffects
 * can apply that same roll.
 */
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Engine.Handlers
{
    public class SpellHandlerDiceResult
    {
        [JsonProperty("sd")]
        public List<DieRollResult> SpellDices;

        [JsonProperty("dr")]
        public int DiceResult;
    }
}
