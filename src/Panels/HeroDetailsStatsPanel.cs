/*
 * Passes the hero and mode to a HeroDetailsPanel that renders the stats. RefreshData re-renders
 * from the hero already given, so SetCurrentHero must come first. Errors from either call are
 * logged, not thrown.
 */
using System;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Items;

namespace Zenvodor.XQuest1.Panels
{
    // XQ: J #5(1/2)
    public class HeroDetailsStatsPanel : BaseUI
    {
        public HeroDetailsPanel detailsPanel;
        private Hero currentHero;
        private XQConsts.HeroesModes mode;


        public void SetCurrentHero(Hero hero, XQConsts.HeroesModes mode)
        {
            try
            {
                currentHero = hero;
                this.mode = mode;
                detailsPanel.SetCurrentCharacter(hero, mode);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// With no hero set this shows nothing, because LoadCharStats skips a null hero.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                detailsPanel.LoadCharStats();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
    }
}
