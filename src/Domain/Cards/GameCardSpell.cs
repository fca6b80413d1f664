/*
 * Defines spell cards and their effect values. A constructor sets SpellType, then Init resets the
 * target effects, the Effect object and the gold cost, lets GameCardSpellHelper.InitSpell fill the
 * stats for that type, and builds the localized name and a description formatted from Effect and
 * LengthTurns. Only SpellType and CurrentCastCount are serialized; everything else is rebuilt by
 * Init. Two spells are equal when their SpellType matches. GameCardSpellEffect is the bag of
 * numbers and flags that a spell's effect reads from.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Engine.Language;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Domain.Cards
{
    public class GameCardSpell : GameCard
    {
        [JsonProperty("st")] public XQConsts.SpellCardTypes SpellType;

        /// <summary>
        /// Written to JSON as "ccc", the remaining casts. InitForNewGame refills it to
        /// CastMaxCount.
        /// </summary>
        [JsonProperty("ccc")] public int CurrentCastCount;

        [JsonIgnore]
        [XmlIgnore]
        public string CharAnimation;
        
        [JsonIgnore]
        [XmlIgnore]
        public List<string> TargetEffects;
        
        [JsonIgnore]
        [XmlIgnore]
        public string ProjectileParticle;
        
        /// <summary>
        /// Not saved, so it is only valid after Init has run InitSpell.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int CastMaxCount;
        
        [JsonIgnore]
        [XmlIgnore]
        public float SfxDelay;
        
        [JsonIgnore]
        [XmlIgnore]
        public string SfxPreName;
        
        [JsonIgnore]
        [XmlIgnore]
        public string SfxPostName;
        
        /// <summary>
        /// Passive makes IsPassiveAbility true and blocks casting. Self and Traps make the spell
        /// self-cast only.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public SpellTargets Target;
        
        public enum SpellTargets
        {
            Self,
            Ally,
            Enemy,
            Passive,
            Traps,
            Evoked
        } // SpellTargets

        /// <summary>
        /// Range makes a spell self-cast only, whatever its Target.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public SpellAreas Area;
        
        public enum SpellAreas
        {
            Single,
            Range,
            Melee
        } // SpellAreas

        [JsonIgnore]
        [XmlIgnore]
        public SpellLengths Length;
        
        [JsonIgnore]
        [XmlIgnore]
        public int AreaSize;
        
        /// <summary>
        /// Supplies the turn count in many description formats.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int LengthTurns;
        
        [JsonIgnore]
        [XmlIgnore]
        public bool IsRemoveAtEndTurn;
        
        /// <summary>
        /// Replaced with a new instance on every Init, so values from an earlier initialization
        /// never carry over.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public GameCardSpellEffect Effect;
        
        public enum SpellLengths
        {
            Immediate,
            Passive,
            Turns,
            UntilHurt,
            UntilEnemyVisible,
        } // SpellLengths

        [JsonIgnore]
        [XmlIgnore]
        public bool IsEquipped;
        
        [JsonIgnore]
        [XmlIgnore]
        public bool IsEquippable;
        
        [JsonIgnore]
        [XmlIgnore]
        public int AIChancePct;


        /// <summary>
        /// Effect and TargetEffects stay null until Init runs. A description built before then hits
        /// the exception path.
        /// </summary>
        public GameCardSpell()
            : base()
        {

        }

        public GameCardSpell(XQConsts.SpellCardTypes spellType)
        {
            SpellType = spellType;
            Init();
        }

        public GameCardSpell(XQConsts.SpellCardTypes spellType, string assignedCardId)
        {
            SpellType = spellType;
            AssignedCardId = assignedCardId;
            Init();
        }

        public void Init()
        {
            InitStatsAndEffect();
            Name = GetCardName();
            Description = GetCardDescription();
        }

        /// <summary>
        /// Call only after Init. Otherwise CastMaxCount is still 0 and the spell starts with no
        /// casts.
        /// </summary>
        public void InitForNewGame()
        {
            CurrentCastCount = CastMaxCount;
        }

        [JsonIgnore]
        [XmlIgnore]
        public bool IsPassiveAbility
        {
            get
            {
                return Target == SpellTargets.Passive;
            }
        }

        /// <summary>
        /// For example, a Range spell aimed at Enemy still counts as self-cast because of the Area
        /// check.
        /// </summary>
        public bool IsSelfCastedOnly()
        {
            return Target == SpellTargets.Self
                   || Target == SpellTargets.Traps
                   || Area == SpellAreas.Range;
        }

        /// <summary>
        /// The answer depends only on Target. Passive abilities are never castable, and the caster
        /// is not consulted.
        /// </summary>
        public bool IsCastableInGame(LevelCharacter caster)
        {
            return !IsPassiveAbility;
        }

        /// <summary>
        /// Cast count, card id and effect values are ignored, so two copies of the same spell type
        /// compare equal.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o != null && (o is GameCardSpell))
            {
                var otherSpell = (GameCardSpell)o;

                return otherSpell.SpellType == SpellType;
            }

            return false;
        }

        /// <summary>
        /// For example, Fire1 gives "card-sp-Fire1".
        /// </summary>
        public override string GetImageFileNameNoPath()
        {
            string spellTypeName = SpellType.ToString();
            return "card-sp-" + spellTypeName;
        }
        
        /// <summary>
        /// Looks up "spell" plus the type plus "Name", for example "spellFire1Name". It falls back
        /// to the enum name when the result is empty or the lookup throws.
        /// </summary>
        string GetCardName()
        {
            try
            {
                string spellTypeName = SpellType.ToString();
                string name = XCardsRes.GetString("spell" + spellTypeName + "Name");
                if (string.IsNullOrEmpty(name))
                {
                    name = SpellType.ToString();
                }

                return name;
            }
            catch (Exception ex)
            {
                Debug.Log("Error getting spell name: " + ex);
            }

            return SpellType.ToString();
        }

        /// <summary>
        /// Loads "spell&lt;Type&gt;Desc" and fills its placeholders from GetCardDescParams. A null
        /// parameter array leaves the text unformatted. If formatting throws, the raw text already
        /// loaded is returned; if the lookup itself throws, an empty string is returned.
        /// </summary>
        string GetCardDescription()
        {
            string desc = string.Empty;

            try
            {
                desc = XCardsRes.GetString("spell" + SpellType.ToString() + "Desc");

                // spell parameters
                var parameters = GetCardDescParams();
                if (parameters != null)
                {
                    desc = XQHelper.FormatString(desc, parameters);
                }

                return desc;
            }
            catch (Exception ex)
            {
                Debug.Log("Error getting spell desc: " + ex);
            }

            return desc;
        }

        /// <summary>
        /// Each array lists values in the order the localized placeholders expect, read from Effect
        /// and LengthTurns, which InitSpell must have filled. Null means the text has no
        /// placeholders.
        /// </summary>
        private object[] GetCardDescParams()
        {
            // Reused by the Evoker cases to hold a temporary creature whose stats appear in the
            // text.
            Enemy enemy = null;

            switch (SpellType)
            {
                case XQConsts.SpellCardTypes.Fire1:
                    return new object[] { Effect.DirectDamage, Effect.DirectDamageDicesDefense };

                case XQConsts.SpellCardTypes.Fire2:
                    return new object[] { Effect.DirectDamage, LengthTurns };

                case XQConsts.SpellCardTypes.Fire3:
                    return new object[] { Effect.AbsoluteAttackDices, Effect.AbsoluteDefenseDices };

                case XQConsts.SpellCardTypes.Water1:
                    return new object[] { Effect.IncreaseDefenseDices, LengthTurns };

                case XQConsts.SpellCardTypes.Water2:
                    return new object[] { Effect.IncreaseLifePointsDirect };

                case XQConsts.SpellCardTypes.Water3:
                    return new object[] { LengthTurns };

                case XQConsts.SpellCardTypes.Air1:
                    return new object[] { LengthTurns };

                case XQConsts.SpellCardTypes.Air2:
                    return new object[] { Effect.IncreaseAttackActions };

                case XQConsts.SpellCardTypes.Air3:
                    // The percent sign is added here, so DecreaseMovementPct 50 shows as "50%".
                    return new object[] { Effect.DecreaseMovementPct + "%", LengthTurns };

                case XQConsts.SpellCardTypes.Nature1:
                    return new object[] { LengthTurns };

                case XQConsts.SpellCardTypes.Nature2:
                    return new object[] { LengthTurns };

                case XQConsts.SpellCardTypes.Nature3:
                    return new object[] { LengthTurns };

                case XQConsts.SpellCardTypes.Poison1:
                    return null;

                case XQConsts.SpellCardTypes.Poison2:
                    return new object[] { Effect.AbsoluteDefenseDices, LengthTurns };

                case XQConsts.SpellCardTypes.Poison3:
                    return new object[] { Effect.AbsoluteAttackDices, LengthTurns };

                case XQConsts.SpellCardTypes.Barbarian1:
                    return null;

                case XQConsts.SpellCardTypes.Barbarian2:
                    return new object[] { LengthTurns };

                case XQConsts.SpellCardTypes.Dwarf1:
                    return new object[] { Effect.IncreaseDisarmTrapDiceCount };

                case XQConsts.SpellCardTypes.Dwarf2:
                    return new object[] { Effect.IncreaseDefenseDices };

                // A throwaway Enemy of the evoked type supplies its attack dice, melee defense
                // dice, maximum HP and maximum movement, so the text follows that enemy's stats.
                case XQConsts.SpellCardTypes.Evoker1:
                    enemy = new Enemy(XQConsts.EnemiesTypes.evo_troll);
                    return new object[] { Effect.EvokeCreatureTurns, 
                        enemy.GetCurrentAttackDices(), 
                        enemy.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee),
                        enemy.GetMaxHealthPoints(), 
                        enemy.GetMaxMovementPoints() };

                case XQConsts.SpellCardTypes.Evoker2:
                    enemy = new Enemy(XQConsts.EnemiesTypes.evo_minotaur);
                    return new object[] { Effect.EvokeCreatureTurns, 
                        enemy.GetCurrentAttackDices(), 
                        enemy.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee),
                        enemy.GetMaxHealthPoints(), 
                        enemy.GetMaxMovementPoints() };

                case XQConsts.SpellCardTypes.Evoker3:
                    enemy = new Enemy(XQConsts.EnemiesTypes.evo_golem);
                    return new object[] { Effect.EvokeCreatureTurns, 
                        enemy.GetCurrentAttackDices(), 
                        enemy.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee),
                        enemy.GetMaxHealthPoints(), 
                        enemy.GetMaxMovementPoints() };

                // All three Druid spells share this format. Positive values get a plus sign: 2
                // shows as "+2", while 0 shows as "0" and -1 as "-1".
                case XQConsts.SpellCardTypes.Druid1:
                case XQConsts.SpellCardTypes.Druid2:
                case XQConsts.SpellCardTypes.Druid3:
                    return new object[] {   
                        ((Effect.TransformAtkValue <= 0) ? string.Empty : "+") + Effect.TransformAtkValue, 
                        ((Effect.TransformDefValue <= 0) ? string.Empty : "+") + Effect.TransformDefValue, 
                        ((Effect.TransformMovementValue <= 0) ? string.Empty : "+") + Effect.TransformMovementValue, 
                        Effect.TransformTurns };

                case XQConsts.SpellCardTypes.Assassin1:
                    return new object[] { Effect.DirectDamage, Effect.DirectDamageDicesDefense };

                case XQConsts.SpellCardTypes.Assassin2:
                    return new object[] { LengthTurns };

                case XQConsts.SpellCardTypes.Paladin1:
                    return new object[] { Effect.IncreaseLifePointsDirect };

                case XQConsts.SpellCardTypes.Paladin2:
                    return new object[] { Effect.IncreaseLifePointsDirect };

                case XQConsts.SpellCardTypes.Paladin3:
                    return new object[] { Effect.IncreaseDefenseDices, LengthTurns };

                case XQConsts.SpellCardTypes.Chaos1:
                    return new object[] { Effect.EvokeCreaturesCount, Effect.EvokeCreatureTurns };

                case XQConsts.SpellCardTypes.Chaos2:
                    return null;

                case XQConsts.SpellCardTypes.Chaos3:
                    return new object[] { Effect.IncreaseAttackDices, LengthTurns };

                case XQConsts.SpellCardTypes.Chaos4:
                    return new object[] { Effect.DecreaseMovementSteps, LengthTurns };

                case XQConsts.SpellCardTypes.Chaos5:
                    return new object[] { Effect.IncreaseAttackDices, LengthTurns };

                case XQConsts.SpellCardTypes.Chaos6:
                    return null;

                case XQConsts.SpellCardTypes.Chaos7:
                    return new object[] { Effect.DirectDamage, Effect.DirectDamageDicesDefense };

                default:
                    return null;
            }
        }

        /// <summary>
        /// The reset comes before InitSpell, so a second Init starts from an empty effect list, a
        /// fresh Effect and zero cost, not leftovers.
        /// </summary>
        protected void InitStatsAndEffect()
        {
            TargetEffects = new List<string>();
            Effect = new GameCardSpellEffect();
            GoldCost = 0;
            GameCardSpellHelper.InitSpell(this);
        }

        

        public int GetSellCost()
        {
            // sell for 75% of cost
            int cost = ((int)((float)GoldCost * 0.75f));

            // Worked example: GoldCost 150 gives 112.5, truncated to 112, then rounded down to
            // 110.
            cost -= (cost % 5); // round down to nearest 5

            return cost;
        }

    }

    /// <summary>
    /// Plain value holder read by spell logic and descriptions. Each field defaults to zero or
    /// false until GameCardSpellHelper assigns it.
    /// </summary>
    public class GameCardSpellEffect
    {
        public int DirectDamageDices;
        public int DirectDamage;
        public int DirectDamageDicesDefense;
        public int IncreaseLifePointsDices;
        public int IncreaseLifePointsDirect;
        public bool IsSkippingTurn;
        public bool IsDoubleMovementDices;
        public int IncreaseDefenseDices;
        public int IncreaseAttackDices;
        public int IncreaseAttackDicesIfKill;
        public bool IsRevealAndDisarmTraps;
        public float IncreaseGoldPct;
        public float IncreaseDisarmGoldFactor;
        public XQConsts.EnemiesTypes EvokeEnemyType;
        public int EvokeCreaturesCount;
        public int EvokedCreatureLevel;
        public int EvokeCreatureTurns;
        public int IncreaseAttackDefenseDiceEvoked;
        public int IncreaseLifePointsDirectEvoked;
        public int KillEvokedForHPPct;
        public int IncreaseAttackDiceUnder30PctHP;
        public int IncreaseDisarmTrapDiceCount;
        public bool IsPassOverTraps;
        public int IncreaseMovementStepsCount;
        public int IncreaseDefenseAttackDicesNearEvoked;
        public bool IsTransformToCreature;
        public XQConsts.EnemiesTypes TransformToCreatureType;
        public int TransformAtkValue;
        public int TransformDefValue;
        public int TransformHPValue;
        public int TransformMovementValue;
        public int TransformTurns;
        public int PassAndDamageEnemies;
        public int DefendNextAttacks;
        public bool IsDoubleDamage;
        public int JumpAndBackstabEnemy;
        public int BothCharsDamageDirect;
        public int DealPctDamageToNear;
        public int IncreaseMaxHP;
        public int IncreaseMaxMP;
        public int IncreaseDodgePct;
        public int IncreaseMissPct;
        public int IncreaseCriticalPct;
        public bool IsDispellEffects;
        public int DecreaseMovementSteps;
        public bool IsImmuneToMagic;
        public XQConsts.EquipSubCategories EffectWeaponType;
        public int IncreaseBaseAttackValueTransformed;
        public bool IsDoubleAttackActions;
        public int IncreaseMaxHPTransformed;
        public int IncreaseMaxHPEvoked;
        public bool IsRangedOnly;
        public int IncreaseAttackActions;
        public int DecreaseMovementPct;
        public int AbsoluteAttackDices;
        public int AbsoluteDefenseDices;

        public GameCardSpellEffect()
        {
            // Set to None explicitly, so spells with no weapon condition do not rely on the enum's
            // default value.
            EffectWeaponType = XQConsts.EquipSubCategories.None;
        }
    }
}
