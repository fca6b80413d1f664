/*
 * Builds the fixed roster of eight playable hero types and supplies per-type data for them: base
 * health, movement, spell-category rules, hurt and death sound names, a default name, a localized
 * race name and a display sort index. Each lookup is a switch on the hero's type, so adding a hero
 * type means adding a case to every switch here as well as an entry in GetAllHeroes. GetAllHeroes
 * only constructs the heroes; setting stats and sort index are separate static calls that need a
 * hero already carrying its HeroType.
 */
using System.Collections.Generic;
using System.Text;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Items;

namespace Zenvodor.XQuest1.Engine
{
    public class HeroStatsHelper
    {
        /// <summary>
        /// Returns a new list on each call with one Hero per type, in an order that differs from
        /// the SortIndex order set by InitHeroSortIndex. Wizard is second here and sorts as 1, but
        /// druid is seventh here and sorts as 4, so callers that need display order must sort by
        /// SortIndex.
        /// </summary>
        public static List<Items.Hero> GetAllHeroes()
        {
            List<Items.Hero> retList = new List<Hero>();

            retList.Add(new Hero(XQConsts.HeroesTypes.barbarian));
            retList.Add(new Hero(XQConsts.HeroesTypes.wizard));
            retList.Add(new Hero(XQConsts.HeroesTypes.dwarf));
            retList.Add(new Hero(XQConsts.HeroesTypes.paladin));
            retList.Add(new Hero(XQConsts.HeroesTypes.assassin));
            retList.Add(new Hero(XQConsts.HeroesTypes.warmage));
            retList.Add(new Hero(XQConsts.HeroesTypes.druid));
            retList.Add(new Hero(XQConsts.HeroesTypes.evoker)); 

            return retList;
        }

        /// <summary>
        /// Delegates entirely to InitHeroStats and does not set SortIndex, which needs its own
        /// InitHeroSortIndex call.
        /// </summary>
        public static void InitHero(Hero hero)
        {
            InitHeroStats(hero);
        }

        /// <summary>
        /// Overwrites the hero's base values according to its HeroType. There is no default case,
        /// so a type not listed leaves the hero untouched.
        /// </summary>
        public static void InitHeroStats(Hero hero)
        {
            switch (hero.HeroType)
            {
                case XQConsts.HeroesTypes.barbarian:
                    {
                        // Barbarian has the highest base health of all types (8), and every case
                        // gives 2 move points.
                        hero.BaseHealthPoints = 8;
                        hero.BaseMovePoints = 2;
                        hero.FreeSpellCategories = 0;
                        hero.HasFixedSpellCategory = true;
                        hero.FixedSpellCategory = XQConsts.SpellCategories.barbarian;

                        // Several types use the same death sound name, so renaming that sound
                        // means editing every case that uses it.
                        hero.SfxDeathName = "sfx-char-male-die1";
                        hero.SfxHurtName = "sfx-char-male-hurt1";

                        break;
                    }
                case XQConsts.HeroesTypes.dwarf:
                    {
                        hero.BaseHealthPoints = 7;
                        hero.BaseMovePoints = 2;
                        hero.FreeSpellCategories = 0;
                        hero.HasFixedSpellCategory = true;
                        hero.FixedSpellCategory = XQConsts.SpellCategories.dwarf;

                        hero.SfxDeathName = "sfx-char-male-die1";
                        hero.SfxHurtName = "sfx-char-male-hurt2";

                        break;
                    }
                case XQConsts.HeroesTypes.wizard:
                    {
                        hero.BaseHealthPoints = 4;
                        hero.BaseMovePoints = 2;
                        // Wizard gets three freely chosen spell categories instead of a fixed one
                        // and does not assign HasFixedSpellCategory or FixedSpellCategory.
                        hero.FreeSpellCategories = 3;

                        hero.SfxDeathName = "sfx-char-male-die2";
                        hero.SfxHurtName = "sfx-char-male-hurt3";

                        break;
                    }
                case XQConsts.HeroesTypes.paladin:
                    {
                        hero.BaseHealthPoints = 5;
                        hero.BaseMovePoints = 2;
                        hero.FreeSpellCategories = 0;
                        hero.HasFixedSpellCategory = true;
                        hero.FixedSpellCategory = XQConsts.SpellCategories.paladin;

                        hero.SfxDeathName = "sfx-char-female-die1";
                        hero.SfxHurtName = "sfx-char-female-hurt1";

                        break;
                    }
                case XQConsts.HeroesTypes.druid:
                    {
                        hero.BaseHealthPoints = 5;
                        hero.BaseMovePoints = 2;
                        hero.FreeSpellCategories = 0;
                        hero.HasFixedSpellCategory = true;
                        hero.FixedSpellCategory = XQConsts.SpellCategories.druid;

                        hero.SfxDeathName = "sfx-char-female-die1";
                        hero.SfxHurtName = "sfx-char-female-hurt1";

                        break;
                    }
                case XQConsts.HeroesTypes.assassin:
                    {
                        hero.BaseHealthPoints = 6;
                        hero.BaseMovePoints = 2;
                        hero.FreeSpellCategories = 0;
                        hero.HasFixedSpellCategory = true;
                        hero.FixedSpellCategory = XQConsts.SpellCategories.assassin;

                        hero.SfxDeathName = "sfx-char-female-die1";
                        hero.SfxHurtName = "sfx-char-female-hurt2";

                        break;
                    }
                case XQConsts.HeroesTypes.evoker:
                    {
                        hero.BaseHealthPoints = 4;
                        hero.BaseMovePoints = 2;
                        hero.FreeSpellCategories = 0;
                        hero.HasFixedSpellCategory = true;
                        hero.FixedSpellCategory = XQConsts.SpellCategories.evoker;

                        hero.SfxDeathName = "sfx-char-female-die1";
                        hero.SfxHurtName = "sfx-char-female-hurt1";

                        break;
                    }
                case XQConsts.HeroesTypes.warmage:
                    {
                        hero.BaseHealthPoints = 5;
                        hero.BaseMovePoints = 2;
                        // Warmage gets one free category and, like the wizard, keeps whatever
                        // HasFixedSpellCategory and FixedSpellCategory values the hero already
                        // had.
                        hero.FreeSpellCategories = 1;

                        hero.SfxDeathName = "sfx-char-female-die1";
                        hero.SfxHurtName = "sfx-char-female-hurt2";

                        break;
                    }
            }
        }

        /// <summary>
        /// Names are hard-coded per type, not read from resources; any other enum value yields an
        /// empty string.
        /// </summary>
        public static string GetHeroDefaultName(XQConsts.HeroesTypes heroType)
        {
            switch (heroType)
            {
                case XQConsts.HeroesTypes.barbarian:
                    return "Brogrer";
                case XQConsts.HeroesTypes.wizard:
                    return "Rewyn";
                case XQConsts.HeroesTypes.dwarf:
                    return "Thakar";
                case XQConsts.HeroesTypes.paladin:
                    return "Eryn";
                case XQConsts.HeroesTypes.assassin:
                    return "Lyne";
                case XQConsts.HeroesTypes.druid:
                    return "Saega";
                case XQConsts.HeroesTypes.evoker:
                    return "Sabil";
                case XQConsts.HeroesTypes.warmage:
                    return "Wynna";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds the resource key from the enum member name. For example, dwarf gives "herorace" +
        /// "dwarf" = "heroracedwarf". BaseResourceManager lower-cases keys, so the casing of the
        /// enum name does not matter. A missing entry comes back as the key text itself.
        /// </summary>
        public static string GetHeroRaceName(XQConsts.HeroesTypes heroType)
        {
            return XRes.GetString("herorace" + heroType.ToString());
        }

        /// <summary>
        /// Gives each type a distinct position from 0 to 7 in this order: barbarian, wizard, dwarf,
        /// paladin, druid, assassin, evoker, warmage. The order of the cases does not matter, and
        /// an unlisted type keeps its SortIndex.
        /// </summary>
        public static void InitHeroSortIndex(Hero hero)
        {
            switch (hero.HeroType)
            {
                case XQConsts.HeroesTypes.barbarian:
                    {
                        hero.SortIndex = 0;
                        break;
                    }
                case XQConsts.HeroesTypes.dwarf:
                    {
                        hero.SortIndex = 2;
                        break;
                    }
                case XQConsts.HeroesTypes.wizard:
                    {
                        hero.SortIndex = 1;
                        break;
                    }
                case XQConsts.HeroesTypes.paladin:
                    {
                        hero.SortIndex = 3;
                        break;
                    }
                case XQConsts.HeroesTypes.druid:
                    {
                        hero.SortIndex = 4;
                        break;
                    }
                case XQConsts.HeroesTypes.assassin:
                    {
                        hero.SortIndex = 5;
                        break;
                    }
                case XQConsts.HeroesTypes.evoker:
                    {
                        hero.SortIndex = 6;
                        break;
                    }
                case XQConsts.HeroesTypes.warmage:
                    {
                        hero.SortIndex = 7;
                        break;
                    }
            }
        }
    }
}
