/*
 * Fills the level-end screen with the bonus gold of the dungeon just played and up to four hero
 * panels, one per hero slot of the playing dungeon status.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using System.Collections.Generic;
    using Common;
    using Domain.Quest;
    using Engine;
    using Engine.Language;
    using Items;
    using UnityEngine;
    using UnityEngine.UI;

    public class LevelEndWindow : BaseUIWindow
    {
        public List<LevelEndHeroPanel> HeroPanels;

        public Text txtGold;

        public CharIconDatabase iconsDb;

        public void ButtonContinueClicked()
        {
            this.Hide();
        }

        public void Initialize()
        {
            // A plus sign is added and digits are grouped, so 1500 shows as "+1,500".
            this.txtGold.text = "+" + XQContext.Slot.QuestStatus.PlayingDungeonStatus.ResultBonusGold.ToString("#,##0");

            var heroes = XQContext.Slot.QuestStatus.PlayingDungeonStatus.Heroes;

            // Exactly four slots are walked, so HeroPanels needs at least four entries; slots past
            // the hero count are hidden.
            for (var i = 0; i < 4; i++)
            {
                var showPanel = false;
                if (i < heroes.Count)
                {
                    var h = heroes[i];
                    // In hardcore mode a dead hero gets no panel, e.g. three heroes with the
                    // second one dead show slots 0 and 2 only, and slots 1 and 3 are hidden.
                    if (!(XQContext.IsHardcoreMode && h.Status == XQConsts.CharStatuses.Dead))
                    {
                        showPanel = true;
                        this.HeroPanels[i].Initialize(this.iconsDb, heroes[i]);
                        this.HeroPanels[i].gameObject.SetActive(true);
                    }
                }

                if (!showPanel)
                {
                    this.HeroPanels[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
