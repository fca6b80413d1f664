/*
 * Lets the player pick a set number of spell categories for a hero. ShowSpellSelection stores the
 * hero, an optional list of categories to hide and the count to pick; InitSelection then clears
 * earlier picks and shows or hides each category panel before the window appears. Each icon click
 * toggles its category. Once the picks reach the count, they are copied into the hero's
 * SpellsCategories, the window hides, and further clicks are ignored until the next
 * ShowSpellSelection. Panel, icon and category arrays are matched by index.
 */
namespace Zenvodor.XQuest1.Panels
{
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Domain.Cards;
    using Zenvodor.XQuest1.Engine.Language;
    using Zenvodor.XQuest1.Items;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class SpellsCategoriesSelectionWindow : BaseUIWindow
    {
        public Transform[] categoriesPanels;
        public ItemSelectableIconPanel[] categoriesIcons;
        public Text txtTitle;
        private Hero hero;
        /// <summary>
        /// Set once the required count is reached; it blocks all clicks until InitSelection resets
        /// it.
        /// </summary>
        private bool isComplete;
        private int countCategories;
        private List<XQConsts.SpellCategories> excludeCategories;
        /// <summary>
        /// Picks in click order; replaced by a new list each time a selection starts.
        /// </summary>
        public List<XQConsts.SpellCategories> SelectedCategories;
        /// <summary>
        /// Entry i is the category for panel i and icon i, so both inspector arrays must follow
        /// this order and hold no more than five entries.
        /// </summary>
        private XQConsts.SpellCategories[] categories = new XQConsts.SpellCategories[] { XQConsts.SpellCategories.air, XQConsts.SpellCategories.fire, XQConsts.SpellCategories.nature, XQConsts.SpellCategories.water, XQConsts.SpellCategories.poison };

        protected override void Start()
        {
            base.Start();
            this.InitUI();
        }

        private void InitUI()
        {
            try
            {
                if (this.categoriesPanels != null)
                {
                    // The loop runs over the panels but indexes the icons, so categoriesIcons
                    // needs at least as many entries as categoriesPanels.
                    for (int i = 0; i < this.categoriesPanels.Length; i++)
                    {
                        // The index given here is what the icon's click event later reports as
                        // itemIdx, which ties each click back to categories[i].
                        this.categoriesIcons[i].SetCurrentItem(null, i);
                        this.categoriesIcons[i].DisplayFrameOnly();
                        this.categoriesIcons[i].OnItemButtonClicked += new ItemSelectableIconPanel.OnItemButtonClickedDelegate(this.Panel_OnItemButtonClicked);
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }

        private void InitSelection()
        {
            try
            {
                this.isComplete = false;
                this.SelectedCategories = new List<XQConsts.SpellCategories>();
                // The title is formatted with the number of categories still to be picked.
                base.SetText(this.txtTitle, string.Format(XUIRes.GetString("spellCategoryWinTxtSpellCat"), this.countCategories));
                for (int i = 0; i < this.categoriesIcons.Length; i++)
                {
                    this.categoriesIcons[i].IsSelected = false;
                }
                // Without an exclusion list every panel shows, whatever the previous showing hid.
                for (int j = 0; j < this.categoriesPanels.Length; j++)
                {
                    // An excluded category's panel is hidden, so its icon cannot be clicked during
                    // this selection.
                    if (this.excludeCategories != null && this.excludeCategories.Contains(this.categories[j]))
                    {
                        this.categoriesPanels[j].gameObject.SetActive(false);
                    }
                    else
                    {
                        this.categoriesPanels[j].gameObject.SetActive(true);
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }

        public void ShowSpellSelection(Hero hero, List<XQConsts.SpellCategories> excludeCategories, int countCategories)
        {
            this.hero = hero;
            this.excludeCategories = excludeCategories;
            this.countCategories = countCategories;
            this.InitSelection();
            this.Show();
        }

        private void Panel_OnItemButtonClicked(GameCard item, int itemIdx)
        {
            try
            {
                // Clicks that arrive after completion change nothing until the window is opened
                // again.
                if (!this.isComplete)
                {
                    if (!this.categoriesIcons[itemIdx].IsSelected)
                    {
                        this.categoriesIcons[itemIdx].IsSelected = true;
                        // The Contains check keeps a second copy of the category out of the list.
                        if (!this.SelectedCategories.Contains(this.categories[itemIdx]))
                        {
                            this.SelectedCategories.Add(this.categories[itemIdx]);
                        }
                    }
                    else
                    {
                        this.categoriesIcons[itemIdx].IsSelected = false;
                        this.SelectedCategories.Remove(this.categories[itemIdx]);
                    }
                    // Example: with countCategories 2, clicking fire and then air gives [fire,
                    // air] and completes, while clicking fire twice deselects it and leaves the
                    // list empty. With a count of 1 or less, the first selecting click completes.
                    if (this.SelectedCategories.Count >= this.countCategories)
                    {
                        // The hero gets a fresh copy, so later changes to SelectedCategories do
                        // not reach it.
                        this.hero.SpellsCategories = new List<XQConsts.SpellCategories>();
                        this.hero.SpellsCategories.AddRange(this.SelectedCategories);
                        this.isComplete = true;
                        this.Hide();
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogDebug("Error: " + exception);
            }
        }
    }
}
