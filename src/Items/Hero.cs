/*
 * Represents a player hero on the level map and builds on the shared character base with
 * hero-specific prefabs, icons, default weapon and armor, fixed spells and equipment handling. The
 * hero type chosen at construction drives most lookups, and Init must have run for GameStats, the
 * stats and the spells to be set up. GameStats records which enemies this hero hurt or killed
 * during a game and is reset on a new game and before saving. Transformation swaps the on-map
 * visual between the hero prefab and a creature prefab and rescales health by its old ratio. The
 * weapon and shield attached to the visual are synced from the equipment list through mount
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zenvodor.XQuest1.Common;
using static Zenvodor.XQuest1.Common.XQConsts;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Common;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;

using XmlType = System.Xml.Serialization.XmlTypeAttribute;
using XmlInclude = System.Xml.Serialization.XmlIncludeAttribute;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Items
{
    /// <summary>
    /// Heroes compare only by SortIndex, so sorting a list of heroes orders them by the index the
    /// stats helper assigns.
    /// </summary>
    public class Hero : LevelCharacter, IComparable
    {
        /// <summary>
        /// Selects the prefab, icon names, default weapon and armor, and wand use; it is serialized
        /// to JSON under the short key shown.
        /// </summary>
        [JsonProperty("ht")]
        public HeroesTypes HeroType;
        /// <summary>
        /// Per-game record of hurt and killed enemies; it is replaced with an empty instance by
        /// InitForNewGame and PrepareForSave, and created on demand when it is null.
        /// </summary>
        [JsonProperty("gtsss")]
        public GameHeroStats GameStats;

        /// <summary>
        /// Excluded from XML and JSON; it only gets a value through
        /// HeroStatsHelper.InitHeroSortIndex during InitStats.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public int SortIndex;
        /// <summary>
        /// Excluded from XML and JSON serialization, so it exists only in memory.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public List<DieRollResult> MoveDices;

        /// <summary>
        /// Sets nothing, so GameStats stays null and the stats stay unset until Init is called.
        /// </summary>
        public Hero()
        {
        }

        /// <summary>
        /// HeroType is assigned before Init because InitStats and the spell lookup read it, and
        /// health is filled only after Init so the maximum includes the stats just set.
        /// </summary>
        public Hero(HeroesTypes heroType)
        {
            HeroType = heroType;
            Init();
            CurrentHealthPoints = GetMaxHealthPoints();
        }

        /// <summary>
        /// An existing GameStats is kept and only a null one is created, and base.Init runs before
        /// InitStats so the hero values are applied on top of the base setup.
        /// </summary>
        public override void Init()
        {
            IsHero = true;
            if (GameStats == null)
            {
                GameStats = new GameHeroStats();
            }
            base.Init();
            InitStats();
        }

        public void InitAsset(MapItem assetChar, int row, int col)
        {
            Row = row;
            Col = col;
            InitAsset();
        }

        /// <summary>
        /// A transformed hero uses the creature's monster prefab, named from the lowercased
        /// creature type (a creature value Bear gives "char-enemy-bear"). Otherwise each hero type
        /// maps to its own hero prefab, and any other type gives null.
        /// </summary>
        protected override UnityEngine.GameObject GetPrefab()
        {
            if (IsTransformed) {
                string prefab = "char-enemy-" + TransformationCreature.ToString().ToLower();
                return LevelPrefabs.Instance.GetGameMonsterPrefab(prefab);
            } else {
                if (HeroType == HeroesTypes.barbarian) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Barbarian");
                } else if (HeroType == HeroesTypes.druid) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Druid");
                } else if (HeroType == HeroesTypes.paladin) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Paladin");
                } else if (HeroType == HeroesTypes.wizard) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Wizard");
                } else if (HeroType == HeroesTypes.evoker) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Evoker");
                } else if (HeroType == HeroesTypes.dwarf) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Dwarf");
                } else if (HeroType == HeroesTypes.assassin) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Assassin");
                } else if (HeroType == HeroesTypes.warmage) {
                    return LevelPrefabs.Instance.GetGameHeroPrefab("Warmage");
                } else {
                    return null;
                }
            }
        }

        public override void InitForNewGame(bool isStatsRestored)
        {
            // The base reset runs first, then the per-game enemy record is discarded.
            base.InitForNewGame(isStatsRestored);

            GameStats = new GameHeroStats();
        }

        public override void PrepareForSave(bool isQuestCompleted)
        {
            // The enemy record is cleared after the base save preparation, so it is empty in what
            // gets saved.
            base.PrepareForSave(isQuestCompleted);
            GameStats = new GameHeroStats();
        }

        public override string GetIconFile()
        {
            // For a wizard this gives "Heroes/Icons/char-wizard-icon".
            return "Heroes/Icons/" + GetIconFileNoPath();
        }

        public override string GetIconFileNoPath()
        {
            return "char-" + HeroType.ToString() + "-icon";
        }

        public override string GetImageFile()
        {
            return "Heroes/icons-wide/" + GetImageFileNoPath();
        }

        public override string GetImageFileNoPath()
        {
            // For a wizard this gives "wizard-icon-wide", which GetImageFile places under
            // "Heroes/icons-wide/".
            return HeroType.ToString() + "-icon-wide";
        }

        protected override string GetCharacterName()
        {
            return HeroStatsHelper.GetHeroDefaultName(HeroType);
        }

        protected override string GetCharacterDescription()
        {
            // Returns a single space, not an empty string.
            return " ";
        }

        public string GetAbilitiesDescription()
        {
            // The resource key is the prefix joined to the enum name, for example
            // "heroAbilitieswizard".
            return XRes.GetString("heroAbilities" + HeroType);
        }

        /// <summary>
        /// Each hero type gets its own default weapon card, and any type not listed falls back to
        /// the barbarian weapon.
        /// </summary>
        protected override GameCardEquipment GetDefaultAttackWeapon()
        {
            switch (HeroType)
            {
                case HeroesTypes.barbarian:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefBarbarian);
                case HeroesTypes.dwarf:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefDwarf);
                case HeroesTypes.wizard:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefWizard);
                case HeroesTypes.paladin:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefPaladin);
                case HeroesTypes.assassin:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefAssassin);
                case HeroesTypes.druid:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefDruid);
                case HeroesTypes.warmage:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefWarmage);
                case HeroesTypes.evoker:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefEvoker);
                default:
                    return new GameCardEquipment(EquipCardTypes.WeaponDefBarbarian);
            }
        }

        /// <summary>
        /// Same mapping as the default weapon, but for armor, again with the barbarian armor as the
        /// fallback.
        /// </summary>
        protected override GameCardEquipment GetDefaultDefenseArmor()
        {
            switch (HeroType)
            {
                case HeroesTypes.barbarian:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefBarbarian);
                case HeroesTypes.dwarf:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefDwarf);
                case HeroesTypes.wizard:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefWizard);
                case HeroesTypes.paladin:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefPaladin);
                case HeroesTypes.assassin:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefAssassin);
                case HeroesTypes.druid:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefDruid);
                case HeroesTypes.warmage:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefWarmage);
                case HeroesTypes.evoker:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefEvoker);
                default:
                    return new GameCardEquipment(EquipCardTypes.ArmorDefBarbarian);
            }
        }
        /// <summary>
        /// The base disarm dice count of 2 and the item limit of 4 are set before the helper calls,
        /// so any value the helpers assign to them replaces these. Fixed spells are added last.
        /// </summary>
        public void InitStats() {
            BaseDisarmTrapsDiceCount = 2;
            BaseMaxItemsCount = 4;
            
            HeroStatsHelper.InitHeroSortIndex(this);
            HeroStatsHelper.InitHero(this);
            AddFixedSpells();
        }

        /// <summary>
        /// Adds the hero's own spells only when the list is empty, so running Init again does not
        /// duplicate them and a list that already holds spells is kept.
        /// </summary>
        public override void AddFixedSpells()
        {
            // add empty list, if not exists 
            if (Spells == null)
            {
                Spells = new List<GameCardSpell>();
            }
            
            if (Spells.Count == 0)
            {
                List<GameCardSpell> heroSpells = GameCardSpellHelper.GetHeroSpells(this);
                if (heroSpells != null && heroSpells.Count > 0)
                {
                    Spells.AddRange(heroSpells);
                }
            }
        }

        /// <summary>
        /// Equip item of same category
        /// </summary>
        /// <param name="item"></param>
        /// <param name="forceEquip"></param>
        public void EquipItem(GameCardEquipment item, bool forceEquip)
        {

            // firstly try to unequip
            bool isProtection = false;
            // Walks backwards so RemoveAt does not skip entries. A same-category item is removed
            // if forceEquip is set or it is the hero default; otherwise it blocks the whole equip.
            // For example, a non-default weapon already held with forceEquip false leaves the list
            // unchanged.
            for (int i = Equipments.Count - 1; i >= 0; i--)
            {
                if (Equipments[i].EquipmentCategory == item.EquipmentCategory) {
                    if (forceEquip || Equipments[i].IsHeroDefault)
                    {
                        Equipments.RemoveAt(i);
                    }
                    else
                    {
                        isProtection = true;
                    }
                }
            }

            // Nothing is added when a protected item of the same category was found.
            if (!isProtection) {

                // remove effects which cannot be combined (shield forbidden)
                if (item.Effect != null && item.Effect.IsForbidShield) {
                    for (int i = Equipments.Count - 1; i >= 0; i--) {
                        if (Equipments[i].EquipmentCategory == EquipCategories.Shield) {
                            Equipments.RemoveAt(i);
                        }
                    }
                }

                Equipments.Add(item);
                // Re-sorts by GameCardEquipment's own ordering after each addition.
                Equipments.Sort();
            }
        }

        /// <summary>
        /// Matches by AssignedCardId rather than reference, so every entry carrying that card id is
        /// removed.
        /// </summary>
        public void UnequipItem(GameCardEquipment item) {
            if (Equipments != null) {
                for (int i = Equipments.Count - 1; i >= 0; i--) {
                    if (Equipments[i].AssignedCardId == item.AssignedCardId) {
                        Equipments.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as any equipped item's effect forbids shields; with no equipment list it is
        /// false.
        /// </summary>
        public bool IsShieldForbidden() {
            if (Equipments != null) {
                foreach (GameCardEquipment eq in Equipments) {
                    if (eq.Effect != null && eq.Effect.IsForbidShield) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A null or non-Hero argument compares as equal (0), not as smaller or larger.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null && obj is Hero) {
                return this.SortIndex.CompareTo(((Hero)obj).SortIndex);
            }
            return 0;
        }

        public void TransformToNormal(bool isShortTransform)
        {
            // The health ratio is taken as a fraction from 0 to 1 before the transformation flags
            // are cleared. A maximum of zero or less gives a ratio of 0.
            int maxHealthPoints = GetMaxHealthPoints();
            float oldHealthPercentage = maxHealthPoints <= 0 ? 0.0f : ((float)CurrentHealthPoints) / ((float)maxHealthPoints);

            IsTransformed = false;
            TransformationEffect = null;
            TransformationTurns = 0;

            // destroy prefab
            float destroyDelay = isShortTransform ? 0.4f : 2.0f;
            Visual.DestroyVisual(destroyDelay);
            InitAsset();
            Visual.SpawnDelayed(destroyDelay);

            // Rescales health to the new maximum, clamped to at least 1 and at most the maximum.
            // For example, 30 of 60 gives 0.5, and a new maximum of 80 gives 40.
            CurrentHealthPoints = Math.Min(Math.Max(1, Convert.ToInt32(GetMaxHealthPoints() * oldHealthPercentage)), GetMaxHealthPoints());
            CurrentMovementSteps = 0; // visually ends move modifier of destroyed creature , global is not ended, therefore it has to be ended manually
        }

        public void TransformToCreature(GameCardSpell spell)
        {
            // This value is used as a percentage from 0 to 100, so it is divided by 100 when
            // health is rebuilt below.
            float oldHealthPercentage = this.GetCurrentHealthPct();

            // The transformation fields are set before InitAsset so GetPrefab builds the creature
            // prefab, and TransformationTurns comes from the spell's effect.
            IsTransformed = true;
            TransformationCreature = spell.Effect.TransformToCreatureType;
            TransformationEffect = ObjectHelper<GameCardSpellEffect>.Clone(spell.Effect);
            TransformationTurns = spell.Effect.TransformTurns;

            // destroy prefab
            float transformDelay = 2.0f;
            Visual.DestroyVisual(transformDelay);
            InitAsset();
            Visual.SpawnDelayed(transformDelay);
            UpdateSelectedStatus();

            // With 50 percent and a creature maximum of 20, health becomes 10, and it is clamped
            // to at least 1 and at most the maximum.
            CurrentHealthPoints = Math.Min(Math.Max(1, Convert.ToInt32(GetMaxHealthPoints() * oldHealthPercentage / 100.0f)), GetMaxHealthPoints());
            CurrentMovementSteps = 0; // visually ends move modifier of destroyed creature , global is not ended, therefore it has to be ended manually
        }

        /// <summary>
        /// Compares card ids, not references, so a different object carrying the same
        /// AssignedCardId counts as equipped.
        /// </summary>
        public bool IsEquipped(GameCardEquipment equipment)
        {
            if (Equipments != null)
            {
                foreach (GameCardEquipment item in Equipments)
                {
                    if (equipment.AssignedCardId == item.AssignedCardId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override bool IsUsingWand()
        {
            // Only these four hero types count as wand users.
            return HeroType == HeroesTypes.wizard || HeroType == HeroesTypes.evoker || HeroType == HeroesTypes.druid || HeroType == HeroesTypes.warmage;
        }

        /// <summary>
        /// If a creature will be attacked and destroyed
        /// </summary>
        /// <param name="enemy"></param>
        public void StoreEnemyKilled(Enemy enemy)
        {
            if (GameStats == null) {
                GameStats = new GameHeroStats();
            }
            // firstly remove creature from other lists (if it was just hurt and wasn't killed)
            GameHeroStatsEnemy oldEnemy = GameStats.HurtEnemies.FirstOrDefault(x => x.CharId == enemy.CharId);
            if (oldEnemy != null) {
                GameStats.HurtEnemies.Remove(oldEnemy);
            }

            GameStats.KilledEnemies.Add(new GameHeroStatsEnemy(enemy));
        }

        /// <summary>
        /// If a creature will be attacked and NOT destroyed
        /// </summary>
        /// <param name="enemy"></param>
        public void StoreEnemyHurt(Enemy enemy)
        {
            if (GameStats == null) {
                GameStats = new GameHeroStats();
            }
            // add only first hitted creature
            if (GameStats.HurtEnemies.FirstOrDefault(x => x.CharId == enemy.CharId) == null) {
                GameStats.HurtEnemies.Add(new GameHeroStatsEnemy(enemy));
            }
        }

        /// <summary>
        /// Syncs the weapon and shield models on the visual with the current equipment. It skips
        /// the work when there is no visual or the hero is transformed, and it keeps a model whose
        /// prefab name already matches. Any exception is caught and only logged.
        /// </summary>
        public override void InitEquipmentVisual() {
            try {
                if (this.Visual != null && !IsTransformed) {
                    // right hand equip
                    GameCardEquipment weapon = GetCurrentEquipmentByCategory(EquipCategories.Weapon);
                    if (weapon != null && !String.IsNullOrEmpty(weapon.PrefabName)) {
                        // Rebuilds only when the right hand is empty or holds a different prefab;
                        // the old model is destroyed before the new one is attached.
                        if (String.IsNullOrEmpty(this.Visual.EquipRightPrefabName) || this.Visual.EquipRightPrefabName != weapon.PrefabName) {
                            if (!String.IsNullOrEmpty(this.Visual.EquipRightPrefabName)) {
                                this.RemoveCurrentEquipVisual(false);
                                // Assassins show the weapon in both hands, so both sides are
                                // removed and re-equipped with the same prefab.
                                if (this.HeroType == HeroesTypes.assassin) {
                                    this.RemoveCurrentEquipVisual(true);
                                }
                            }

                            LogHelper.LogDebug("Equips ADD: " + weapon.PrefabName);
                            this.EquipVisual(weapon.PrefabName, false);
                            if (this.HeroType == HeroesTypes.assassin) {
                                this.EquipVisual(weapon.PrefabName, true);
                            }
                        } else {
                            LogHelper.LogDebug("Equips SAME EQUIPMENT: " + this.Visual.EquipRightPrefabName);
                        }
                    } else {
                        // With no weapon, or a weapon without a prefab name, any model still shown
                        // in the right hand is removed.
                        if (!String.IsNullOrEmpty(this.Visual.EquipRightPrefabName)) {
                            this.RemoveCurrentEquipVisual(false);
                            if (this.HeroType == HeroesTypes.assassin) {
                                this.RemoveCurrentEquipVisual(true);
                            }
                        }
                    }

                    // left hand equip (assasins have two weapons - right and left hand)
                    if (this.HeroType != HeroesTypes.assassin) {
                        GameCardEquipment shield = GetCurrentEquipmentByCategory(EquipCategories.Shield);
                        if (shield != null && !String.IsNullOrEmpty(shield.PrefabName)) {
                            if (String.IsNullOrEmpty(this.Visual.EquipLeftPrefabName) || this.Visual.EquipLeftPrefabName != shield.PrefabName) {
                                if (!String.IsNullOrEmpty(this.Visual.EquipLeftPrefabName)) {
                                    this.RemoveCurrentEquipVisual(true);
                                }
                                LogHelper.LogDebug("Equips ADD: " + shield.PrefabName);
                                this.EquipVisual(shield.PrefabName, true);
                            } else {
                                LogHelper.LogDebug("Equips SAME EQUIPMENT: " + this.Visual.EquipLeftPrefabName);
                            }
                        } else {
                            // With no shield, or a shield without a prefab name, any model left in
                            // the left hand is removed.
                            if (!String.IsNullOrEmpty(this.Visual.EquipLeftPrefabName)) {
                                this.RemoveCurrentEquipVisual(true);
                            }
                        }
                    }
                }
            } catch (Exception exc) {
                LogHelper.LogDebug("ERROR EQUIPMENT: " + exc);
            }
        }

        /// <summary>
        /// Destroys the hand's model and clears both its object and prefab name, so the next sync
        /// treats that hand as empty.
        /// </summary>
        private void RemoveCurrentEquipVisual(bool isLeftHand) {
            if (isLeftHand) {
                LogHelper.LogDebug("Equips REMOVE : " + this.Visual.EquipLeftPrefabName);
                if (this.Visual.EquipLeftVisual != null) {
                    UnityEngine.Object.Destroy(this.Visual.EquipLeftVisual);
                }
                this.Visual.EquipLeftVisual = null;
                this.Visual.EquipLeftPrefabName = null;
            } else {
                LogHelper.LogDebug("Equips REMOVE : " + this.Visual.EquipRightPrefabName);
                if (this.Visual.EquipRightVisual != null) {
                    UnityEngine.Object.Destroy(this.Visual.EquipRightVisual);
                }
                this.Visual.EquipRightVisual = null;
                this.Visual.EquipRightPrefabName = null;
            }
        }

        /// <summary>
        /// Attaches a new instance of the prefab by connecting the weapon's first mount point to
        /// the hero's. The hero needs at least two points, with index 0 for the right hand and
        /// index 1 for the left. The hand's fields are set only when the attach succeeds, so after
        /// a failure the hand stays empty and the next sync tries again.
        /// </summary>
        private void EquipVisual(string prefabName, bool isLeftHand) {
            UnityEngine.GameObject weaponItem = LevelPrefabs.Instance.GetEquipmentPrefab(prefabName);
            if (weaponItem != null) {
                UnityEngine.GameObject instance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(weaponItem);
                com.ootii.Entities.MountPoints weaponMountPoints = instance.GetComponent<com.ootii.Entities.MountPoints>();

                com.ootii.Entities.MountPoints heroMountPoints = this.Visual.Visual.GetComponent<com.ootii.Entities.MountPoints>();
                if (weaponMountPoints != null && heroMountPoints != null) {
                    if (heroMountPoints.Points.Count > 1) {
                        com.ootii.Entities.MountPoint mountPointParent = heroMountPoints.Points[isLeftHand ? 1 : 0];
                        if (weaponMountPoints.Points.Count > 0) {
                            com.ootii.Entities.MountPoint mountPointChild = weaponMountPoints.Points[0];

                            weaponMountPoints.ConnectPoints(mountPointParent, mountPointChild);

                            if (isLeftHand) {
                                this.Visual.EquipLeftVisual = instance;
                                this.Visual.EquipLeftPrefabName = prefabName;
                            } else {
                                this.Visual.EquipRightVisual = instance;
                                this.Visual.EquipRightPrefabName = prefabName;
                            }
                        } else {
                            LogHelper.LogDebug("MOUNT EQUIP ERROR: child mount points is empty");
                        }
                    } else {
                        LogHelper.LogDebug("MOUNT EQUIP ERROR: parent mount has not 2 mount points for left/right hand");
                    }
                } else {
                    LogHelper.LogDebug("MOUNT EQUIP ERROR: child or parent mount points is null");
                }
            } else {
                LogHelper.LogDebug("MOUNT EQUIP ERROR:  WEAPON PREFAB NOT FOUND: " + prefabName);
            }
        }
    }
}
