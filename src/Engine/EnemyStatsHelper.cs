/*
 * Supplies per-enemy-type game data keyed on XQConsts.EnemiesTypes: default stats and sound names
 * for a LevelCharacter, an enemy weapon card, an enemy armor card, and a localized display name.
 * Each of the first three is a switch over the same set of enemy types. A new type therefore needs
 * a case in all three switches to get more than defaults. The weapon and armor lookups give an
 * unlisted type a bare card with only its card type and category set. The name lookup falls back
 * to the enum name when no localized text is found.
 */
using System.Text;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;

namespace Zenvodor.XQuest1.Engine
{
    /// <summary>
    /// Contains only static lookups and holds no fields, so its methods can be called in any order
    /// and share nothing between calls.
    /// </summary>
    public class EnemyStatsHelper
    {
        /// <summary>
        /// Fills health, movement and gold only where the enemy still holds 0, so values already
        /// set on the LevelCharacter win. The three sound names are always overwritten. A
        /// troll_warrior with BaseHealthPoints 0 gets 2, while one already at 5 keeps 5. A type
        /// without a case leaves the enemy unchanged.
        /// </summary>
        public static void InitEnemyStats(LevelCharacter enemy, XQConsts.EnemiesTypes enemyType)
        {
            switch (enemyType)
            {
                // The two goblin types share identical defaults and sounds: 1 health, 10 movement
                // and 8 gold, the lowest gold value of any type that grants gold here.
                case XQConsts.EnemiesTypes.goblin_warrior:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 10;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 8;
                    enemy.SfxDeathName = "sfx-char-monster-die4";
                    enemy.SfxHurtName = "sfx-char-monster-hurt5";
                    enemy.SfxSteps = "sfx-game-steps-hum4";
                    break;
                case XQConsts.EnemiesTypes.goblin_archer:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 10;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 8;
                    enemy.SfxDeathName = "sfx-char-monster-die4";
                    enemy.SfxHurtName = "sfx-char-monster-hurt5";
                    enemy.SfxSteps = "sfx-game-steps-hum4";
                    break;
                // Skeleton warrior gets 1 health, 6 movement and 10 gold. It uses the same death
                // and hurt sounds as both troll types and the skeleton wizard.
                case XQConsts.EnemiesTypes.skeleton_warrior:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 6;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 10;
                    enemy.SfxDeathName = "sfx-char-monster-die9";
                    enemy.SfxHurtName = "sfx-char-monster-hurt1";
                    enemy.SfxSteps = "sfx-game-steps-hum6";
                    break;
                // Orc warrior and orc archer share 1 health, 8 movement, 15 gold and the same
                // three sounds, just as the goblin pair do.
                case XQConsts.EnemiesTypes.orc_warrior:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 8;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 15;
                    enemy.SfxDeathName = "sfx-char-monster-die7";
                    enemy.SfxHurtName = "sfx-char-monster-hurt2";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
                case XQConsts.EnemiesTypes.orc_archer:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 8;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 15;
                    enemy.SfxDeathName = "sfx-char-monster-die7";
                    enemy.SfxHurtName = "sfx-char-monster-hurt2";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
                // Dead warrior has the lowest movement of the 1-health types at 5, with the same
                // 15 gold as the orcs.
                case XQConsts.EnemiesTypes.deadwarrior:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 5;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 15;
                    enemy.SfxDeathName = "sfx-char-monster-die7";
                    enemy.SfxHurtName = "sfx-char-monster-hurt4";
                    enemy.SfxSteps = "sfx-game-steps-hum2";
                    break;
                // Troll warrior and troll wizard both start with 2 health and 20 gold and share
                // sounds. They differ only in movement, 4 against 8.
                case XQConsts.EnemiesTypes.troll_warrior:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 2;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 4;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 20;
                    enemy.SfxDeathName = "sfx-char-monster-die9";
                    enemy.SfxHurtName = "sfx-char-monster-hurt1";
                    enemy.SfxSteps = "sfx-game-steps-hum2";
                    break;
                case XQConsts.EnemiesTypes.troll_wizard:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 2;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 8;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 20;
                    enemy.SfxDeathName = "sfx-char-monster-die9";
                    enemy.SfxHurtName = "sfx-char-monster-hurt1";
                    enemy.SfxSteps = "sfx-game-steps-hum2";
                    break;
                // Ifrit pairs 1 health with the highest movement here (10, equal to the goblins)
                // and gives 20 gold.
                case XQConsts.EnemiesTypes.ifrit:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 10;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 20;
                    enemy.SfxDeathName = "sfx-char-monster-die2";
                    enemy.SfxHurtName = "sfx-char-monster-hurt2";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
                // Helldog gets 2 health, 6 movement and 25 gold, the same gold as the dark knight.
                case XQConsts.EnemiesTypes.helldog:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 2;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 6;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 25;
                    enemy.SfxDeathName = "sfx-char-monster-die2";
                    enemy.SfxHurtName = "sfx-char-monster-hurt1";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
                // Dark knight has 3 health and uses a male death sound rather than a monster one.
                // Chaos lord is the only other type given it.
                case XQConsts.EnemiesTypes.darkknight:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 3;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 6;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 25;
                    enemy.SfxDeathName = "sfx-char-male-die1";
                    enemy.SfxHurtName = "sfx-char-monster-hurt1";
                    enemy.SfxSteps = "sfx-game-steps-hum7";
                    break;
                // Ogre and skeleton wizard are both worth 40 gold. The ogre gets 2 health and the
                // skeleton wizard 3, and both get 7 movement.
                case XQConsts.EnemiesTypes.ogre:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 2;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 7;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 40;
                    enemy.SfxDeathName = "sfx-char-monster-die2";
                    enemy.SfxHurtName = "sfx-char-monster-hurt6";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
                case XQConsts.EnemiesTypes.skeleton_wizard:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 3;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 7;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 40;
                    enemy.SfxDeathName = "sfx-char-monster-die9";
                    enemy.SfxHurtName = "sfx-char-monster-hurt1";
                    enemy.SfxSteps = "sfx-game-steps-hum2";
                    break;
                // Cyclops has the highest default health in this switch (4), paired with the
                // lowest movement (4, shared with the troll warrior), and gives 50 gold.
                case XQConsts.EnemiesTypes.cyclops:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 4;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 4;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 50;
                    enemy.SfxDeathName = "sfx-char-monster-die3";
                    enemy.SfxHurtName = "sfx-char-monster-hurt2";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
                // Chaos lord gives 75 gold and takes male death, hurt and step sounds rather than
                // monster ones.
                case XQConsts.EnemiesTypes.chaos_lord:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 3;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 7;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 75;
                    enemy.SfxDeathName = "sfx-char-male-die1";
                    enemy.SfxHurtName = "sfx-char-male-hurt4";
                    enemy.SfxSteps = "sfx-game-steps-hum5";
                    break;
                // Daemon has the highest default gold of any type here, 90, with 3 health and 6
                // movement.
                case XQConsts.EnemiesTypes.daemon:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 3;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 6;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 90;
                    enemy.SfxDeathName = "sfx-char-monster-die6";
                    enemy.SfxHurtName = "sfx-char-monster-hurt2";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
                // The three evo types get a gold default of 0, so a zero field stays zero, while a
                // nonzero GoldPerKill set earlier is kept. Their health and movement defaults
                // still apply as for the other types.
                case XQConsts.EnemiesTypes.evo_troll:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 1;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 7;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 0;
                    enemy.SfxDeathName = "sfx-char-monster-die7";
                    enemy.SfxHurtName = "sfx-char-monster-hurt7";
                    enemy.SfxSteps = "sfx-game-steps-hum7";
                    break;
                case XQConsts.EnemiesTypes.evo_minotaur:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 2;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 6;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 0;
                    enemy.SfxDeathName = "sfx-char-monster-die6";
                    enemy.SfxHurtName = "sfx-char-monster-hurt1";
                    enemy.SfxSteps = "sfx-game-steps-hum3";
                    break;
                case XQConsts.EnemiesTypes.evo_golem:
                    if (enemy.BaseHealthPoints == 0) enemy.BaseHealthPoints = 3;
                    if (enemy.BaseMovePoints == 0) enemy.BaseMovePoints = 5;
                    if (enemy.GoldPerKill == 0) enemy.GoldPerKill = 0;
                    enemy.SfxDeathName = "sfx-char-monster-die3";
                    enemy.SfxHurtName = "sfx-char-monster-hurt2";
                    enemy.SfxSteps = "sfx-game-steps-monster1";
                    break;
            }
        }

        /// <summary>
        /// Builds a new EnemyWeapon card on every call, so callers never share one instance. The
        /// card is categorised as Weapon, and the enemy type then sets its attack sound and
        /// AttackDiceAbsolute. Melee types set only those two fields. The four ranged types (goblin
        /// archer, orc archer, troll wizard, skeleton wizard) also turn on ranged attack with a
        /// range and a projectile name.
        /// </summary>
        public static GameCardEquipment GetEnemyWeapon(XQConsts.EnemiesTypes enemyType)
        {
            GameCardEquipment weapon = new GameCardEquipment(XQConsts.EquipCardTypes.EnemyWeapon);
            weapon.EquipmentCategory = XQConsts.EquipCategories.Weapon;

            switch (enemyType)
            {
                // Both goblins use AttackDiceAbsolute 2. Only the archer's card allows ranged
                // attack.
                case XQConsts.EnemiesTypes.goblin_warrior:
                    weapon.SfxName = "sfx-attack-melee3";
                    weapon.Effect.AttackDiceAbsolute = 2;
                    break;
                // Goblin archer has the shortest reach of the ranged types at 3, against 4 for the
                // orc archer and troll wizard and 5 for the skeleton wizard.
                case XQConsts.EnemiesTypes.goblin_archer:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 3;
                    weapon.Effect.ProjectileType = "ProjectileArrow";
                    weapon.SfxName = "sfx-attack-arrow";
                    weapon.Effect.AttackDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.skeleton_warrior:
                    weapon.SfxName = "sfx-attack-melee1";
                    weapon.Effect.AttackDiceAbsolute = 2;
                    break;
                // Orc warrior and orc archer both attack with 3, one more than the goblin pair.
                case XQConsts.EnemiesTypes.orc_warrior:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.AttackDiceAbsolute = 3;
                    break;
                case XQConsts.EnemiesTypes.orc_archer:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 4;
                    weapon.Effect.ProjectileType = "ProjectileArrow";
                    weapon.SfxName = "sfx-attack-arrow";
                    weapon.Effect.AttackDiceAbsolute = 3;
                    break;
                case XQConsts.EnemiesTypes.deadwarrior:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.AttackDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.troll_warrior:
                    weapon.SfxName = "sfx-attack-melee2";
                    weapon.Effect.AttackDiceAbsolute = 3;
                    break;
                // Troll wizard is ranged, with reach 4, but has AttackDiceAbsolute 1, the lowest
                // attack value in this switch.
                case XQConsts.EnemiesTypes.troll_wizard:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 4;
                    weapon.Effect.ProjectileType = "ProjectileGreenFire";
                    weapon.SfxName = "sfx-attack-wand-std";
                    weapon.Effect.AttackDiceAbsolute = 1;
                    break;
                // Ifrit and helldog share the same attack sound and an attack of 3.
                case XQConsts.EnemiesTypes.ifrit:
                    weapon.SfxName = "sfx-attack-melee6";
                    weapon.Effect.AttackDiceAbsolute = 3;
                    break;
                case XQConsts.EnemiesTypes.helldog:
                    weapon.SfxName = "sfx-attack-melee6";
                    weapon.Effect.AttackDiceAbsolute = 3;
                    break;
                case XQConsts.EnemiesTypes.darkknight:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.AttackDiceAbsolute = 3;
                    break;
                case XQConsts.EnemiesTypes.ogre:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.AttackDiceAbsolute = 2;
                    break;
                // Skeleton wizard has the longest range (5) and attacks with 4.
                case XQConsts.EnemiesTypes.skeleton_wizard:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 5;
                    weapon.Effect.ProjectileType = "ProjectileDarkness";
                    weapon.SfxName = "sfx-attack-wand-std";
                    weapon.Effect.AttackDiceAbsolute = 4;
                    break;
                // Cyclops has the highest attack value here, 5. Chaos lord and daemon follow at 4.
                case XQConsts.EnemiesTypes.cyclops:
                    weapon.SfxName = "sfx-attack-melee2";
                    weapon.Effect.AttackDiceAbsolute = 5;
                    break;
                case XQConsts.EnemiesTypes.chaos_lord:
                    weapon.SfxName = "sfx-attack-melee2";
                    weapon.Effect.AttackDiceAbsolute = 4;
                    break;
                case XQConsts.EnemiesTypes.daemon:
                    weapon.SfxName = "sfx-attack-melee3";
                    weapon.Effect.AttackDiceAbsolute = 4;
                    break;
                // The evo troll and evo minotaur attack with 2 and the evo golem with 3. Each
                // differs from the others only in sound and value.
                case XQConsts.EnemiesTypes.evo_troll:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.AttackDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.evo_minotaur:
                    weapon.SfxName = "sfx-attack-melee7";
                    weapon.Effect.AttackDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.evo_golem:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.AttackDiceAbsolute = 3;
                    break;
            }

            return weapon;
        }

        /// <summary>
        /// Builds an armor card the same way, with the EnemyArmor card type and Armor category, and
        /// stores the value in DefenseDiceAbsolute. Each case also sets the same sound as
        /// GetEnemyWeapon does for that type, and the ranged types set the same ranged flag, range
        /// and projectile. The local keeps the name weapon even though it holds the armor card.
        /// </summary>
        public static GameCardEquipment GetEnemyArmor(XQConsts.EnemiesTypes enemyType)
        {
            GameCardEquipment weapon = new GameCardEquipment(XQConsts.EquipCardTypes.EnemyArmor);
            weapon.EquipmentCategory = XQConsts.EquipCategories.Armor;

            switch (enemyType)
            {
                // Goblins defend with 1, the lowest value here, shared only with the evo troll.
                case XQConsts.EnemiesTypes.goblin_warrior:
                    weapon.SfxName = "sfx-attack-melee3";
                    weapon.Effect.DefenseDiceAbsolute = 1;
                    break;
                case XQConsts.EnemiesTypes.goblin_archer:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 3;
                    weapon.Effect.ProjectileType = "ProjectileArrow";
                    weapon.SfxName = "sfx-attack-arrow";
                    weapon.Effect.DefenseDiceAbsolute = 1;
                    break;
                case XQConsts.EnemiesTypes.skeleton_warrior:
                    weapon.SfxName = "sfx-attack-melee1";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.orc_warrior:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
                // The ranged settings on this armor card repeat the orc archer's weapon card
                // exactly: range 4 with arrows.
                case XQConsts.EnemiesTypes.orc_archer:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 4;
                    weapon.Effect.ProjectileType = "ProjectileArrow";
                    weapon.SfxName = "sfx-attack-arrow";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.deadwarrior:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.DefenseDiceAbsolute = 3;
                    break;
                // Troll warrior defends with 4, one more than its attack of 3 from GetEnemyWeapon.
                case XQConsts.EnemiesTypes.troll_warrior:
                    weapon.SfxName = "sfx-attack-melee2";
                    weapon.Effect.DefenseDiceAbsolute = 4;
                    break;
                case XQConsts.EnemiesTypes.troll_wizard:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 4;
                    weapon.Effect.ProjectileType = "ProjectileGreenFire";
                    weapon.SfxName = "sfx-attack-wand-std";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.ifrit:
                    weapon.SfxName = "sfx-attack-melee6";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
                case XQConsts.EnemiesTypes.helldog:
                    weapon.SfxName = "sfx-attack-melee6";
                    weapon.Effect.DefenseDiceAbsolute = 3;
                    break;
                case XQConsts.EnemiesTypes.darkknight:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
                // Ogre defends with 3 but attacks with only 2.
                case XQConsts.EnemiesTypes.ogre:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.DefenseDiceAbsolute = 3;
                    break;
                // Skeleton wizard defends with 4, matching its attack.
                case XQConsts.EnemiesTypes.skeleton_wizard:
                    weapon.Effect.IsAllowRangedAttack = true;
                    weapon.Effect.RangeSize = 5;
                    weapon.Effect.ProjectileType = "ProjectileDarkness";
                    weapon.SfxName = "sfx-attack-wand-std";
                    weapon.Effect.DefenseDiceAbsolute = 4;
                    break;
                // Cyclops and chaos lord both defend with 4.
                case XQConsts.EnemiesTypes.cyclops:
                    weapon.SfxName = "sfx-attack-melee2";
                    weapon.Effect.DefenseDiceAbsolute = 4;
                    break;
                case XQConsts.EnemiesTypes.chaos_lord:
                    weapon.SfxName = "sfx-attack-melee2";
                    weapon.Effect.DefenseDiceAbsolute = 4;
                    break;
                // Daemon has the highest defense value in this switch, 5.
                case XQConsts.EnemiesTypes.daemon:
                    weapon.SfxName = "sfx-attack-melee3";
                    weapon.Effect.DefenseDiceAbsolute = 5;
                    break;
                case XQConsts.EnemiesTypes.evo_troll:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.DefenseDiceAbsolute = 1;
                    break;
                case XQConsts.EnemiesTypes.evo_minotaur:
                    weapon.SfxName = "sfx-attack-melee7";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
                // Evo golem defends with 2, below its attack of 3. The evo minotaur also defends
                // with 2.
                case XQConsts.EnemiesTypes.evo_golem:
                    weapon.SfxName = "sfx-attack-melee4";
                    weapon.Effect.DefenseDiceAbsolute = 2;
                    break;
            }

            return weapon;
        }

        /// <summary>
        /// Looks up "enemy_" plus the enum name, for example "enemy_goblin_warrior". Any exception
        /// from XRes.GetString is swallowed and leaves the name empty.
        /// </summary>
        public static string GetEnemyName(XQConsts.EnemiesTypes enemyType)
        {
            string name = string.Empty;
            try
            {
                name = XRes.GetString("enemy_" + enemyType.ToString());
            }
            catch { }

            // A null or empty lookup falls back to the raw enum name, such as "goblin_warrior", so
            // the caller always gets readable text.
            if (string.IsNullOrEmpty(name))
                name = enemyType.ToString();

            return name;
        }
    }
}
