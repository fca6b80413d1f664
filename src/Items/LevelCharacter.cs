/*
 * Defines the abstract base for every character on a level, holding both its saved game state
 * (position, health, action counters, cards and active effects) and the transient Unity objects
 * that draw it. Derived classes supply names, art, prefabs and default weapon and armor, and the
 * base combines equipment, passive spells, one-turn item effects and timed spell effects into
 * derived stats such as maximum health, movement, dice counts and percentages. A level drives it
 * through BeginTurn, the Set* action methods, MoveCharacter with StepUpdate called every frame,
 * and EndTurn. Damage flows through RemoveHealthPoints into Hurt or Kill, which animate through
 * Visual and update gold, stats and achievements. PrepareForSave and InitForNewGame bracket a
 * level, stripping transient state before saving and rebuilding defaults, health and fixed spells
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Engine.Achievements;
using System.Xml.Serialization;
using Newtonsoft.Json.Converters;
using static Zenvodor.XQuest1.Common.XQConsts;


namespace Zenvodor.XQuest1.Items
{
    /// <summary>
    /// Lets the XML serializer write and read the two concrete kinds through this abstract base
    /// type.
    /// </summary>
    [XmlInclude(typeof(Enemy))]
    [XmlInclude(typeof(Hero))]
    public abstract class LevelCharacter
    {
        /// <summary>
        /// Lifecycle state; only Normal and Moving count as playing, and Dead and Exited characters
        /// are skipped by InitAsset and IsMovementDestination.
        /// </summary>
        [JsonProperty("sts")]
        public XQConsts.CharStatuses Status;

        [JsonProperty("cid")]
        public string CharId;

        [JsonProperty("ih")]
        public bool IsHero;

        /// <summary>
        /// Marks a creature that fights on the heroes' side; with IsHero false and this true,
        /// IsMonster is false, so its kills give no gold and its damage counts as damage taken.
        /// </summary>
        [JsonProperty("ihc")]
        public bool IsHeroCreature;

        /// <summary>
        /// CharId of the hero that summoned this creature; Hurt and Kill look that hero up to
        /// credit it with enemies this creature harms.
        /// </summary>
        [JsonProperty("eci")]
        public string EvokerCharId;

        /// <summary>
        /// Remaining turns before a summoned creature dies by itself; zero means no limit, because
        /// CheckEvocationTurns only counts down values above zero.
        /// </summary>
        [JsonProperty("evts")]
        public int EvocationTurns;

        /// <summary>
        /// Facing in degrees about the vertical axis, also read by GetCurrentRotation for the
        /// backstab test; RotateCharacter and StepUpdate keep it in step with the visual.
        /// </summary>
        [JsonProperty("srr")]
        public float SpriteRotation;

        /// <summary>
        /// Backing store for CurrentHealthPoints; the field and the property are both written to
        /// JSON under separate keys.
        /// </summary>
        [JsonProperty("cuhp")]
        private int _currentHealthPoints;

        /// <summary>
        /// Logical grid position; during movement it jumps to the next square as soon as that step
        /// starts, before the visual has arrived.
        /// </summary>
        [JsonProperty("r")]
        public int Row;

        [JsonProperty("c")]
        public int Col;

        [JsonProperty("irfl")]
        public bool IsRemovedFromLevel;

        /// <summary>
        /// Backing store for CurrentAttackOrSearchActions; a single counter shared by attacking,
        /// searching an area and casting spells.
        /// </summary>
        [JsonProperty("caa")]
        private int _currentAttackOrSearchActions;

        [JsonProperty("cmm")]
        private int _currentMovementSteps;

        [JsonProperty("hcm")]
        private bool _hasCompletedMovement;

        /// <summary>
        /// Set once the character has started moving this turn; after that, attacking or casting
        /// ends the remaining movement.
        /// </summary>
        [JsonProperty("hmo")]
        public bool HasMoved;

        /// <summary>
        /// Stun flag set by Stun and cleared at EndTurn; IsTurnSkipped also reports true while any
        /// active spell effect skips turns.
        /// </summary>
        [JsonProperty("iskp")]
        public bool IsSkippingNextTurn;

        [JsonIgnore]
        [XmlIgnore]
        private bool _isSelected;

        [JsonProperty("spcat")]
        public List<XQConsts.SpellCategories> SpellsCategories;

        [JsonProperty("itms")]
        public List<GameCardItem> Items;

        [JsonProperty("spls")]
        public List<GameCardSpell> Spells;

        [JsonProperty("eqs")]
        public List<GameCardEquipment> Equipments;

        /// <summary>
        /// One-turn item effects; each is a clone made by AddItemEffects, and ClearItemEffects
        /// removes them at the start or end of a turn.
        /// </summary>
        [JsonProperty("itef")]
        public List<GameCardItem> ItemEffects;

        /// <summary>
        /// Active timed spell effects; each is a clone made by AddSpellEffects, expired by
        /// ClearSpellEffects or by Hurt depending on its length type.
        /// </summary>
        [JsonProperty("spef")]
        public List<GameCardSpell> SpellEffects;

        [JsonProperty("itra")]
        public bool IsTransformed;

        [JsonProperty("itrac")]
        public XQConsts.EnemiesTypes TransformationCreature;

        /// <summary>
        /// Effect of the current transformation; its TransformHPValue, TransformMovementValue,
        /// TransformAtkValue and TransformDefValue shift the derived stats while IsTransformed is
        /// true.
        /// </summary>
        [JsonProperty("itcsp")]
        public GameCardSpellEffect TransformationEffect;

        /// <summary>
        /// Turns left in a transformation; only heroes count it down, in CheckTransformationTurns.
        /// </summary>
        [JsonProperty("tspsa")]
        public int TransformationTurns;

        /// <summary>
        /// Squares still to walk, each as a two-element {row, col} array; StepUpdate removes the
        /// head as each step begins.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        protected List<int[]> movingPath;

        [JsonProperty("nm")]
        public string Name;
        
        [JsonIgnore]
        [XmlIgnore]
        public string Description;

        /// <summary>
        /// When above zero, replaces the equipment-based starting value in GetCurrentAttackDices;
        /// later bonuses are still added to it.
        /// </summary>
        [JsonProperty("ccad")]
        public int CustomAttackDice;

        /// <summary>
        /// When above zero, replaces the equipment-based starting value in GetCurrentDefenseDices;
        /// later bonuses are still added to it.
        /// </summary>
        [JsonProperty("ccdd")]
        public int CustomDefenseDice;

        [JsonProperty("ieb")]
        public bool IsEnemyBoss;

        [JsonProperty("spcds")]
        public int RewardCardId;

        [JsonIgnore]
        [XmlIgnore]
        public string SfxDeathName;

        [JsonIgnore]
        [XmlIgnore]
        public string SfxHurtName;

        [JsonIgnore]
        [XmlIgnore]
        public string SfxSteps;

        /// <summary>
        /// Reset to false by BeginTurn; not read anywhere in this class.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool HasBeenPassedOver;

        /// <summary>
        /// Base gold a monster awards its killer before that attacker's gold factor is applied in
        /// IncreasePlayerGold.
        /// </summary>
        [JsonProperty("gpk")]
        public int GoldPerKill;

        /// <summary>
        /// Starting point for GetMaxHealthPoints before equipment, passive spells and
        /// transformation add to it.
        /// </summary>
        [JsonProperty("bhp")]
        public int BaseHealthPoints;

        /// <summary>
        /// Starting point for GetMaxMovementPoints before equipment, spell effects and
        /// transformation adjust it.
        /// </summary>
        [JsonProperty("bmov")]
        public int BaseMovePoints;

        [JsonIgnore]
        [XmlIgnore]
        public int FreeSpellCategories;

        [JsonIgnore]
        [XmlIgnore]
        public bool HasFixedSpellCategory;

        [JsonIgnore]
        [XmlIgnore]
        public XQConsts.SpellCategories FixedSpellCategory;

        [JsonIgnore]
        [XmlIgnore]
        public int BaseDisarmTrapsDiceCount;

        /// <summary>
        /// Plain accessor with no clamping; limits are enforced by RemoveHealthPoints and
        /// IncreaseCurrentHealthPoints.
        /// </summary>
        [JsonProperty("cuhpp")]
        public int CurrentHealthPoints
        {
            get
            {
                return _currentHealthPoints;
            }
            set
            {
                this._currentHealthPoints = value;
            }
        }

        /// <summary>
        /// Derived only from the two flags: a monster is anything that is neither a hero nor a hero
        /// creature; it has no setter.
        /// </summary>
        [JsonProperty("immm")]
        public bool IsMonster
        {
            get
            {
                return !IsHero && !IsHeroCreature;
            }
        }

        /// <summary>
        /// Each assignment also refreshes the on-screen action icons through UpdateActionsIcons,
        /// even when the value does not change.
        /// </summary>
        [JsonProperty("caaa")]
        public int CurrentAttackOrSearchActions
        {
            get
            {
                return _currentAttackOrSearchActions;
            }
            set
            {
                // Stored before the refresh so the scene reads the new count.
                this._currentAttackOrSearchActions = value;
                this.UpdateActionsIcons();
            }
        }

        /// <summary>
        /// Like the actions counter, every write refreshes the action icons; StepUpdate writes it
        /// once per square walked.
        /// </summary>
        [JsonProperty("cmmm")]
        public int CurrentMovementSteps
        {
            get
            {
                return _currentMovementSteps;
            }
            set
            {
                this._currentMovementSteps = value;
                this.UpdateActionsIcons();
            }
        }

        /// <summary>
        /// Together with CurrentMovementSteps this gates IsMovementAllowed; writes also refresh the
        /// action icons.
        /// </summary>
        [JsonProperty("hcmm")]
        public bool HasCompletedMovement
        {
            get
            {
                return _hasCompletedMovement;
            }
            set
            {
                this._hasCompletedMovement = value;
                this.UpdateActionsIcons();
            }
        }

        /// <summary>
        /// True for Normal and Moving; InitAsset and IsMovementDestination use it to ignore dead or
        /// exited characters.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsPlaying
        {
            get
            {
                return Status == XQConsts.CharStatuses.Normal || Status == XQConsts.CharStatuses.Moving;
            }
        }

        /// <summary>
        /// Changing the value creates or destroys the selection highlight; assigning false always
        /// stops this character's step sound, even if it was already false.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Checked so that repeated assignments of true do not create a second highlight
                // object.
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    UpdateSelectedStatus();
                }
                if (!this._isSelected)
                {
                    this.StopStepsSfx();
                }
            }
        }

        /// <summary>
        /// Scene component that draws this character; null until InitAsset runs, and most visual
        /// methods do nothing while it is null.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public LevelCharacterVisual Visual;

        /// <summary>
        /// Item limit before equipment bonuses; GetCurrentMaxItemsCount adds IncreaseMaxItemsCount
        /// from each equipment card.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int BaseMaxItemsCount;

        /// <summary>
        /// Highlight object created by UpdateSelectedStatus and destroyed when the character is
        /// deselected.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        private GameObject currentHighlight;

        [JsonIgnore]
        [XmlIgnore]
        private Vector3 tmpProjectileTarget;

        [JsonIgnore]
        [XmlIgnore]
        private const float HIGHLIGHT_SCALE = 1.1f;

        [JsonIgnore]
        [XmlIgnore]
        private const int ZORDER_HIGHLIGHT = 1;

        [JsonIgnore]
        [XmlIgnore]
        private const int ZORDER_BASE = 5;

        [JsonIgnore]
        [XmlIgnore]
        private const int ZORDER_HPBAR = 6;

        [JsonIgnore]
        [XmlIgnore]
        private const int ZORDER_SPRITE = 8;

        [JsonIgnore]
        [XmlIgnore]
        private const int ZORDER_ACTIONS = 10;

        [JsonIgnore]
        [XmlIgnore]
        private const int ZORDER_EFFECTS = 15;

        [JsonIgnore]
        [XmlIgnore]
        private const int ZORDER_TEXTS = 16;

        /// <summary>
        /// Uniform scale applied in InitAsset; a value of zero falls back to 0.88 there.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        protected float visualScale;

        /// <summary>
        /// Used by Init to fill Name when it is null or empty after loading.
        /// </summary>
        protected abstract string GetCharacterName();
        protected abstract string GetCharacterDescription();

        public abstract string GetIconFile();
        public abstract string GetIconFileNoPath();
        public abstract string GetImageFile();
        public abstract string GetImageFileNoPath();
        /// <summary>
        /// Supplies the weapon added by AddDefaultEquipment and returned by
        /// GetCurrentEquipmentByCategory when no weapon is equipped.
        /// </summary>
        protected abstract GameCardEquipment GetDefaultAttackWeapon();
        protected abstract GameCardEquipment GetDefaultDefenseArmor();
        /// <summary>
        /// Called by InitForNewGame right after Spells is replaced with an empty list, so it
        /// rebuilds the spell list from scratch.
        /// </summary>
        public abstract void AddFixedSpells();
        protected abstract GameObject GetPrefab();
        /// <summary>
        /// Decides whether the parameterless GetCurrentAttackDices counts the attack as Magic
        /// rather than Melee.
        /// </summary>
        public abstract bool IsUsingWand();

        /// <summary>
        /// Raised by StepUpdate once the last queued square is reached, and by
        /// TriggerMovementCompleted on request.
        /// </summary>
        public event LevelCharacterDelegate MovementCompleted;
        /// <summary>
        /// Raised as each step begins and by JumpToLocation; in StepUpdate a false return stops the
        /// rest of the path.
        /// </summary>
        public event LocationChangedDelegate LocationChanged;

        /// <summary>
        /// Gives every new character a fresh GUID as CharId, the identity used by Equals and by
        /// step-sound ownership, and empty card lists so later code can iterate them.
        /// </summary>
        public LevelCharacter()
        {
            CharId = Guid.NewGuid().ToString();
            Status = XQConsts.CharStatuses.Normal;
            Items = new List<GameCardItem>();
            Spells = new List<GameCardSpell>();
            SpellsCategories = new List<XQConsts.SpellCategories>();
            Equipments = new List<GameCardEquipment>();
            ItemEffects = new List<GameCardItem>();
            SpellEffects = new List<GameCardSpell>();
        }

        /// <summary>
        /// Run after construction or deserialization: fills Name and Description from the subclass
        /// when empty, replaces any null list with an empty one, then initializes every card in all
        /// five lists.
        /// </summary>
        public virtual void Init()
        {
            // Name is saved to JSON, so a stored name is kept and only a missing one is
            // regenerated.
            if (string.IsNullOrEmpty(this.Name))
            {
                this.Name = this.GetCharacterName();
            }
            // Description is never serialized, so after loading it is always empty and is rebuilt
            // here.
            if (string.IsNullOrEmpty(this.Description))
            {
                this.Description = this.GetCharacterDescription();
            }
            // A deserializer can leave lists null; creating them here lets the loops below and
            // later derived-stat methods run without null checks.
            if (this.Items == null)
            {
                this.Items = new List<GameCardItem>();
            }
            if (this.Spells == null)
            {
                this.Spells = new List<GameCardSpell>();
            }
            if (this.SpellsCategories == null)
            {
                this.SpellsCategories = new List<XQConsts.SpellCategories>();
            }
            if (this.Equipments == null)
            {
                this.Equipments = new List<GameCardEquipment>();
            }
            if (this.ItemEffects == null)
            {
                this.ItemEffects = new List<GameCardItem>();
            }
            if (this.SpellEffects == null)
            {
                this.SpellEffects = new List<GameCardSpell>();
            }
            foreach (GameCardItem itemCard in this.Items)
            {
                itemCard.Init();
            }
            foreach (GameCardSpell spellCard in this.Spells)
            {
                spellCard.Init();
            }
            foreach (GameCardEquipment equipCard in this.Equipments)
            {
                equipCard.Init();
            }
            foreach (GameCardItem itemCard in this.ItemEffects)
            {
                itemCard.Init();
            }
            foreach (GameCardSpell spellCard in this.SpellEffects)
            {
                spellCard.Init();
            }
        }

        /// <summary>
        /// Builds the scene objects for a playing character: a standard container at the grid
        /// square, the subclass prefab as its inner visual, both sharing position and facing. Dead
        /// or exited characters get no visual, so Visual stays null.
        /// </summary>
        public virtual void InitAsset()
        {
            if (IsPlaying)
            {
                // The Rect's x and y hold the square's world X and Z; the character is placed just
                // above the floor at height 0.003.
                Rect location = LevelHelper.GetCharacterLocation(this.Row, this.Col);
                Vector3 charPosition = new Vector3(location.x, 0.003f, location.y);
                Quaternion charRotation = Quaternion.Euler(new Vector3(0, this.SpriteRotation, 0));
                GameObject charVisualPrefab = GetPrefab();
                // Visual.Character is set before Visual.Init so the component can refer back to
                // this character while initializing.
                this.Visual = GameObject.Instantiate(LevelPrefabs.Instance.CharacterStd, charPosition, charRotation).GetComponent<LevelCharacterVisual>();
                this.Visual.Character = this;
                this.Visual.Visual = GameObject.Instantiate(charVisualPrefab, charPosition, charRotation);
                this.Visual.Init();
                // Lets a subclass set its own scale earlier; otherwise 0.88 is used, so a
                // character is drawn at 88 percent size.
                if (visualScale == 0)
                {
                    visualScale = 0.88f;
                }
                this.Visual.transform.localScale = new Vector3(visualScale, visualScale, visualScale);
                // Runs last so an override can attach equipment to the finished visual.
                InitEquipmentVisual();
            }
        }

        public virtual void InitEquipmentVisual()
        {
            // NOOP
        }

        /// <summary>
        /// Strips per-level state before saving. The status rules run in order, so later ones win:
        /// dead characters lose their carried items, living ones return to Normal, outside hardcore
        /// mode even the dead return to Normal, and a completed quest resets status and empties
        /// items.
        /// </summary>
        public virtual void PrepareForSave(bool isQuestCompleted)
        {
            // Items are cleared before the hardcore check, so a dead character loses its items
            // even if the next check revives it.
            if (this.Status == CharStatuses.Dead)
            {
                this.Items = new List<GameCardItem>();
            }
            if (this.Status != CharStatuses.Dead)
            {
                this.Status = CharStatuses.Normal;
            }
            if (XQContext.IsHardcoreMode == false)
            {
                // Back to normal in all levels except hardcore missions
                this.Status = CharStatuses.Normal;
            }
            if (isQuestCompleted)
            {
                // Items should belong to char outside quest, not in campaign
                this.Status = CharStatuses.Normal;
                this.Items = new List<GameCardItem>();
            }
            this.SpriteRotation = 0;
            this.IsRemovedFromLevel = false;
            // Going through the property removes any selection highlight and stops this
            // character's step sound.
            this.IsSelected = false;
            // Zero health is the marker InitForNewGame uses to refill health to maximum on the
            // next level.
            this.CurrentHealthPoints = 0;
            this.CurrentAttackOrSearchActions = 0;
            this.HasMoved = false;
            this.HasCompletedMovement = false;
            this.CurrentMovementSteps = 0;
            this.IsSkippingNextTurn = false;
            this.IsTransformed = false;
            this.TransformationEffect = null;
            this.TransformationTurns = 0;
            this.SpellEffects = new List<GameCardSpell>();
            this.ItemEffects = new List<GameCardItem>();
            // Default weapon and armor are flagged IsHeroDefault and removed so only real
            // equipment is saved; InitForNewGame adds defaults back.
            this.RemoveDefaultEquipment();
        }

        /// <summary>
        /// Prepares a saved character for a new level: normalizes status as PrepareForSave does,
        /// restores default weapon and armor where those slots are empty, refills health when
        /// requested or when it was saved as zero, clears counters and effects, and rebuilds fixed
        /// spells.
        /// </summary>
        public virtual void InitForNewGame(bool isStatsRestored)
        {
            if (this.Status != CharStatuses.Dead)
            {
                this.Status = CharStatuses.Normal;
            }
            if (XQContext.IsHardcoreMode == false)
            {
                // Back to normal in all levels except hardcore missions
                this.Status = CharStatuses.Normal;
            }
            if (this.Equipments == null)
            {
                this.Equipments = new List<GameCardEquipment>();
            }
            // Defaults go in before health is computed, because GetMaxHealthPoints reads equipment
            // bonuses.
            this.AddDefaultEquipment(this.Equipments);
            this.SpriteRotation = 0;
            // Example: with isStatsRestored false and saved health 0 (as PrepareForSave leaves
            // it), health becomes the maximum; a nonzero carried value is kept as is.
            if (isStatsRestored || this.CurrentHealthPoints == 0)
            {
                this.CurrentHealthPoints = this.GetMaxHealthPoints();
            }
            this.IsRemovedFromLevel = false;
            this.IsSelected = false;
            this.CurrentAttackOrSearchActions = 0;
            this.HasMoved = false;
            this.HasCompletedMovement = false;
            this.CurrentMovementSteps = 0;
            this.IsSkippingNextTurn = false;
            this.SpellEffects = new List<GameCardSpell>();
            this.ItemEffects = new List<GameCardItem>();
            // Replacing the list means only the spells that AddFixedSpells adds are present
            // afterwards.
            this.Spells = new List<GameCardSpell>();
            this.AddFixedSpells();
            if (this.Spells != null)
            {
                foreach (GameCardSpell spell in this.Spells)
                {
                    spell.InitForNewGame();
                }
            }
        }

        /// <summary>
        /// Sums base health, positive IncreaseMaxLifeAmount from each equipment card, positive
        /// IncreaseMaxHP from passive spells, and while transformed IncreaseMaxHPTransformed and
        /// the transformation's HP value. Example: base 20, armor +5, passive +3 gives 28;
        /// transformed with a transformation value of -8 gives 20.
        /// </summary>
        public int GetMaxHealthPoints()
        {
            int maxHPPoints = this.BaseHealthPoints;
            if (this.Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    // Only positive bonuses count; zero or negative equipment values are ignored
                    // here.
                    if (equip.Effect.IncreaseMaxLifeAmount > 0)
                    {
                        maxHPPoints = maxHPPoints + equip.Effect.IncreaseMaxLifeAmount;
                    }
                }
            }
            if (this.Spells != null)
            {
                foreach (GameCardSpell spell in this.Spells)
                {
                    if (spell.IsPassiveAbility)
                    {
                        if (spell.Effect.IncreaseMaxHP > 0)
                        {
                            maxHPPoints = maxHPPoints + spell.Effect.IncreaseMaxHP;
                        }
                        if (IsTransformed && spell.Effect.IncreaseMaxHPTransformed > 0)
                        {
                            maxHPPoints = maxHPPoints + spell.Effect.IncreaseMaxHPTransformed;
                        }
                    }
                }
            }
            // Unlike the bonuses above, this value may be negative, so a transformation can lower
            // maximum health.
            if (IsTransformed && TransformationEffect != null && TransformationEffect.TransformHPValue != 0)
            {
                maxHPPoints = maxHPPoints + TransformationEffect.TransformHPValue;
            }
            return maxHPPoints;
        }

        /// <summary>
        /// Adjusts base movement by equipment, passive spells and active spell effects, then the
        /// transformation, and never returns less than 1. The order matters because doubling and
        /// percentage cuts act on the running total.
        /// </summary>
        public int GetMaxMovementPoints()
        {
            int maxMovPoints = this.BaseMovePoints;
            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect.IncreaseMovementCount > 0)
                    {
                        maxMovPoints = maxMovPoints + equip.Effect.IncreaseMovementCount;
                    }
                    // The decrease is subtracted through Math.Abs, so its sign does not matter
                    // once it is positive.
                    if (equip.Effect.DecreaseMovementCount > 0)
                    {
                        maxMovPoints = maxMovPoints - Math.Abs(equip.Effect.DecreaseMovementCount);
                    }
                }
            }
            if (Spells != null)
            {
                foreach (GameCardSpell spell in Spells)
                {
                    if (spell.IsPassiveAbility)
                    {
                        if (spell.Effect.IncreaseMovementStepsCount > 0)
                        {
                            maxMovPoints = maxMovPoints + spell.Effect.IncreaseMovementStepsCount;
                        }
                    }
                }
            }
            if (this.SpellEffects != null)
            {
                // Each active effect is applied in list order, so a doubling effect also doubles
                // bonuses from effects earlier in the list but not later ones.
                foreach (GameCardSpell spell in this.SpellEffects)
                {
                    if (spell.Effect.IncreaseMovementStepsCount > 0)
                    {
                        maxMovPoints = maxMovPoints + spell.Effect.IncreaseMovementStepsCount;
                    }
                    if (spell.Effect.DecreaseMovementSteps > 0)
                    {
                        maxMovPoints = maxMovPoints - spell.Effect.DecreaseMovementSteps;
                    }
                    if (spell.Effect.IsDoubleMovementDices)
                    {
                        maxMovPoints = maxMovPoints * 2;
                    }
                    // Example: 6 points with a 50 percent cut removes 3, leaving 3; 5 points with
                    // 50 percent gives 2.5, which Convert.ToInt32 rounds to the even number 2,
                    // leaving 3.
                    if (spell.Effect.DecreaseMovementPct > 0)
                    {
                        int percentAmount = System.Convert.ToInt32((maxMovPoints / 100f) * spell.Effect.DecreaseMovementPct);
                        maxMovPoints = maxMovPoints - percentAmount;
                    }
                }
            }
            if (this.IsTransformed && this.TransformationEffect != null && this.TransformationEffect.TransformMovementValue != 0)
            {
                maxMovPoints = maxMovPoints + this.TransformationEffect.TransformMovementValue;
            }
            // Floor of 1 so heavy penalties never leave a character unable to move at all.
            if (maxMovPoints < 1)
            {
                maxMovPoints = 1;
            }
            return maxMovPoints;
        }

        /// <summary>
        /// Resets per-turn flags and grants one action. Movement is recalculated before expired
        /// effects are cleared, so it still uses last turn's effects; start-of-turn spell triggers
        /// then run and may add actions on top of the one given here.
        /// </summary>
        public virtual void BeginTurn(bool levelHasPlayingEnemies)
        {
            this.Status = XQConsts.CharStatuses.Normal;
            this.HasMoved = false;
            this.HasCompletedMovement = false;
            this.HasBeenPassedOver = false;
            // Set before ClearSpellEffects so IncreaseAttackActions and IsDoubleAttackActions add
            // to it; example: 1 + 1 from a doubling effect gives 2.
            this.CurrentAttackOrSearchActions = 1;
            // Only non-heroes get movement recalculated here; a hero's CurrentMovementSteps is
            // left unchanged by this method.
            if (IsHero == false)
            {
                this.CurrentMovementSteps = this.GetMaxMovementPoints();
            }
            this.ClearItemEffects(false);
            this.ClearSpellEffects(false, levelHasPlayingEnemies);
        }

        /// <summary>
        /// Clears the stun, expires end-of-turn item and spell effects, ticks the summon and
        /// transformation timers, and finally zeroes all remaining movement and actions.
        /// </summary>
        public void EndTurn(bool levelHasPlayingEnemies)
        {
            IsSkippingNextTurn = false;
            this.ClearItemEffects(true);
            this.ClearSpellEffects(true, levelHasPlayingEnemies);
            this.CheckEvocationTurns();
            this.CheckTransformationTurns();
            // Last, so nothing left over from this turn can be used after it ends.
            this.ConsumeAllActions();
        }

        /// <summary>
        /// Removes all active item and spell effects at once, without running any start-of-turn
        /// triggers or turn countdowns.
        /// </summary>
        public void DispelEffects()
        {
            if (this.ItemEffects != null)
            {
                this.ItemEffects.Clear();
            }
            if (this.SpellEffects != null)
            {
                this.SpellEffects.Clear();
            }
        }

        /// <summary>
        /// Backward loop so RemoveAt does not skip elements. At the start of a turn (false) it
        /// removes effects not flagged for end-of-turn removal; at the end of a turn (true) it
        /// removes those that are, so each item effect lasts at most until its phase next comes
        /// round.
        /// </summary>
        private void ClearItemEffects(bool isEndTurn)
        {
            for (int i = this.ItemEffects.Count - 1; i >= 0; i--)
            {
                if (isEndTurn == this.ItemEffects[i].IsRemovedEndOfTurn())
                {
                    this.ItemEffects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// At turn start, first applies each active effect's triggers (damage, healing, extra
        /// actions, converting a kill bonus into a one-turn attack bonus), then expires effects by
        /// length type. Turn-based effects only count down in the phase that matches
        /// IsRemoveAtEndTurn.
        /// </summary>
        private void ClearSpellEffects(bool isEndTurn, bool levelHasPlayingEnemies)
        {
            if (this.SpellEffects != null)
            {
                for (int i = this.SpellEffects.Count - 1; i >= 0; i--)
                {
                    GameCardSpell spell = this.SpellEffects[i];
                    if (!isEndTurn)
                    {
                        // Damage goes through the level so that death checks and visuals are
                        // handled there, with no attacker.
                        if (spell.Effect.DirectDamage > 0)
                        {
                            Level.Instance.RemoveCharacterLife(this, null, spell.Effect.DirectDamage, null);
                        }
                        if (spell.Effect.IncreaseLifePointsDirect > 0)
                        {
                            this.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirect, true);
                        }
                        if (spell.Effect.IncreaseAttackActions > 0)
                        {
                            IncreaseCurrentAttackActions(spell.Effect.IncreaseAttackActions);
                        }
                        // Turns the stored kill reward into a fresh one-turn effect granting that
                        // many attack dice and drops the original entry; the new entry is appended
                        // at the end of the list.
                        if (spell.Effect.IncreaseAttackDicesIfKill > 0)
                        {
                            this.SpellEffects.RemoveAt(i);

                            GameCardSpell newSpell = new GameCardSpell(spell.SpellType);
                            newSpell.Init();
                            newSpell.Effect.IncreaseAttackDicesIfKill = 0;
                            newSpell.Effect.IncreaseAttackDices = spell.Effect.IncreaseAttackDicesIfKill;
                            newSpell.Length = GameCardSpell.SpellLengths.Turns;
                            newSpell.LengthTurns = 1;
                            newSpell.IsRemoveAtEndTurn = true;
                            this.SpellEffects.Add(newSpell);
                        }
                        if (spell.Effect.IsDoubleAttackActions)
                        {
                            IncreaseCurrentAttackActions(1);
                        }
                    }
                    if (spell.Length == GameCardSpell.SpellLengths.Turns)
                    {
                        // Example: LengthTurns 2 with IsRemoveAtEndTurn true drops to 1 at the
                        // first EndTurn and is removed at the second; BeginTurn leaves it
                        // untouched.
                        if (spell.IsRemoveAtEndTurn == isEndTurn)
                        {
                            spell.LengthTurns--;
                            if (spell.LengthTurns == 0)
                            {
                                this.SpellEffects.RemoveAt(i);
                            }
                        }
                    }
                    else if (spell.Length == GameCardSpell.SpellLengths.UntilEnemyVisible)
                    {
                        // This length type stays only while the level still has playing enemies
                        // and is dropped on the next pass once there are none.
                        if (levelHasPlayingEnemies == false)
                        {
                            this.SpellEffects.RemoveAt(i);
                        }
                    }
                    else if (spell.Length == GameCardSpell.SpellLengths.UntilHurt)
                    {
                        // NOOP
                    }
                }
            }
        }

        /// <summary>
        /// Counts down a summoned creature's lifetime at each EndTurn; when it reaches zero,
        /// removes all current health through the level and lets the level re-check its state.
        /// Example: 2 turns means it dies at the second EndTurn. Errors are only logged.
        /// </summary>
        private void CheckEvocationTurns()
        {
            try
            {
                if (EvocationTurns > 0)
                {
                    EvocationTurns--;
                    if (EvocationTurns == 0)
                    {
                        Level.Instance.RemoveCharacterLife(this, null, this.CurrentHealthPoints, null);
                        Level.Instance.CheckLevel(this);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        /// <summary>
        /// Counts down only a hero's transformation; at zero the hero changes back and a light
        /// particle is played on its square. Errors are only logged.
        /// </summary>
        private void CheckTransformationTurns()
        {
            try
            {
                if (this is Hero && TransformationTurns > 0)
                {
                    TransformationTurns--;
                    if (TransformationTurns == 0)
                    {
                        ((Hero)this).TransformToNormal(true);
                        Level.Instance.GetSquareAtLocation(Row, Col).CreateParticle(this, "EffectRitualBlueLight", null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }

        /// <summary>
        /// Base disarm dice plus positive IncreaseDisarmTrapDiceCount from passive spells.
        /// </summary>
        public int GetCurrentDisarmTrapDiceCount()
        {
            int diceCount = this.BaseDisarmTrapsDiceCount;
            if (this.Spells != null)
            {
                foreach (GameCardSpell spell in this.Spells)
                {
                    if (spell.IsPassiveAbility && spell.Effect.IncreaseDisarmTrapDiceCount > 0)
                    {
                        diceCount = diceCount + spell.Effect.IncreaseDisarmTrapDiceCount;
                    }
                }
            }
            return diceCount;
        }

        /// <summary>
        /// Starts at a factor of 1 and adds each passive spell's IncreaseDisarmGoldFactor divided
        /// by 100.
        /// </summary>
        public float GetDisarmTrapsGoldFactor()
        {
            float goldFactor = 1;
            if (this.Spells != null)
            {
                foreach (GameCardSpell spell in this.Spells)
                {
                    if (spell.IsPassiveAbility && spell.Effect.IncreaseDisarmGoldFactor > 0)
                    {
                        goldFactor = goldFactor + (spell.Effect.IncreaseDisarmGoldFactor / 100);
                    }
                }
            }
            return goldFactor;
        }

        /// <summary>
        /// A transformed character can never take more items; otherwise there is room while the
        /// carried count is below the current maximum.
        /// </summary>
        public bool HasSpaceForMoreItems()
        {
            if (IsTransformed)
            {
                return false;
            }
            int maxCount = this.GetCurrentMaxItemsCount();
            return maxCount > this.Items.Count;
        }

        /// <summary>
        /// Base item limit plus positive IncreaseMaxItemsCount from each equipment card.
        /// </summary>
        public int GetCurrentMaxItemsCount()
        {
            int maxCount = this.BaseMaxItemsCount;
            if (this.Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    if (equip.Effect.IncreaseMaxItemsCount > 0)
                    {
                        maxCount = maxCount + equip.Effect.IncreaseMaxItemsCount;
                    }
                }
            }
            return maxCount;
        }

        /// <summary>
        /// Walks backward so removal keeps indices valid; removes every card flagged IsHeroDefault,
        /// the ones AddDefaultEquipment inserts.
        /// </summary>
        public void RemoveDefaultEquipment()
        {
            if (this.Equipments != null && this.Equipments.Count > 0)
            {
                for (int i = this.Equipments.Count - 1; i >= 0;  i--)
                {
                    if (this.Equipments[i].IsHeroDefault)
                    {
                        this.Equipments.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the subclass default weapon when the list has no Weapon card and the default armor
        /// when it has no Armor card; other categories are unaffected. It changes the passed list,
        /// which is the live Equipments in InitForNewGame but a temporary copy in the dice methods.
        /// </summary>
        protected void AddDefaultEquipment(List<GameCardEquipment> equips)
        {
            GameCardEquipment weaponEquip = null;
            if (equips.Count > 0)
            {
                weaponEquip = equips.FirstOrDefault((x) => { return x.EquipmentCategory == XQConsts.EquipCategories.Weapon; });
            }
            if (weaponEquip == null)
            {
                equips.Add(this.GetDefaultAttackWeapon());
            }
            GameCardEquipment armorEquip = null;
            if (equips.Count > 0)
            {
                armorEquip = equips.FirstOrDefault((x) => { return x.EquipmentCategory == XQConsts.EquipCategories.Armor; });
            }
            if (armorEquip == null)
            {
                equips.Add(this.GetDefaultDefenseArmor());
            }
        }

        /// <summary>
        /// Uses the first equipment card with a positive RangeSize; when transformed or when no
        /// card has a range, the range is 5.
        /// </summary>
        public int GetCurrentAttackRange()
        {
            if (IsTransformed == false && this.Equipments != null)
            {
                GameCardEquipment equipWithRange = this.Equipments.FirstOrDefault((x) => { return x.Effect.RangeSize > 0; });
                if (equipWithRange != null)
                {
                    return equipWithRange.Effect.RangeSize;
                }
            }
            return 5;
        }

        /// <summary>
        /// Same pattern for the projectile name: first equipment with one, otherwise the fixed
        /// ProjectileChaos name, which is also used while transformed.
        /// </summary>
        public string GetCurrentProjectile()
        {
            if (IsTransformed == false && this.Equipments != null)
            {
                GameCardEquipment equipWithProj = this.Equipments.FirstOrDefault((x) => { return string.IsNullOrEmpty(x.Effect.ProjectileType) == false; });
                if (equipWithProj != null)
                {
                    return equipWithProj.Effect.ProjectileType;
                }
            }
            return "ProjectileChaos";
        }

        /// <summary>
        /// Returns the equipped weapon's sound, but a wand or bow attack without a projectile uses
        /// the melee sound; with no weapon sound or while transformed it also falls back to melee.
        /// Equipments must be non-null here.
        /// </summary>
        public string GetWeaponSfx(bool hasProjectile)
        {
            if (IsTransformed == false)
            {
                GameCardEquipment equipAttack = this.Equipments.FirstOrDefault((x) => { return x.EquipmentCategory == XQConsts.EquipCategories.Weapon; });
                if (equipAttack != null && string.IsNullOrEmpty(equipAttack.SfxName) == false)
                {
                    if (equipAttack.EquipmentSubCategory == XQConsts.EquipSubCategories.Wand ||
                        equipAttack.EquipmentSubCategory == XQConsts.EquipSubCategories.Bow)
                    {
                        if (hasProjectile == false)
                        {
                            return "sfx-attack-melee1";
                        }
                    }
                    return equipAttack.SfxName;
                }
            }
            return "sfx-attack-melee1";
        }

        /// <summary>
        /// While transformed, a fixed monster hurt sound replaces the character's own.
        /// </summary>
        public string GetHurtSfx()
        {
            if (IsTransformed == false)
            {
                return this.SfxHurtName;
            }
            return "sfx-char-monster-hurt1";
        }

        public string GetDeathSfx()
        {
            if (IsTransformed == false)
            {
                return this.SfxDeathName;
            }
            return "sfx-char-monster-die7";
        }

        /// <summary>
        /// Returns the first equipped card of the category; for Weapon or Armor a missing card is
        /// replaced by the subclass default, and for any other category the result can be null.
        /// </summary>
        public GameCardEquipment GetCurrentEquipmentByCategory(XQConsts.EquipCategories category)
        {
            GameCardEquipment equip = this.Equipments.Where((x) => { return x.EquipmentCategory == category; }).FirstOrDefault();
            if (equip == null)
            {
                // Return defaults
                if (category == XQConsts.EquipCategories.Weapon)
                {
                    equip = this.GetDefaultAttackWeapon();
                }
                else if (category == XQConsts.EquipCategories.Armor)
                {
                    equip = this.GetDefaultDefenseArmor();
                }
            }
            return equip;
        }

        /// <summary>
        /// Convenience overload: no target, and Melee unless IsUsingWand reports a wand, in which
        /// case Magic.
        /// </summary>
        public int GetCurrentAttackDices()
        {
            XQConsts.AttackTypes standardAttack = XQConsts.AttackTypes.Melee;
            if (this.IsUsingWand())
            {
                standardAttack = XQConsts.AttackTypes.Magic;
            }
            return this.GetCurrentAttackDices(null, standardAttack);
        }

        public int GetCurrentAttackDices(AttackTypes attackType)
        {
            return this.GetCurrentAttackDices(null, attackType);
        }
        
        public int GetCurrentAttackDices(LevelCharacter targetChar, AttackTypes attackType)
        {
            return this.GetCurrentAttackDices(targetChar, true, attackType);
        }

        /// <summary>
        /// Starts from CustomAttackDice or from equipment (the first absolute value plus all
        /// increases), then adds backstab, item, active spell, passive spell and transformation
        /// bonuses and floors at 1. Example: weapon absolute 3, armor increase 1, item +1 and
        /// passive +1 gives 6. An active effect with AbsoluteAttackDices returns its value at once,
        /// skipping every later step including the floor.
        /// </summary>
        public int GetCurrentAttackDices(LevelCharacter targetChar, bool isInGame, AttackTypes attackType)
        {
            // Works on a copy so default weapon and armor add their dice without being added to
            // the character's real equipment; AddRange needs Equipments to be non-null.
            List<GameCardEquipment> lstEquipment = new List<GameCardEquipment>();
            lstEquipment.AddRange(this.Equipments);
            this.AddDefaultEquipment(lstEquipment);
            int attackDices = 0;
            if (this.CustomAttackDice > 0)
            {
                attackDices = this.CustomAttackDice;
            }
            else
            {
                // Apply equipment absolute dice
                if (lstEquipment != null)
                {
                    foreach (GameCardEquipment equipCard in lstEquipment)
                    {
                        // Only the first card with an absolute value sets the base; absolute
                        // values on later cards are ignored.
                        if (equipCard.Effect.AttackDiceAbsolute > 0)
                        {
                            attackDices = equipCard.Effect.AttackDiceAbsolute;
                            break;
                        }
                    }
                }
                // Apply equipment dice increase
                if (lstEquipment != null)
                {
                    foreach (GameCardEquipment equipCard in lstEquipment)
                    {
                        if (equipCard.Effect.AttackDiceIncrease > 0)
                        {
                            attackDices = attackDices + equipCard.Effect.AttackDiceIncrease;
                        }
                    }
                }
            }

            // Apply backstab increase
            if (targetChar != null && IsBackStabbing(targetChar) && lstEquipment != null)
            {
                foreach (GameCardEquipment equipCard in lstEquipment)
                {
                    if (equipCard.Effect.BackstabAttackDiceIncrease > 0)
                    {
                        attackDices = attackDices + equipCard.Effect.BackstabAttackDiceIncrease;
                    }
                }
            }

            // Apply item dice increase
            if (isInGame && ItemEffects != null && IsTransformed == false)
            {
                foreach (GameCardItem itemCard in ItemEffects)
                {
                    if (itemCard.IncreaseAttackDiceOneTurn > 0)
                    {
                        attackDices = attackDices + itemCard.IncreaseAttackDiceOneTurn;
                    }
                }
            }

            // Apply spell dice increase
            if (isInGame && this.SpellEffects != null)
            {
                foreach (GameCardSpell spellCard in SpellEffects)
                {
                    if (spellCard.Effect.IncreaseAttackDices > 0)
                    {
                        attackDices = attackDices + spellCard.Effect.IncreaseAttackDices;
                    }
                    if (spellCard.Effect.IncreaseAttackDefenseDiceEvoked > 0)
                    {
                        attackDices = attackDices + spellCard.Effect.IncreaseAttackDefenseDiceEvoked;
                    }
                    if (spellCard.Effect.AbsoluteAttackDices > 0)
                    {
                        return spellCard.Effect.AbsoluteAttackDices;
                    }
                }
            }

            // Apply increases from passive spells
            if (isInGame && this.Spells != null && IsTransformed == false)
            {
                foreach (GameCardSpell spellCard in Spells)
                {
                    if (spellCard.IsPassiveAbility)
                    {
                        // Example: with maximum 20 and current health 6, GetCurrentHealthPct gives
                        // 30, which still qualifies because the test is 30 or below.
                        if (spellCard.Effect.IncreaseAttackDiceUnder30PctHP > 0 && this.GetCurrentHealthPct() <= 30)
                        {
                            attackDices = attackDices + spellCard.Effect.IncreaseAttackDiceUnder30PctHP;
                        }
                        if (spellCard.Effect.IncreaseAttackDices > 0)
                        {
                            attackDices = attackDices + spellCard.Effect.IncreaseAttackDices;
                        }
                        if (spellCard.Effect.IncreaseDefenseAttackDicesNearEvoked > 0 && Level.Instance != null && Level.Instance.IsNearEvokedCreature(this))
                        {
                            attackDices = attackDices + spellCard.Effect.IncreaseDefenseAttackDicesNearEvoked;
                        }
                    }
                }
            }
            // While transformed the normal passive bonuses above are skipped and only the
            // transformed attack bonuses of passive spells count.
            if (isInGame && this.Spells != null && IsTransformed)
            {
                foreach (GameCardSpell spellCard in Spells)
                {
                    if (spellCard.IsPassiveAbility)
                    {
                        if (spellCard.Effect.IncreaseBaseAttackValueTransformed != 0)
                        {
                            attackDices = attackDices + spellCard.Effect.IncreaseBaseAttackValueTransformed;
                        }
                    }
                }
            }
            if (IsTransformed && TransformationEffect != null && TransformationEffect.TransformAtkValue != 0)
            {
                attackDices = attackDices + TransformationEffect.TransformAtkValue;
            }
            // Floor of 1, so penalties never leave a character with no attack dice.
            if (attackDices < 1)
            {
                attackDices = 1;
            }
            return attackDices;
        }

        /// <summary>
        /// Backstab means the direction from attacker to target equals the way the target is
        /// facing, so the attacker stands behind it; exact float equality is used.
        /// </summary>
        private bool IsBackStabbing(LevelCharacter targetChar)
        {
            if (targetChar != null)
            {
                float relativeRotation = LevelHelper.GetCharacterRotation(this.Row, this.Col, targetChar.Row, targetChar.Col);
                return relativeRotation == targetChar.GetCurrentRotation();
            }
            return false;
        }

        /// <summary>
        /// Returns the first positive DealPctDamageToNear among passive spells, not a sum; 0 when
        /// none.
        /// </summary>
        public int GetDamageToNearPct()
        {
            if (this.Spells != null)
            {
                foreach (GameCardSpell spell in this.Spells)
                {
                    if (spell.IsPassiveAbility && spell.Effect.DealPctDamageToNear > 0)
                    {
                        return spell.Effect.DealPctDamageToNear;
                    }
                }
            }
            return 0;
        }

        public int GetCurrentDefenseDices(AttackTypes attackType)
        {
            return this.GetCurrentDefenseDices(null, attackType);
        }

        public int GetCurrentDefenseDices(LevelCharacter targetChar, AttackTypes attackType)
        {
            return this.GetCurrentDefenseDices(targetChar, true, attackType);
        }

        /// <summary>
        /// Mirrors the attack dice calculation for defense, without a backstab step. Passive
        /// defense spells flagged IsRangedOnly only count against Ranged or Magic attacks, an
        /// active AbsoluteDefenseDices returns at once, and the result is floored at 1.
        /// </summary>
        public int GetCurrentDefenseDices(LevelCharacter attackerChar, bool isInGame, AttackTypes attackType)
        {
            List<GameCardEquipment> lstEquipment = new List<GameCardEquipment>();
            lstEquipment.AddRange(this.Equipments);
            this.AddDefaultEquipment(lstEquipment);
            int defenseDices = 0;
            if (this.CustomDefenseDice > 0)
            {
                defenseDices = this.CustomDefenseDice;
            }
            else
            {
                // Apply equipment absolute dice
                if (lstEquipment != null)
                {
                    foreach (GameCardEquipment equipCard in lstEquipment)
                    {
                        if (equipCard.Effect.DefenseDiceAbsolute > 0)
                        {
                            defenseDices = equipCard.Effect.DefenseDiceAbsolute;
                            break;
                        }
                    }
                }
                // Apply equipment dice increase
                if (lstEquipment != null)
                {
                    foreach (GameCardEquipment equipCard in lstEquipment)
                    {
                        if (equipCard.Effect.DefenseDiceIncrease > 0)
                        {
                            defenseDices = defenseDices + equipCard.Effect.DefenseDiceIncrease;
                        }
                    }
                }
            }

            // Apply item dice increase
            if (isInGame && this.ItemEffects != null && IsTransformed == false)
            {
                foreach (GameCardItem itemCart in this.ItemEffects)
                {
                    if (itemCart.IncreaseDefenseDiceOneTurn > 0)
                    {
                        defenseDices = defenseDices + itemCart.IncreaseDefenseDiceOneTurn;
                    }
                }
            }

            // Apply spell dice increase
            if (isInGame && this.SpellEffects != null)
            {
                foreach (GameCardSpell spellCard in SpellEffects)
                {
                    if (spellCard.Effect.IncreaseDefenseDices > 0)
                    {
                        defenseDices = defenseDices + spellCard.Effect.IncreaseDefenseDices;
                    }
                    if (spellCard.Effect.IncreaseAttackDefenseDiceEvoked > 0)
                    {
                        defenseDices = defenseDices + spellCard.Effect.IncreaseAttackDefenseDiceEvoked;
                    }
                    if (spellCard.Effect.AbsoluteDefenseDices > 0)
                    {
                        return spellCard.Effect.AbsoluteDefenseDices;
                    }
                }
            }

            // Apply increases from passive spells
            if (isInGame && this.Spells != null && IsTransformed == false)
            {
                foreach (GameCardSpell spellCard in Spells)
                {
                    if (spellCard.IsPassiveAbility)
                    {
                        // Example: a passive granting +2 defense with IsRangedOnly adds nothing
                        // against Melee but +2 against a Ranged or Magic attack.
                        if (spellCard.Effect.IsRangedOnly == false || attackType == AttackTypes.Ranged || attackType == AttackTypes.Magic)
                        {
                            if (spellCard.Effect.IncreaseDefenseDices > 0)
                            {
                                defenseDices = defenseDices + spellCard.Effect.IncreaseDefenseDices;
                            }
                            if (spellCard.Effect.IncreaseDefenseAttackDicesNearEvoked > 0 && Level.Instance != null && Level.Instance.IsNearEvokedCreature(this))
                            {
                                defenseDices = defenseDices + spellCard.Effect.IncreaseDefenseAttackDicesNearEvoked;
                            }
                        }
                    }
                }
            }

            if (IsTransformed && this.TransformationEffect != null && this.TransformationEffect.TransformDefValue != 0)
            {
                defenseDices = defenseDices + this.TransformationEffect.TransformDefValue;
            }
            if (defenseDices < 1)
            {
                defenseDices = 1;
            }
            return defenseDices;
        }

        public bool HasAttackOrSearchActions()
        {
            return this.CurrentAttackOrSearchActions > 0;
        }

        /// <summary>
        /// The evo_troll enemy type may always attack diagonally, even when transformed or out of
        /// actions; others need an action left, must not be transformed and need an equipment card
        /// allowing diagonal attacks.
        /// </summary>
        public bool IsAttackDiagonalAllowed()
        {
            if (this is Enemy && ((Enemy)this).EnemyType == XQConsts.EnemiesTypes.evo_troll)
            {
                return true;
            }
            if (IsTransformed)
            {
                return false;
            }
            if (CurrentAttackOrSearchActions > 0)
            {
                return this.Equipments != null && this.Equipments.FirstOrDefault((x) =>
                {
                    bool trueValue = true;
                    return x.Effect.IsAllowDiagonalAttack == trueValue;
                }) != null;
            }
            return false;
        }

        /// <summary>
        /// Requires a remaining action, no transformation and at least one equipment card that
        /// allows ranged attacks.
        /// </summary>
        public bool IsAttackRangedAllowed()
        {
            if (CurrentAttackOrSearchActions > 0 && IsTransformed == false)
            {
                return this.Equipments != null && this.Equipments.FirstOrDefault((x) =>
                {
                    bool trueValue = true;
                    return x.Effect.IsAllowRangedAttack == trueValue;
                }) != null;
            }
            return false;
        }

        /// <summary>
        /// Movement needs both an unfinished move and steps left; ConsumeAllActions and
        /// SetMoveComplete clear both.
        /// </summary>
        public bool IsMovementAllowed()
        {
            return this.HasCompletedMovement == false && this.CurrentMovementSteps > 0;
        }

        public void ConsumeAllActions()
        {
            this.HasCompletedMovement = true;
            this.HasMoved = true;
            this.CurrentMovementSteps = 0;
            this.CurrentAttackOrSearchActions = 0;
        }

        /// <summary>
        /// Spends one action, never going below zero; if the character had already moved, the rest
        /// of its movement is forfeited.
        /// </summary>
        public void SetHasAttacked(bool removeAttackEffects)
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                this.CurrentAttackOrSearchActions = this.CurrentAttackOrSearchActions - 1;
            }
            if (this.HasMoved)
            {
                this.SetMoveComplete();
            }
        }

        /// <summary>
        /// Spends one action; a spell that allows more movement leaves the remaining steps
        /// available even after moving.
        /// </summary>
        public void SetHasCastSpell(bool isAllowedMoreMovements)
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                this.CurrentAttackOrSearchActions = this.CurrentAttackOrSearchActions - 1;
            }
            if (isAllowedMoreMovements == false)
            {
                if (HasMoved)
                {
                    this.SetMoveComplete();
                }
            }
        }

        /// <summary>
        /// Searching for an item plays the search sound but spends no action, unlike
        /// SetHasSearchedArea.
        /// </summary>
        public void SetHasSearchedItem()
        {
            this.CreateEffectSearchItem();
        }

        public void SetHasSearchedArea()
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                this.CurrentAttackOrSearchActions = this.CurrentAttackOrSearchActions - 1;
            }
            this.CreateEffectSearchArea();
        }

        /// <summary>
        /// Ends movement for the turn by setting both movement flags and zeroing the remaining
        /// steps.
        /// </summary>
        public void SetMoveComplete()
        {
            this.HasMoved = true;
            this.HasCompletedMovement = true;
            this.CurrentMovementSteps = 0;
        }

        public void SetHasUsedItem()
        {
        }

        public void SetHasMoved()
        {
            this.HasMoved = true;
        }

        public void CreateProjectile(string charAnimation, string particleName, Vector3 targetPosition)
        {
            if (this.Visual != null)
            {
                this.Visual.CreateProjectile(this, charAnimation, particleName, targetPosition);
            }
        }

        public void PlayAnimation(string animationName)
        {
            if (this.Visual != null)
            {
                this.Visual.PlayAnimation(animationName);
            }
        }

        public void PlaySfxDelayed(string sfxName, float delayTime)
        {
            if (this.Visual != null)
            {
                this.Visual.PlaySpellSfxDelayed(sfxName, delayTime);
            }
        }

        public void CreateParticle(string particleName)
        {
            if (this.Visual != null)
            {
                this.Visual.CreateParticle(particleName, 0.1f);
            }
        }

        /// <summary>
        /// Turns toward the target before the attack animation; with no visual, neither rotation
        /// nor animation happens.
        /// </summary>
        public void Attack(LevelCharacter target, string attackerAnimation)
        {
            if (this.Visual != null)
            {
                this.RotateTowards(target);
                this.Visual.Attack(this, target, attackerAnimation);
            }
        }

        /// <summary>
        /// Plays the hurt reaction after the attacker's animation and projectile flight, clears
        /// effects that last until hurt, and credits the responsible hero for hurting an enemy. All
        /// of this is skipped when Visual is null.
        /// </summary>
        public void Hurt(LevelCharacter attacker, int damageAmount, string attackerAnimation)
        {
            if (this.Visual != null)
            {
                float attackerAnimationDelay = LevelHelper.GetCharacterAnimationLength(attacker, attackerAnimation);
                float projectileAnimationDelay = LevelHelper.GetProjectileAnimationLength(attacker, attackerAnimation);
                // Example: a 0.6 second attack animation plus a 0.3 second projectile delays the
                // reaction by 0.9 seconds so it lines up with the hit.
                float secondsDelay = attackerAnimationDelay + projectileAnimationDelay;
                this.Visual.Hurt(attacker, damageAmount, secondsDelay);
                if (this.SpellEffects != null)
                {
                    for (int i = this.SpellEffects.Count - 1; i >= 0;  i--)
                    {
                        GameCardSpell spell = this.SpellEffects[i];
                        if (spell.Length == GameCardSpell.SpellLengths.UntilHurt)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                }
                // Achievements
                if (attacker != null && this is Enemy)
                {
                    if (attacker is Hero)
                    {
                        ((Hero)attacker).StoreEnemyHurt((Enemy)this);
                    }
                    else if (attacker.IsHeroCreature)
                    {
                        LevelCharacter hcEvoker = Level.Instance.GetHeroById(attacker.EvokerCharId);
                        if (hcEvoker != null && hcEvoker is Hero)
                        {
                            ((Hero)hcEvoker).StoreEnemyHurt((Enemy)this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the character dead even without a visual; with one, plays the death after the
        /// attack delay and, for monsters, pays gold, records achievements and stats and drops a
        /// kill reward. A boss kill is reported to the level, and an attacker with a kill-bonus
        /// passive gets it as an active effect.
        /// </summary>
        public void Kill(LevelCharacter attacker, int damageAmount, string attackerAnimation)
        {
            // Set before the visual check so the death counts in game state even when nothing is
            // drawn.
            this.Status = XQConsts.CharStatuses.Dead;
            if (this.Visual != null)
            {
                float attackerAnimationDelay = LevelHelper.GetCharacterAnimationLength(attacker, attackerAnimation);
                float projectileAnimationDelay = LevelHelper.GetProjectileAnimationLength(attacker, attackerAnimation);
                float secondsDelay = attackerAnimationDelay + projectileAnimationDelay;
                this.Visual.KillAndDestroy(this, damageAmount, secondsDelay);
                if (IsMonster)
                {
                    this.IncreasePlayerGold(attacker, GoldPerKill, secondsDelay);
                    // Achievements
                    if (attacker != null && this is Enemy)
                    {
                        if (attacker is Hero)
                        {
                            ((Hero)attacker).StoreEnemyKilled((Enemy)this);
                        }
                        else if (attacker.IsHeroCreature)
                        {
                            LevelCharacter hcEvoker = Level.Instance.GetHeroById(attacker.EvokerCharId);
                            if (hcEvoker != null && hcEvoker is Hero)
                            {
                                ((Hero)hcEvoker).StoreEnemyKilled((Enemy)this);
                            }
                        }
                    }
                    if (this is Enemy)
                    {
                        GameScene.Instance.DropRewardForKill(attacker, (Enemy)this);
                    }
                    // Achievements
                    if (this is Enemy)
                    {
                        AchievementContext.EnemyKilled((Enemy)this);
                    }
                    // Stats
                    if (this is Enemy)
                    {
                        XQContext.StatsIncreaseEnemiesKilled();
                    }
                }
                if (this.IsEnemyBoss && this is Enemy)
                {
                    Level.Instance.SetBossKilled((Enemy)this);
                }

                if (attacker != null)
                {
                    // The attacker receives a clone of its passive kill-bonus spell; at its next
                    // BeginTurn, ClearSpellEffects turns that into a one-turn attack bonus.
                    GameCardSpell spell = attacker.GetIncreaseAttackIfKillSpell();
                    if (spell != null)
                    {
                        attacker.AddSpellEffects(spell);
                    }
                }
            }
        }

        /// <summary>
        /// Repeat stuns in the same turn are ignored, so the stun text appears once; EndTurn clears
        /// the flag.
        /// </summary>
        public void Stun(string attackerAnimation)
        {
            if (IsSkippingNextTurn == false)
            {
                IsSkippingNextTurn = true;
                this.CreateEffectStun(attackerAnimation);
            }
        }

        public void CreateDefenseEffect(LevelCharacter attacker, string attackerAnimation)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectHeal(int healAmount)
        {
            try
            {
                GameUIHelper.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Heal, this.Visual.Visual, healAmount);
                Level.Instance.GetSquareAtLocation(Row, Col).CreateParticle(this, "EffectRitualHeal", null);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectRestoreMagicPoints(int magicAmount, string characterAnimation)
        {
            try
            {
                // With no animation the text shows at once; otherwise it waits 0.4 seconds after
                // the character's own animation length.
                float secondsDelayText = characterAnimation == null ? 0 : 0.4f + LevelHelper.GetCharacterAnimationLength(this, characterAnimation);
                this.Visual.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.RestoreMagic, magicAmount, secondsDelayText);
                Level.Instance.GetSquareAtLocation(Row, Col).CreateParticle(this, "EffectRitualMana", null);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectDisarmTrap()
        {
            try
            {
                Level.Instance.GetSquareAtLocation(Row, Col).CreateParticle(this, "EffectRitualDisarm", null);
                GameScene.Instance.PlaySfx("sfx-game-trap-disarm");
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectSearchItem()
        {
            try
            {
                GameScene.Instance.PlaySfx("sfx-game-search");
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectSearchArea()
        {
            try
            {
                this.CreateParticle("EffectSearchChar");
                GameScene.Instance.PlaySfx("sfx-game-search-area");
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectStun(string attackerAnimation)
        {
            try
            {
                float attackerAnimationDelay = LevelHelper.GetCharacterAnimationLength(this, attackerAnimation);
                float projectileAnimationDelay = LevelHelper.GetProjectileAnimationLength(this, attackerAnimation);
                // Delay combines 0.4 seconds with animation and projectile lengths, measured for
                // this character.
                float secondsDelay = 0.4f + attackerAnimationDelay + projectileAnimationDelay;
                this.Visual.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Stun, 0, secondsDelay);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectMiss(string attackerAnimation)
        {
            try
            {
                float attackerAnimationDelay = LevelHelper.GetCharacterAnimationLength(this, attackerAnimation);
                this.Visual.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Miss, 0, attackerAnimationDelay);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectDodge(string attackerAnimation)
        {
            try
            {
                float attackerAnimationDelay = LevelHelper.GetCharacterAnimationLength(this, attackerAnimation);
                this.Visual.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Dodge, 0, attackerAnimationDelay);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectCritical(string attackerAnimation)
        {
            try
            {
                float secondsDelay = attackerAnimation == null ? 0 : 0.4f + LevelHelper.GetCharacterAnimationLength(this, attackerAnimation);
                this.Visual.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Critical, 0, secondsDelay);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        public void CreateEffectTrap()
        {
            try
            {
                GameUIHelper.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Trap, this.Visual.Visual, 0);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error effect: " + ex);
            }
        }

        /// <summary>
        /// Asks the scene to redraw every character's action icons; called from the counter
        /// setters, so it also runs before the scene exists and during loading, when it does
        /// nothing.
        /// </summary>
        public void UpdateActionsIcons()
        {
            try
            {
                if (GameScene.Instance != null)
                {
                    GameScene.Instance.UpdateCharsActions();
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Error updating actions: " + ex);
            }
        }

        /// <summary>
        /// Applies damage of at least 1: health drops, an unkillable character stops at 1, reaching
        /// 0 or less kills, anything else hurts. Example: health 5 and damage 8 goes to -3, then 1
        /// if unkillable, otherwise 0 and Kill. Statistics record the full amount, 8 here.
        /// </summary>
        public void RemoveHealthPoints(LevelCharacter attacker, int removeAmount, string attackerAnimation)
        {
            if (removeAmount > 0)
            {
                this.CurrentHealthPoints = this.CurrentHealthPoints - removeAmount;
                if (this.IsUnkillable() && this.CurrentHealthPoints <= 0)
                {
                    this.CurrentHealthPoints = 1;
                }
                if (this.CurrentHealthPoints <= 0)
                {
                    this.CurrentHealthPoints = 0;
                    this.Kill(attacker, removeAmount, attackerAnimation);
                }
                else
                {
                    this.Hurt(attacker, removeAmount, attackerAnimation);
                }
                // Damage to a monster counts as done by the player; damage to heroes or hero
                // creatures counts as taken.
                if (this.IsMonster)
                {
                    XQContext.StatsIncreaseDamageDone(removeAmount);
                }
                else
                {
                    XQContext.StatsIncreaseDamageTaken(removeAmount);
                }
            }
            else
            {
                this.CreateDefenseEffect(attacker, attackerAnimation);
            }
        }

        public void IncreaseCurrentMovementSteps(int increaseSteps)
        {
            this.CurrentMovementSteps = this.CurrentMovementSteps + increaseSteps;
        }

        public void IncreaseCurrentAttackActions(int increaseActions)
        {
            this.CurrentAttackOrSearchActions = this.CurrentAttackOrSearchActions + increaseActions;
        }

        /// <summary>
        /// Adds health and caps it at the current maximum. Example: health 18 of 20 healed by 5
        /// ends at 20, though the heal text still shows 5.
        /// </summary>
        public void IncreaseCurrentHealthPoints(int increaseLifePoints, bool showEffect)
        {
            int healthPoints = this.CurrentHealthPoints;
            healthPoints = healthPoints + increaseLifePoints;
            if (healthPoints > this.GetMaxHealthPoints())
            {
                healthPoints = this.GetMaxHealthPoints();
            }
            this.CurrentHealthPoints = healthPoints;
            if (showEffect)
            {
                this.CreateEffectHeal(increaseLifePoints);
            }
        }

        /// <summary>
        /// Matches by SpellType only, so any active effect of the same type counts regardless of
        /// its remaining turns.
        /// </summary>
        public bool HasSpellEffects(GameCardSpell spell)
        {
            if (this.SpellEffects != null && this.SpellEffects.Count > 0)
            {
                for (int i = this.SpellEffects.Count - 1; i >= 0; --i)
                {
                    if (this.SpellEffects[i].SpellType == spell.SpellType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces any active effect of the same type, so recasting restarts the duration instead
        /// of stacking; the stored copy is a clone, so counting it down leaves the caster's card
        /// unchanged.
        /// </summary>
        public void AddSpellEffects(GameCardSpell spell)
        {
            if (this.SpellEffects != null && this.SpellEffects.Count > 0)
            {
                for (int i = this.SpellEffects.Count - 1; i >= 0; --i)
                {
                    if (SpellEffects[i].SpellType == spell.SpellType)
                    {
                        SpellEffects.RemoveAt(i);
                    }
                }
            }
            GameCardSpell clone = ObjectHelper<GameCardSpell>.Clone(spell);
            clone.Init();
            SpellEffects.Add(clone);
        }

        public void AddItemEffects(GameCardItem item)
        {
            this.AddItemEffects(item, false);
        }

        /// <summary>
        /// Unless duplicates are allowed, rejects an item whose type is already active and treats
        /// the A and B variants of the one-turn attack boost, and likewise of the defense boost, as
        /// the same effect. Otherwise it stores an initialized clone.
        /// </summary>
        public void AddItemEffects(GameCardItem item, bool allowDuplicates)
        {
            if (allowDuplicates == false)
            {
                foreach (GameCardItem itemCard in this.ItemEffects)
                {
                    if (itemCard.ItemType == item.ItemType ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnA && item.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnA ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnA && item.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnB ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnB && item.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnA ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnB && item.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnB ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnA && item.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnA ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnA && item.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnB ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnB && item.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnA ||
                        itemCard.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnB && item.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnB)
                    {
                        return;
                    }
                }
            }
            GameCardItem clone = ObjectHelper<GameCardItem>.Clone(item);
            clone.Init();
            ItemEffects.Add(clone);
        }

        /// <summary>
        /// True while any active spell effect skips turns or while the stun flag is set.
        /// </summary>
        public virtual bool IsTurnSkipped()
        {
            if (this.SpellEffects != null && this.SpellEffects.Count > 0)
            {
                foreach (GameCardSpell spell in this.SpellEffects)
                {
                    if (spell.Effect.IsSkippingTurn)
                    {
                        return true;
                    }
                }
            }
            return IsSkippingNextTurn;
        }

        /// <summary>
        /// Pays a kill's gold to the player: the killer's equipment gold factor plus
        /// IncreaseGoldPct divided by 100 from its active and passive spells, then truncated to an
        /// integer. Example: 10 gold at factor 1.5 pays 15; 3 gold at 1.25 gives 3.75, paid as 3.
        /// </summary>
        public void IncreasePlayerGold(LevelCharacter hero, int goldAmount, float displayDelay)
        {
            float goldFactor = 1;
            if (hero != null)
            {
                goldFactor = hero.GetCurrentGoldFactor();
                if (hero.SpellEffects != null)
                {
                    foreach (GameCardSpell spellCard in hero.SpellEffects)
                    {
                        if (spellCard.Effect.IncreaseGoldPct > 0)
                        {
                            goldFactor = goldFactor + (spellCard.Effect.IncreaseGoldPct / 100);
                        }
                    }
                }
                if (hero.Spells != null)
                {
                    foreach (GameCardSpell spell in hero.Spells)
                    {
                        if (spell.IsPassiveAbility && spell.Effect.IncreaseGoldPct > 0)
                        {
                            goldFactor = goldFactor + (spell.Effect.IncreaseGoldPct / 100);
                        }
                    }
                }
            }
            int finalAmount = (int)(goldAmount * goldFactor);
            // Gold goes into the shared level status of the current save slot, not onto any
            // character.
            XQContext.Slot.LevelStatus.PlayerGold = XQContext.Slot.LevelStatus.PlayerGold + finalAmount;
            XQContext.StatsIncreaseGoldAmount(finalAmount);
            if (hero != null)
            {            
                hero.Visual.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Gold, finalAmount, displayDelay);
            }
        }

        /// <summary>
        /// Status Exited takes the character out of play; IsPlaying turns false and the visual is
        /// removed.
        /// </summary>
        public void ExitDungeon()
        {
            this.Status = XQConsts.CharStatuses.Exited;
            if (this.Visual != null)
            {
                this.Visual.ExitAndDestroy();
            }
        }

        /// <summary>
        /// Returns current health as a percentage of maximum, or 0 when the maximum is not
        /// positive. Example: 6 of 20 gives 30.
        /// </summary>
        public float GetCurrentHealthPct()
        {
            int maxHP = this.GetMaxHealthPoints();
            if (maxHP > 0) {
                return (this.CurrentHealthPoints * 100f) / maxHP;
            }
            return 0;
        }

        public bool CanPassOverEnemies()
        {
            return SpellEffects != null && SpellEffects.Where((x) => { return x.Effect.PassAndDamageEnemies > 0; }).Count() > 0;
        }

        /// <summary>
        /// Uses the first matching active effect; First throws when none exists, so check
        /// CanPassOverEnemies before calling.
        /// </summary>
        public int GetPassOverEnemiesDamage()
        {
            return SpellEffects.Where((x) => { return x.Effect.PassAndDamageEnemies > 0; }).First().Effect.PassAndDamageEnemies;
        }

        public bool CanPassWalls()
        {
            return false;
        }

        public bool CanPassOverTraps()
        {
            return SpellEffects != null && SpellEffects.Where((x) => { return x.Effect.IsPassOverTraps; }).Count() > 0;
        }

        public bool HasDoubleDamage()
        {
            return SpellEffects != null && SpellEffects.Where((x) => { return x.Effect.IsDoubleDamage; }).Count() > 0;
        }

        /// <summary>
        /// Unkillable comes from one-turn item effects; RemoveHealthPoints then stops health at 1.
        /// </summary>
        public bool IsUnkillable()
        {
            return ItemEffects != null && ItemEffects.Where((x) => { return x.IsUnkillableOneTurn; }).Count() > 0;
        }

        public bool IsImmuneToMagic()
        {
            return SpellEffects != null && SpellEffects.Where((x) => { return x.Effect.IsImmuneToMagic; }).Count() > 0;
        }

        /// <summary>
        /// Checks all spells, passive or not, and returns the first positive value rather than a
        /// sum.
        /// </summary>
        public int GetIncreaseEvokedHP()
        {
            if (this.Spells != null)
            {
                foreach (GameCardSpell spell in this.Spells)
                {
                    if (spell.Effect.IncreaseMaxHPEvoked > 0)
                    {
                        return spell.Effect.IncreaseMaxHPEvoked;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Scans active effects from the end and spends one blocking charge from the first with
        /// charges left, removing it when none remain. Example: 2 charges blocks two attacks and
        /// the effect is gone after the second.
        /// </summary>
        public bool IsDefendingAttack(LevelCharacter attacker, string attackerAnimation)
        {
            if (SpellEffects != null && SpellEffects.Count > 0)
            {
                for (int i = SpellEffects.Count - 1; i >= 0; --i)
                {
                    if (SpellEffects[i].Effect.DefendNextAttacks > 0)
                    {
                        SpellEffects[i].Effect.DefendNextAttacks--;
                        if (SpellEffects[i].Effect.DefendNextAttacks <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                        CreateDefenseEffect(attacker, attackerAnimation);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first passive spell with a kill bonus; Kill passes it to AddSpellEffects.
        /// </summary>
        public GameCardSpell GetIncreaseAttackIfKillSpell()
        {
            if (Spells != null && Spells.Count > 0)
            {
                foreach (GameCardSpell spell in Spells)
                {
                    if (spell.IsPassiveAbility && spell.Effect.IncreaseAttackDicesIfKill > 0)
                    {
                        return spell;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starts at 1 and adds each equipment card's IncreaseGoldFactor divided by 100;
        /// IncreasePlayerGold adds spell bonuses on top.
        /// </summary>
        public float GetCurrentGoldFactor()
        {
            float factor = 1;
            if (this.Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    if (equip.Effect.IncreaseGoldFactor > 0)
                    {
                        factor = factor + (equip.Effect.IncreaseGoldFactor / 100);
                    }
                }
            }
            return factor;
        }

        /// <summary>
        /// Starts at 0, not 1, and adds each equipment card's IncreaseLuckFactor divided by 100.
        /// </summary>
        public float GetCurrentLuckFactor()
        {
            float factor = 0;
            if (this.Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    if (equip.Effect.IncreaseLuckFactor > 0)
                    {
                        factor = factor + (equip.Effect.IncreaseLuckFactor / 100);
                    }
                }
            }
            return factor;
        }

        /// <summary>
        /// Returns the first positive TargetSkipTurnPct among equipment, not a sum.
        /// </summary>
        public float GetAttackStunPct()
        {
            if (this.Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    if (equip.Effect.TargetSkipTurnPct > 0)
                    {
                        return equip.Effect.TargetSkipTurnPct;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds together dodge percentages from equipment, active spell effects and passive spells;
        /// the total has no upper limit here.
        /// </summary>
        public int GetDodgePct()
        {
            int pctDodge = 0;
            if (this.Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    if (equip.Effect.IncreaseDodgePct > 0)
                    {
                        pctDodge = pctDodge + equip.Effect.IncreaseDodgePct;
                    }
                }
            }
            if (SpellEffects != null)
            {
                foreach (GameCardSpell spellCard in SpellEffects)
                {
                    if (spellCard.Effect.IncreaseDodgePct > 0)
                    {
                        pctDodge = pctDodge + spellCard.Effect.IncreaseDodgePct;
                    }
                }
            }
            if (Spells != null)
            {
                foreach (GameCardSpell spellCard in Spells)
                {
                    if (spellCard.IsPassiveAbility && spellCard.Effect.IncreaseDodgePct > 0)
                    {
                        pctDodge = pctDodge + spellCard.Effect.IncreaseDodgePct;
                    }
                }
            }
            return pctDodge;
        }

        public int GetCriticalPct()
        {
            int pctCritical = 0;
            if (SpellEffects != null)
            {
                foreach (GameCardSpell spellCard in SpellEffects)
                {
                    if (spellCard.Effect.IncreaseCriticalPct > 0)
                    {
                        pctCritical = pctCritical + spellCard.Effect.IncreaseCriticalPct;
                    }
                }
            }
            if (Spells != null)
            {
                foreach (GameCardSpell spellCard in Spells)
                {
                    if (spellCard.IsPassiveAbility && spellCard.Effect.IncreaseCriticalPct > 0)
                    {
                        pctCritical = pctCritical + spellCard.Effect.IncreaseCriticalPct;
                    }
                }
            }
            return pctCritical;
        }

        public int GetMissPct()
        {
            int pctMiss = 0;
            if (SpellEffects != null)
            {
                foreach (GameCardSpell spellCard in SpellEffects)
                {
                    if (spellCard.Effect.IncreaseMissPct > 0)
                    {
                        pctMiss = pctMiss + spellCard.Effect.IncreaseMissPct;
                    }
                }
            }
            if (Spells != null)
            {
                foreach (GameCardSpell spellCard in Spells)
                {
                    if (spellCard.IsPassiveAbility && spellCard.Effect.IncreaseMissPct > 0)
                    {
                        pctMiss = pctMiss + spellCard.Effect.IncreaseMissPct;
                    }
                }
            }
            return pctMiss;
        }

        /// <summary>
        /// Moving means a playing status and at least one square still queued; during the final
        /// step the queue is already empty, so this is false.
        /// </summary>
        public bool IsMoving()
        {
            if (this.Status == CharStatuses.Normal || this.Status == CharStatuses.Moving)
            {
                return this.movingPath != null && this.movingPath.Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Compares against the last queued square; since StepUpdate removes squares as each step
        /// begins, this turns false once the final step has started.
        /// </summary>
        public bool IsMovementDestination(int row, int col)
        {
            if (this.IsPlaying && this.movingPath != null && this.movingPath.Count > 0)
            {
                return movingPath[movingPath.Count - 1][0] == row && movingPath[movingPath.Count - 1][1] == col;
            }
            return false;
        }
        
        /// <summary>
        /// Queues a copy of the path, so later changes to the caller's list do not affect it; marks
        /// the character as moved, switches to Moving and starts animation and step sound.
        /// StepUpdate then walks the queue frame by frame.
        /// </summary>
        public void MoveCharacter(List<int[]> path)
        {
            this.SetHasMoved();
            this.movingPath = new List<int[]>();
            this.movingPath.AddRange(path);
            this.Status = CharStatuses.Moving;
            this.Visual.PlayAnimation();
            this.Visual.PlayStepsSfx(LevelHelper.GetCharStepsSfx(this));
            // Records which character owns the step sound so StopStepsSfx only stops it for that
            // character.
            GameScene.Instance.StepsAudioCharId = this.CharId;
        }

        /// <summary>
        /// Target of the step being walked: the square left, the square entered, its world point
        /// and the facing to turn to.
        /// </summary>
        private class CharacterMovementStep
        {
            public int PrevRow;
            public int PrevCol;
            public int Row;
            public int Col;
            public Rect Location;
            public Vector3 Point;
            public Quaternion RotationTo;
            public float RotationDegrees;
            public float RotationSpeed;
        }

        /// <summary>
        /// Target of a turn on the spot, set by RotateCharacter and animated in StepUpdate.
        /// </summary>
        private class CharacterRotationStep
        {
            public Quaternion RotationTo;
            public float RotationDegrees;
            public float RotationSpeed;
        }

        /// <summary>
        /// Called every frame. With no step active it takes the next square, updates Row and Col
        /// and spends one movement step at once, then asks LocationChanged whether to go on. It
        /// moves the visual toward the square, snapping it into place when close, and on the last
        /// square restores Normal, stops steps and raises MovementCompleted. A pending rotation is
        /// also advanced.
        /// </summary>
        public void StepUpdate()
        {
            if (currentMovementStep == null && movingPath != null && movingPath.Count > 0)
            {
                int[] currentStep = movingPath[0];
                this.currentMovementStep = new CharacterMovementStep();
                this.currentMovementStep.PrevRow = this.Row;
                this.currentMovementStep.PrevCol = this.Col;
                this.currentMovementStep.Row = currentStep[0];
                this.currentMovementStep.Col = currentStep[1];
                this.currentMovementStep.Location = LevelHelper.GetCharacterLocation(currentStep[0], currentStep[1]);
                this.currentMovementStep.Point = new Vector3(
                    this.currentMovementStep.Location.x,
                    this.Visual.transform.position.y,
                    this.currentMovementStep.Location.y);
                this.currentMovementStep.RotationDegrees = LevelHelper.GetCharacterRotation(this.Row, this.Col, currentStep[0], currentStep[1]);
                this.currentMovementStep.RotationTo = Quaternion.Euler(new Vector3(0, currentMovementStep.RotationDegrees, 0));
                this.currentMovementStep.RotationSpeed = 360;
                movingPath.RemoveAt(0);
                this.Row = currentStep[0];
                this.Col = currentStep[1];
                this.CurrentMovementSteps = this.CurrentMovementSteps - 1;
                if (this.LocationChanged != null)
                {
                    // A false return clears the remaining path, but the step just begun still
                    // finishes walking and ends the movement normally.
                    if (!this.LocationChanged(this, this.currentMovementStep.PrevRow, this.currentMovementStep.PrevCol))
                    {
                        movingPath.Clear();
                    }
                }
            }
            if (this.Visual != null)
            {
                if (this.currentMovementStep != null)
                {
                    // Speed in world units per second: 2.6 normally, 3.64 with fast movement and
                    // 4.68 with super-fast.
                    float charSpeed = 2.6f;
                    if (XQContext.Settings.IsMovementsFast)
                    {
                        charSpeed = charSpeed * 1.4f;
                    }
                    else if (XQContext.Settings.IsMovementsSuper)
                    {
                        charSpeed = charSpeed * 1.8f;
                    }
                    this.Visual.transform.position = this.Visual.transform.position + 
                        ((currentMovementStep.Point - this.Visual.transform.position).normalized * charSpeed * Time.deltaTime);
                    // Snaps within 0.1 units because fixed-size frame steps would not land exactly
                    // on the point.
                    if (Vector3.Distance(currentMovementStep.Point, this.Visual.transform.position) <= 0.1f)
                    {
                        this.Visual.transform.position = currentMovementStep.Point;
                        this.Visual.transform.rotation = Quaternion.Euler(new Vector3(0, currentMovementStep.RotationDegrees, 0));
                        // The facing is saved so backstab checks and saves see the direction of
                        // the last step.
                        this.SpriteRotation = currentMovementStep.RotationDegrees;
                        // Set idle animation
                        if (movingPath.Count == 0)
                        {
                            if (this.Status == CharStatuses.Moving)
                            {
                                this.Status = CharStatuses.Normal;
                                this.Visual.PlayAnimation();
                            }
                            else if (this.Status == CharStatuses.Exited)
                            {
                                try
                                {
                                    this.Visual.PlayAnimation();
                                }
                                catch
                                {

                                }
                            }
                            this.StopStepsSfx();
                            if (this.MovementCompleted != null)
                            {
                                this.MovementCompleted(this);
                            }
                        }
                        // Cleared so the next frame begins the following queued square.
                        currentMovementStep = null;
                    }
                    else
                    {
                        this.Visual.transform.rotation = Quaternion.RotateTowards(
                            this.Visual.transform.rotation,
                            currentMovementStep.RotationTo,
                            currentMovementStep.RotationSpeed * Time.deltaTime);
                    }
                }
                if (this.currentRotationStep != null)
                {
                    this.Visual.transform.rotation = Quaternion.RotateTowards(
                            this.Visual.transform.rotation,
                            currentRotationStep.RotationTo,
                            currentRotationStep.RotationSpeed * Time.deltaTime);
                    float dif = Quaternion.Angle(this.Visual.transform.rotation, currentRotationStep.RotationTo);
                    // A turn counts as finished within 3 degrees; RotateTowards in Unity does not
                    // overshoot, so the rest is closed on the next frames.
                    if (dif < 3)
                    {
                        currentRotationStep = null;
                    }
                }
            }
        }

        private CharacterMovementStep currentMovementStep;
        private CharacterRotationStep currentRotationStep;

        /// <summary>
        /// Removes that card from the spell list using equality as GameCardSpell defines it.
        /// </summary>
        public void RemoveCastedSpell(GameCardSpell spell)
        {
            if (this.Spells != null)
            {
                this.Spells.Remove(spell);
            }
        }

        /// <summary>
        /// Stops the step sound only when this character owns it, so one character stopping does
        /// not silence another's steps.
        /// </summary>
        public void StopStepsSfx()
        {
            if (this.Visual != null && GameScene.Instance.StepsAudioCharId == this.CharId)
            {
                GameScene.Instance.StepsAudioCharId = null;
                this.Visual.StopStepsSfx();
            }
        }

        /// <summary>
        /// Teleports to a {row, col} square without walking, spending no movement steps;
        /// LocationChanged is raised but its return value is ignored.
        /// </summary>
        public void JumpToLocation(int[] location)
        {
            Rect pos = LevelHelper.GetCharacterLocation(location[0], location[1]);
            Vector3 newPos = new Vector3(pos.x, this.Visual.transform.position.y, pos.y);
            int prevRow = this.Row;
            int prevCol = this.Col;
            this.Row = location[0];
            this.Col = location[1];
            this.Visual.transform.position = newPos;

            // Level character
            if (this.LocationChanged != null)
            {
                this.LocationChanged(this, prevRow, prevCol);
            }
        }

        public delegate void LevelCharacterDelegate(LevelCharacter character);
        /// <summary>
        /// Returns whether movement may continue after the character entered a new square from the
        /// given previous one.
        /// </summary>
        public delegate bool LocationChangedDelegate(LevelCharacter character, int prevRow, int prevCol);

        /// <summary>
        /// Updates SpriteRotation at once, so game logic sees the new facing immediately, while the
        /// visual turns at 540 degrees per second through StepUpdate.
        /// </summary>
        private void RotateCharacter(float rotationDegrees)
        {
            try
            {
                this.SpriteRotation = rotationDegrees;
                Quaternion newRot = Quaternion.Euler(new Vector3(0, rotationDegrees, 0));
                currentRotationStep = new CharacterRotationStep();
                currentRotationStep.RotationDegrees = rotationDegrees;
                currentRotationStep.RotationTo = newRot;
                currentRotationStep.RotationSpeed = 540;
            }
            catch (Exception ex)
            {
                Debug.Log("Error rotating: " + ex);
            }
        }

        /// <summary>
        /// Identity is CharId alone, so a deserialized copy equals the character it was saved from.
        /// </summary>
        public override bool Equals(object o)
        {
            return o != null && o is LevelCharacter && ((LevelCharacter)o).CharId == this.CharId;
        }

        public void RotateTowards(LevelCharacter enemy)
        {
            // Facing oneself is skipped because there is no direction to compute.
            if (enemy != null && enemy.CharId != this.CharId)
            {
                float rotationDegs = LevelHelper.GetCharacterRotation(this.Row, this.Col, enemy.Row, enemy.Col);
                this.RotateCharacter(rotationDegs);
            }
        }

        public void RotateTowards(LevelItem item)
        {
            float rotationDegs = LevelHelper.GetCharacterRotation(this.Row, this.Col, item.Row, item.Col);
            this.RotateCharacter(rotationDegs);
        }

        public float GetCurrentRotation()
        {
            return this.SpriteRotation;
        }

        public bool HasCastableSpells(bool includePassive)
        {
            return this.GetCastableSpells(includePassive).Count > 0;
        }

        /// <summary>
        /// While transformed the only option is the return-to-normal spell; otherwise spells,
        /// optionally including passives, ordered so passives come last while keeping their
        /// original order within each group.
        /// </summary>
        public List<GameCardSpell> GetCastableSpells(bool includePassive)
        {
            List<GameCardSpell> result = new List<GameCardSpell>();
            if (IsTransformed)
            {
                result.Add(CardsHelper.GetReturnToNormalSpell());
            }
            else if (this.Spells != null)
            {
                if (includePassive)
                {
                    result.AddRange(this.Spells);
                }
                else
                {
                    result.AddRange(this.Spells.Where((x) => { return !x.IsPassiveAbility; }));
                }
            }
            result = result.OrderBy((x) => { return x.IsPassiveAbility ? 1 : 0; }).ToList();
            return result;
        }

        public bool HasUsableItems()
        {
            return this.GetUsableItems().Count > 0;
        }

        public List<GameCardItem> GetUsableItems()
        {
            List<GameCardItem> result = new List<GameCardItem>();
            if (this.Items != null)
            {
                result.AddRange(this.Items);
            }
            return result;
        }

        /// <summary>
        /// An exact KeyType match is returned immediately; otherwise the last carried item with a
        /// negative KeyType acts as a wildcard, or null. Example: looking for key 3 among items
        /// with keys -1 and 3 returns the key-3 item.
        /// </summary>
        public GameCardItem GetItemByRequiredKey(int requiredKeyType)
        {
            GameCardItem wildKeyItem = null;
            if (this.Items != null)
            {
                foreach (GameCardItem item in this.Items)
                {
                    if (item.KeyType == requiredKeyType)
                    {
                        return item;
                    }
                    else if (item.KeyType < 0)
                    {
                        wildKeyItem = item;
                    }
                }
            }
            return wildKeyItem;
        }

        public int GetVisibilityRange()
        {
            return 5;
        }

        /// <summary>
        /// True when the given square differs from the character's current logical position.
        /// </summary>
        public bool IsClonedChar(int row, int col)
        {
            return (this.Row != row || this.Col != col);
        }

        /// <summary>
        /// Creates the selection highlight as a child of the visual so it follows the character, or
        /// destroys it on deselection; nothing happens without a visual.
        /// </summary>
        protected void UpdateSelectedStatus()
        {
            if (this.Visual != null)
            {
                if (this.IsSelected)
                {
                    GameObject hlPrefab = LevelPrefabs.Instance.HlSelectedChar;
                    currentHighlight = GameObject.Instantiate(hlPrefab, this.Visual.transform.position, Quaternion.Euler(new Vector3()));
                    currentHighlight.transform.parent = this.Visual.transform;
                }
                else if (this.currentHighlight != null)
                {
                    GameObject.Destroy(this.currentHighlight);
                    this.currentHighlight = null;
                }
            }
        }

        public void SpawnDelayed(float delayTime)
        {
            if (this.Visual != null)
            {
                Visual.SpawnDelayed(delayTime);
            }
        }

        /// <summary>
        /// Lets other code raise MovementCompleted directly, for example when a move ends without
        /// StepUpdate reaching the last square.
        /// </summary>
        public void TriggerMovementCompleted()
        {
            if (MovementCompleted != null)
            {
                MovementCompleted(this);
            }
        }
    }
}
