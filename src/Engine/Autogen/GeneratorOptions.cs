/*
 * Holds the settings that drive autogen level generation, from room and corridor amounts and
 * difficulty to the boss and the enemy types allowed. Most settings are auto-properties that
 * serialize normally. The grid bounds are public fields left out of both XML and JSON, so they are
 * not persisted and must be set in code.
 */
using System.Collections.Generic;

namespace Zenvodor.XQuest1.Engine.Autogen
{
    public class GeneratorOptions
    {
        public int RoomsCount
        {
            get;
            set;
        }
        
        public bool SeparateHeroes2
        {
            get;
            set;
        }
        
        public bool SeparateHeroes4
        {
            get;
            set;
        }
        
        public int DifficultyLevel
        {
            get;
            set;
        }
            
        public int CorridorsFactor
        {
            get;
            set;
        }
        
        /// <summary>
        /// Because of these attributes, a freshly loaded options object has MaxCol and MaxRow at
        /// zero until code assigns them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public int MaxCol;
        
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public int MaxRow;
        
        public string BossEnemyType
        {
            get;
            set;
        }
        
        public string BossName
        {
            get;
            set;
        }
        
        public int BossPrizeGold
        {
            get;
            set;
        }
        
        public int BossPrizeCard
        {
            get;
            set;
        }
        
        /// <summary>
        /// Nullable, so a missing dice count can be told apart from an explicit zero.
        /// </summary>
        public int? BossAttackDices
        {
            get;
            set;
        }
        
        public int? BossDefenseDices
        {
            get;
            set;
        }
        
        public List<string> AllowedEnemiesTypes
        {
            get;
            set;
        }
        
        /// <summary>
        /// Starts the allowed-enemy list empty rather than null, so callers can add to it straight
        /// away.
        /// </summary>
        public GeneratorOptions()
        {
            this.AllowedEnemiesTypes = new List<string>();
        }
        
    }
}
