/*
 * Builds the achievements screen. AchievementListPanel creates one AchievementGridItem per
 * achievement from a prefab and gives each one its data and the shared icon database. Each grid
 * item shows the title, description and icon. For achievements not yet achieved it also shows a
 * cover and a progress count, and for a fixed set of codes it hides the icon and shows "???" as
 * the description.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Achievements;

namespace Zenvodor.XQuest1.Panels
{
    public class AchievementGridItem : BaseUI
    {
        public Text txtTitle;
        public Text txtDescription;
        public Image imgAchievement;
        public Image imgCover;
        public Text txtProgress;
        [HideInInspector]
        public AchievementListItem Item;

        /// <summary>
        /// A null item hides the whole object. Exceptions are logged and swallowed, so a failing
        /// item can stay only partly filled.
        /// </summary>
        public void SetCurrentItem(CharIconDatabase db, AchievementListItem item)
        {
            try
            {
                Item = item;
                if (item != null)
                {
                    gameObject.SetActive(true);
                    txtTitle.text = item.Title;
                    txtDescription.text = item.Description;

                    string imgSource = AchievementHelper.GetAchievementIcon(item.Code);
                    // Looks up the icon by the image name AchievementHelper builds from the code.
                    // If no entry is found, the image is hidden and the name is logged.
                    var dbItem = db.GetByImageName(imgSource);
                    if (dbItem != null)
                    {
                        imgAchievement.sprite = dbItem.Icon;
                    }
                    else
                    {
                        LogHelper.LogDebug("ACHIEVEMENT ICON NOT FOUND: " + imgSource);
                        imgAchievement.gameObject.SetActive(false);
                    }

                    if (!item.IsAchieved)
                    {
                        imgCover.gameObject.SetActive(true);
                        var vals = AchievementHelper.GetAchievementValues(item.Code);
                        // vals[1] is used as the target and vals[0] as the current count, capped
                        // at the target. For example, 1500 of 1000 shows "1,000/1,000" and 250 of
                        // 1000 shows "250/1,000". A target of 0 or less hides the progress text.
                        if (vals[1] > 0)
                        {
                            txtProgress.gameObject.SetActive(true);
                            txtProgress.text = (vals[0] <= vals[1] ? vals[0].ToString("#,##0") : vals[1].ToString("#,##0"))
                                + "/" + vals[1].ToString("#,##0");
                        }
                        else
                        {
                            txtProgress.gameObject.SetActive(false);
                        }

                        //secrets
                        if (item.Code == "aq3_klboss1"
                            || item.Code == "aq3_klboss2"
                            || item.Code == "aq3_klboss3"
                            || item.Code == "aq3_klboss4"
                            || item.Code == "aq3_klboss5")
                        {
                            imgAchievement.gameObject.SetActive(false);
                            txtDescription.text = "???";
                        }
                    }
                    else
                    {
                        txtProgress.gameObject.SetActive(false);
                        imgCover.gameObject.SetActive(false);
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            catch(Exception exc)
            {
                LogHelper.LogException(exc);
            }
        }
    }

    public class AchievementListPanel : BaseUI
    {
        /// <summary>
        /// itemsButtons is rebuilt on each LoadAchievements call, in the same order as items.
        /// </summary>
        private List<AchievementListItem> items;
        private List<AchievementGridItem> itemsButtons;

        public GameObject GridItems;
        public GameObject ItemGridPrefab;

        public CharIconDatabase iconsDb;

        // Use this for initialization
        void Start()
        {
            LoadAchievements();
        }

        public void LoadAchievements()
        {
            items = AchievementHelper.GetAchievementsList();

            // Clears the grid first so that repeated loads do not stack duplicate entries.
            Assets.Scripts.Engine.UIHelper.DestroyChildren(GridItems.transform);

            itemsButtons = new List<AchievementGridItem>();

            for (int i = 0; i < items.Count; i++)
            {
                var data = items[i];

                // The prefab must have an AchievementGridItem component. Each item is bound to its
                // data before it is parented to the grid.
                AchievementGridItem itemButton = (AchievementGridItem)GameObject.Instantiate(ItemGridPrefab).GetComponent<AchievementGridItem>();
                itemButton.SetCurrentItem(iconsDb, data);
                itemButton.transform.SetParent(GridItems.transform);
                // SetParent keeps the world transform by default, which can change the local scale
                // under a scaled grid; resetting it to 1 makes each item follow the grid's scale.
                itemButton.transform.localScale = new Vector3(1, 1, 1);

                itemsButtons.Add(itemButton);
            }
        }
    }
}
