namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// Game-wide enumerations. Member names are parsed from asset names and built into resource
    /// keys, image and prefab names, so they are spelled exactly as the game uses them. Saves
    /// store enums as numbers, so the declaration order is part of the save format: add new
    /// members at the end only.
    /// </summary>
    public class XQConsts
    {
        /// <summary>
        /// Game modes, kept as plain ints because saves and scenes store the mode as an int
        /// (0 normal, 1 hardcore).
        /// </summary>
        public class GameModes
        {
            /// <summary>
            /// No mode chosen yet; never a real mode.
            /// </summary>
            public const int None = -1;
        }

        /// <summary>
        /// Hero races.
        /// </summary>
        public enum HeroesTypes
        {
            barbarian,
            wizard,
            dwarf,
            paladin,
            assassin,
            warmage,
            druid,
            evoker,
            amazon
        }

        /// <summary>
        /// Enemy kinds. The first sixteen follow the generator's weak-to-strong order
        /// (GeneratorEngine.GetSortedEnemyTypes); evoked and transformation creatures follow.
        /// </summary>
        public enum EnemiesTypes
        {
            goblin_warrior,
            goblin_archer,
            skeleton_warrior,
            orc_warrior,
            orc_archer,
            deadwarrior,
            troll_warrior,
            troll_wizard,
            ifrit,
            helldog,
            darkknight,
            ogre,
            skeleton_wizard,
            cyclops,
            chaos_lord,
            daemon,
            evo_troll,
            evo_minotaur,
            evo_golem,
            transf_wolf,
            transf_leopard,
            transf_lizard
        }

        /// <summary>
        /// Equipment cards.
        /// </summary>
        public enum EquipCardTypes
        {
            WeaponDefBarbarian,
            WeaponDefDwarf,
            WeaponDefWizard,
            WeaponDefPaladin,
            WeaponDefDruid,
            WeaponDefAssassin,
            WeaponDefEvoker,
            WeaponDefWarmage,
            Sword1,
            Sword2,
            Sword3,
            Hammer1,
            Hammer2,
            Axe1,
            Axe2,
            Axe3,
            Spear1,
            Spear2,
            Blade1,
            Blade2,
            Wand1,
            Wand2,
            Wand3,
            BlackSword,
            DwarvenHammer,
            BladeOfImmortals,
            ArmorDefBarbarian,
            ArmorDefDwarf,
            ArmorDefWizard,
            ArmorDefPaladin,
            ArmorDefDruid,
            ArmorDefAssassin,
            ArmorDefEvoker,
            ArmorDefWarmage,
            Armor_l1,
            Armor_h1,
            Armor_m1,
            Shield1,
            Helmet_h1,
            Helmet_m1,
            Belt_h1,
            Accessories1,
            Accessories2,
            Accessories3,
            Accessories4,
            Accessories5,
            LightRune,
            EnemyWeapon,
            EnemyArmor,
            unknown
        }

        /// <summary>
        /// Equipment categories, in their display and sort order.
        /// </summary>
        public enum EquipCategories
        {
            Weapon,
            Armor,
            Shield,
            Helmet,
            Belt,
            Accessories
        }

        /// <summary>
        /// Equipment sub-categories (weapon kinds and armor weights).
        /// </summary>
        public enum EquipSubCategories
        {
            None,
            Sword,
            Axe,
            Hammer,
            Spear,
            Blade,
            Wand,
            Bow,
            Heavy,
            Light,
            Magic
        }

        /// <summary>
        /// Item (consumable and treasure) cards.
        /// </summary>
        public enum ItemCardTypes
        {
            EmptyChest,
            GoldChest,
            GoldPurse,
            AddLifePointsA,
            AddLifePointsB,
            DoubleAttack,
            DoubleMovement,
            IncreaseAttackTurnA,
            IncreaseAttackTurnB,
            IncreaseDefenseTurnA,
            IncreaseDefenseTurnB,
            SpawnMonster
        }

        /// <summary>
        /// Spell and ability cards.
        /// </summary>
        public enum SpellCardTypes
        {
            Fire1,
            Fire2,
            Fire3,
            Water1,
            Water2,
            Water3,
            Nature1,
            Nature2,
            Nature3,
            Air1,
            Air2,
            Air3,
            Poison1,
            Poison2,
            Poison3,
            Barbarian1,
            Barbarian2,
            Dwarf1,
            Dwarf2,
            Evoker1,
            Evoker2,
            Evoker3,
            Druid1,
            Druid2,
            Druid3,
            Assassin1,
            Assassin2,
            Paladin1,
            Paladin2,
            Paladin3,
            Chaos1,
            Chaos2,
            Chaos3,
            Chaos4,
            Chaos5,
            Chaos6,
            Chaos7,
            ReturnToNormalForm
        }

        /// <summary>
        /// Spell schools.
        /// </summary>
        public enum SpellCategories
        {
            fire,
            water,
            nature,
            air,
            poison,
            barbarian,
            dwarf,
            evoker,
            druid,
            assassin,
            paladin,
            enemy,
            others
        }

        /// <summary>
        /// Which party a hero screen works on.
        /// </summary>
        public enum HeroesModes
        {
            Quest,
            Game,
            TeamSelection
        }

        /// <summary>
        /// What the item details panel is showing the card for.
        /// </summary>
        public enum ItemDetailsModes
        {
            GameConsumables,
            GamePickup,
            HeroManagementEquipped,
            HeroManagementInventory,
            MarketPurchase,
            MarketSell
        }

        /// <summary>
        /// Kinds of map object on a board square or separator.
        /// </summary>
        public enum LevelItemTypes
        {
            none,
            unknown,
            door,
            wall,
            chest,
            special,
            block,
            trapDamage,
            armory,
            exit,
            secretDoor,
            dropped_item,
            searchableDecoration,
            decoration,
            npc,
            holder_block,
            holder_event
        }

        /// <summary>
        /// Kinds of floor tile.
        /// </summary>
        public enum LevelTileTypes
        {
            room,
            path,
            empty
        }

        /// <summary>
        /// Character states on the board.
        /// </summary>
        public enum CharStatuses
        {
            Normal,
            Moving,
            Dead,
            Exited
        }

        /// <summary>
        /// Kinds of attack.
        /// </summary>
        public enum AttackTypes
        {
            Melee,
            Ranged,
            Magic
        }

        /// <summary>
        /// Kinds of die face set.
        /// </summary>
        public enum DiceTypes
        {
            Attack,
            Defense,
            HeroDefense,
            EnemyDefense
        }

        /// <summary>
        /// Kinds of non-player character.
        /// </summary>
        public enum NpcTypes
        {
            unknown,
            talknpc
        }

        /// <summary>
        /// Sources a quest list shows.
        /// </summary>
        public enum QuestListModes
        {
            Local
        }

        /// <summary>
        /// Kinds of quest.
        /// </summary>
        public enum QuestTypes
        {
            Primary
        }

        /// <summary>
        /// Whose turn a dungeon game is at (saved with the dungeon; 0 is the heroes' turn).
        /// </summary>
        public enum GameStatuses
        {
            PlayerTurn,
            CpuTurn
        }
    }
}
