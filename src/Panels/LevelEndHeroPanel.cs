/*
 * Shows one hero's end-of-level summary: its portrait found by icon file name, a death marker when
 * the hero's status is Dead, and the counts of enemies it killed and hurt. Errors are logged and
 * leave the panel partly filled.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using Assets.Scripts.Domain.Database;
    using Common;
    using Domain.Status;
    using Items;
    using UnityEngine;
    using UnityEngine.UI;

    public class LevelEndHeroPanel : BaseUI
    {
        public Image imgIcon;

        public Image imgDeath;

        public Text txtKills;

        public Text txtAssists;

        private GameHeroStats gameStats;

        public void Initialize(CharIconDatabase iconsDb, Hero hero)
        {
            try
            {
                this.gameStats = ObjectHelper<GameHeroStats>.Clone(hero.GameStats);

                var ci = iconsDb.GetByImageName(hero.GetIconFileNoPath());
                // An icon missing from the database clears the sprite instead of throwing.
                this.imgIcon.sprite = ci == null ? null : ci.Icon;

                // The marker is set in both directions, so a reused panel hides it again for a
                // living hero.
                this.imgDeath.gameObject.SetActive(hero.Status == XQConsts.CharStatuses.Dead);

                this.txtKills.text = this.gameStats.KilledEnemies.Count.ToString();
                this.txtAssists.text = this.gameStats.HurtEnemies.Count.ToString();
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }
    }
}
