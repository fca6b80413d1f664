/*
 * Models an enemy character whose type determines its stats, equipment, prefab, icon and image
 * paths, and built-in spells. Level data can override its name, gold, dice and reward card.
 * Constructors set position and flags, then call Init, which creates an AI engine, loads stats and
 * default equipment, shrinks a boss's visual, builds the asset and applies visibility. The full
 * constructors then set health to maximum and add fixed spells. Fields are saved under short JSON
 * keys, while the AI engine is excluded from both JSON and XML.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Handlers;
using Zenvodor.XQuest1.Items.Domain;

using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Zenvodor.XQuest1.Items
{
    public class Enemy : LevelCharacter
    {
        [JsonProperty("et")]
        public XQConsts.EnemiesTypes EnemyType;

        [JsonProperty("iip")]
        public bool IsInPlay;

        [JsonProperty("evp")]
        public string EventParticles;

        /// <summary>
        /// Backing field; writing it directly does not update the visual, whereas the
        /// IsVisibleToHeroes setter does.
        /// </summary>
        [JsonProperty("ivh")]
        private bool _isVisibleToHeroes;

        /// <summary>
        /// Not serialised; Init creates a new engine.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public AIEngine AI;

        /// <summary>
        /// Leaves all fields at their defaults, and Init is not called.
        /// </summary>
        public Enemy()
        {

        }

        /// <summary>
        /// Calls base.Init rather than the override, so no AI engine, asset or visibility update is
        /// made, and health and spells are not set.
        /// </summary>
        public Enemy(XQConsts.EnemiesTypes enemyType)
        {
            this.EnemyType = enemyType;
            base.Init();
            InitStats();
        }

        public Enemy(XQConsts.EnemiesTypes enemyType, int row, int col, bool isHeroCreature, bool isBoss)
        {
            this.EnemyType = enemyType;
            this.Row = row;
            this.Col = col;
            this.IsHeroCreature = isHeroCreature;
            this.IsEnemyBoss = isBoss;
            SpriteRotation = LevelHelper.GetRandomCharacterRotation();
            Init();
            CurrentHealthPoints = GetMaxHealthPoints();
            AddFixedSpells();
        }

        public Enemy(MapItem assetChar, int row, int col)
        {
            // The enemy type is derived from the map item's name.
            this.EnemyType = LevelHelper.GetEnemyTypeByImagePath(assetChar.Item.Name);
            this.Row = row;
            this.Col = col;
            this.IsEnemyBoss = assetChar.IsSpecial;
            if (IsEnemyBoss)
            {
                // Bosses use the fixed editor rotation 0, while other enemies face a random
                // direction.
                SpriteRotation = LevelHelper.ConvertCharacterEditorRotation(0);
            }
            else
            {
                SpriteRotation = LevelHelper.GetRandomCharacterRotation();
            }
            // Empty or whitespace-only names are ignored.
            if (assetChar.SpecialCharName != null && assetChar.SpecialCharName.Trim().Length > 0)
            {
                this.Name = assetChar.SpecialCharName;
            }
            // Each override applies only when positive; zero or less leaves the field as it is.
            if (assetChar.PrizeGold > 0)
            {
                this.GoldPerKill = assetChar.PrizeGold;
            }
            if (assetChar.CustomAttackDice > 0)
            {
                this.CustomAttackDice = assetChar.CustomAttackDice;
            }
            if (assetChar.CustomDefenseDice > 0)
            {
                this.CustomDefenseDice = assetChar.CustomDefenseDice;
            }
            if (assetChar.PrizeCardId > 0)
            {
                this.RewardCardId = assetChar.PrizeCardId;
            }
            Init();
            // Set after Init so GetMaxHealthPoints sees the stats Init loaded.
            CurrentHealthPoints = GetMaxHealthPoints();
            AddFixedSpells();
        }

        [JsonProperty("ivhh")]
        public bool IsVisibleToHeroes
        {
            get { return _isVisibleToHeroes; }
            // The setter also runs when JSON is loaded, pushing the value to the visual if one
            // exists.
            set
            {
                _isVisibleToHeroes = value;
                UpdateVisibleToHeroes();
            }
        }

        public override void Init()
        {
            base.Init();
            this.AI = new AIEngine(this);
            InitStats();
            
            if (IsEnemyBoss)
            {
                this.visualScale = 0.91f;
            }
            
            // Visibility is applied after InitAsset, so a visual created there matches the stored
            // flag.
            InitAsset();
            UpdateVisibleToHeroes();
        }

        protected override GameObject GetPrefab()
        {
            // The whole key is lowercased; for example, skeleton_wizard gives
            // "char-enemy-skeleton_wizard".
            string res = ("char-enemy-" + EnemyType.ToString()).ToLower();
            return LevelPrefabs.Instance.GetGameMonsterPrefab(res);
        }

        public override string GetIconFile()
        {
            return "characters/monsters/" + GetIconFileNoPath();
        }

        public override string GetIconFileNoPath()
        {
            return "char-enemy-" + EnemyType.ToString().ToLower() + "-icon";
        }

        public override string GetImageFile()
        {
            return "characters/monsters/" + GetImageFileNoPath();
        }

        public override string GetImageFileNoPath()
        {
            return "char-enemy-" + EnemyType.ToString().ToLower();
        }

        protected override string GetCharacterName()
        {
            return EnemyStatsHelper.GetEnemyName(EnemyType);
        }

        protected override string GetCharacterDescription()
        {
            // Returns a single space, not an empty string.
            return " ";
        }

        protected override GameCardEquipment GetDefaultAttackWeapon()
        {
            return EnemyStatsHelper.GetEnemyWeapon(EnemyType);
        }

        protected override GameCardEquipment GetDefaultDefenseArmor()
        {
            return EnemyStatsHelper.GetEnemyArmor(EnemyType);
        }

        private void InitStats()
        {
            EnemyStatsHelper.InitEnemyStats(this, EnemyType);
            // Gold above 100 is rounded down to a multiple of 5, e.g. 123 becomes 120; 100 or less
            // is unchanged.
            if (GoldPerKill > 100)
            {
                GoldPerKill -= (GoldPerKill % 5);
            }

            // Replaces any existing equipment list with a fresh one holding the defaults.
            Equipments = new List<GameCardEquipment>();
            AddDefaultEquipment(Equipments);
        }

        public override void AddFixedSpells()
        {
            if (Spells == null)
            {
                Spells = new List<GameCardSpell>();
            }

            // Only fills an empty list, so repeated calls or loaded spells are not duplicated.
            if (Spells.Count == 0)
            {
                List<GameCardSpell> spells = GameCardSpellHelper.GetEnemySpells(this);
                if (spells != null && spells.Count > 0)
                {
                    foreach (GameCardSpell spell in spells)
                    {
                        spell.InitForNewGame();
                        Spells.Add(spell);
                    }
                }
            }
        }

        private void UpdateVisibleToHeroes()
        {
            if (Visual != null)
            {
                Visual.gameObject.SetActive(_isVisibleToHeroes);
            }
        }

        /// <summary>
        /// True only for the two wizard types.
        /// </summary>
        public override bool IsUsingWand()
        {
            return (this.EnemyType == XQConsts.EnemiesTypes.skeleton_wizard
                || this.EnemyType == XQConsts.EnemiesTypes.troll_wizard);
        }
    }
}
