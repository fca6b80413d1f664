/*
 * Shows one hero's name, race, abilities, maximum health, image and dice icons. In team-selection
 * mode it also shows a select or deselect button and zooms the panel by its distance from the
 * screen centre. SetCurrentCharacter stores the hero and mode, then LoadCharStats fills the
 * fields. The buttons raise events carrying this panel and the hero, so the owner decides the
 * selection and can call EnableSelectButton afterwards.
 */
using System;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// Display a Hero's image, stats, etc. depending on the mode: Team Selection / Gameplay.
    /// </summary>
    public class HeroDetailsPanel : BaseUI
    {
        /// <summary>
        /// Both events are raised only when at least one handler is subscribed.
        /// </summary>
        public delegate void OnSelectHeroClickedDelegate(HeroDetailsPanel panel, Hero hero); //XQ.1.5. EDIT V - Item #4
        public event OnSelectHeroClickedDelegate OnSelectHeroClicked;
        public delegate void OnDeselectHeroClickedDelegate(HeroDetailsPanel panel, Hero hero);
        public event OnDeselectHeroClickedDelegate OnDeselectHeroClicked;

        public Text txtCharName;
        public Text txtCharClass;
        public Text txtAbilitiesDesc;
        public Image heroImage;
        public Text txtCharHp;
        public Image[] attackDiceImages;
        public Image[] defenseDiceImages;
        public Image[] movementDiceImages;

        public Button btnSelectHero;    // Hero details panel ("Select Hero" button)
        public Button btnDeSelectHero;  // Hero details panel ("Deselect Hero" button)

        private Hero hero;
        private XQConsts.HeroesModes heroesMode;


        private void Awake()
        {
            InitUI();
        }


        /// <summary>
        /// This runs in Awake, before SetCurrentCharacter can set heroesMode, so it uses the
        /// field's default value. LoadCharStats later sets the buttons correctly through
        /// EnableSelectButton.
        /// </summary>
        private void InitUI()
        {
            try
            {
                SetActive(btnSelectHero, heroesMode == XQConsts.HeroesModes.TeamSelection);
                SetActive(btnDeSelectHero, heroesMode == XQConsts.HeroesModes.TeamSelection);

                Assets.Scripts.Engine.UIHelper.InitComponentSfx(gameObject);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        /// <summary>
        /// The scale ranges from 1.25 at the screen centre down to 1.0 at a quarter screen width
        /// away or farther. The width is divided as an integer. For example, with a width of 800,
        /// maxDistance is 200. At x=400 the scale is 1.25. At x=500 it is 1.25 - 100/800 = 1.125.
        /// At x=650 the distance is capped at 200, giving 1.0.
        /// </summary>
        private void Update()
        {
            if (heroesMode == XQConsts.HeroesModes.TeamSelection && hero != null)
            {
                // XQ: 3.0.1. EDIT V - Item 8.2
                float maxDistance = Screen.width / 4;
                float zoomAmount = 0.25f;
                float currDistance = Math.Min(Math.Abs(transform.position.x - Screen.width / 2), maxDistance);
                float zoomScale = (1 + zoomAmount) - currDistance / (maxDistance / zoomAmount);
                transform.localScale = new Vector3(zoomScale, zoomScale, zoomScale);
            }
        }


        public void SetCurrentCharacter(Hero hero, XQConsts.HeroesModes mode)
        {
            heroesMode = mode;
            this.hero = hero;
            LoadCharStats();
        }


        /// <summary>
        /// Does nothing when no hero is set, not even the buttons. Each text and image is optional
        /// and skipped when unassigned.
        /// </summary>
        public void LoadCharStats()
        {
            try
            {
                if (hero != null)
                {
                    // XQ: #45
                    if (txtCharName != null) { txtCharName.text = hero.Name; }
                    if (txtCharClass != null) { txtCharClass.text = HeroStatsHelper.GetHeroRaceName(hero.HeroType); }
                    if (txtAbilitiesDesc != null) { txtAbilitiesDesc.text = hero.GetAbilitiesDescription(); }
                    if (txtCharHp != null) { txtCharHp.text = hero.GetMaxHealthPoints().ToString(); }
                    if (heroImage != null) { heroImage.sprite = GetSprite(hero.GetImageFile()); }

                    // The first activeDices icons are shown and the rest hidden. A count larger
                    // than the array is clipped: 7 dice with 5 images shows all 5, and 3 dice
                    // shows icons 0 to 2 and hides 3 and 4.
                    if (attackDiceImages != null)
                    {
                        int activeDices = hero.GetCurrentAttackDices();
                        for (int i = 0; i < activeDices; i++)
                        {
                            if (i < attackDiceImages.Length) { attackDiceImages[i].gameObject.SetActive(true); } // XQ: #45
                        }

                        for (int i = activeDices; i < attackDiceImages.Length; i++)
                        {
                            attackDiceImages[i].gameObject.SetActive(false); // XQ: #45
                        }
                    }

                    if (defenseDiceImages != null)
                    {
                        // XQ: #55
                        int activeDices = hero.GetCurrentDefenseDices(XQConsts.AttackTypes.Melee);
                        for (int i = 0; i < activeDices; i++)
                        {
                            if (i < defenseDiceImages.Length) { defenseDiceImages[i].gameObject.SetActive(true); } // XQ: #45
                        }

                        for (int i = activeDices; i < defenseDiceImages.Length; i++)
                        {
                            defenseDiceImages[i].gameObject.SetActive(false); // XQ: #45
                        }
                    }

                    if (movementDiceImages != null)
                    {
                        // The movement icons show the maximum movement points, not the remaining
                        // ones.
                        int activeDices = hero.GetMaxMovementPoints();
                        for (int i = 0; i < activeDices; i++)
                        {
                            if (i < movementDiceImages.Length) { movementDiceImages[i].gameObject.SetActive(true); } // XQ: #45
                        }

                        for (int i = activeDices; i < movementDiceImages.Length; i++)
                        {
                            movementDiceImages[i].gameObject.SetActive(false); // XQ: #45
                        }
                    }

                    EnableSelectButton();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        /// <summary>
        /// Call when the number of owned heroes changes.
        /// </summary>
        public void EnableSelectButton()
        {
            try
            {
                if (hero != null)
                {
                    // In team selection exactly one of the two buttons is visible, depending on
                    // hero.IsSelected. In other modes both are hidden.
                    SetActive(btnSelectHero, heroesMode == XQConsts.HeroesModes.TeamSelection && !hero.IsSelected);
                    SetActive(btnDeSelectHero, heroesMode == XQConsts.HeroesModes.TeamSelection && hero.IsSelected);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        /// <summary>
        /// Always reports no open dialog, so the parent never blocks hero switching because of this
        /// panel.
        /// </summary>
        public bool IsDialogOpen()
        {
            return false;
        }


        /// <summary>
        /// Passes the hero currently held, which is null if SetCurrentCharacter was never called.
        /// </summary>
        public void ButtonSelectClicked()
        {
            if (OnSelectHeroClicked != null)
            {
                OnSelectHeroClicked(this, hero);
            }
        }


        public void ButtonDeselectClicked()
        {
            if (OnDeselectHeroClicked != null)
            {
                OnDeselectHeroClicked(this, hero);
            }
        }
    }
}
