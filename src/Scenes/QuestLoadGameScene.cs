using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Panels;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

namespace Zenvodor.XQuest1.Scenes
{
    /// <summary>
    /// Define the load a saved quest in-progress screen.
    /// </summary>
    public class QuestLoadGameScene : BaseUIScene
    {
        /// <summary>
        /// The slots panel
        /// </summary>
        public QuestSavedGameListPanel slotsPanel;
        /// <summary>
        /// The list of current saved slots
        /// </summary>
        private List<SaveSlotInfo> slots;

        /// <summary>
        /// Start coroutine.
        /// </summary>
        public override void Start()
        {
            base.Start();
            InitUI();
        }

        /// <summary>
        /// Inits the dialog control.
        /// </summary>
        private void InitUI()
        {
            try
            {
                slotsPanel.OnSlotPlayClicked += new QuestSavedGameListPanel.OnSlotPlayClickedDelegate(SlotsPanel_OnSlotPlayClicked);
                LoadQuests();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the list of slots from the file system
        /// and displays it in the list
        /// </summary>
        public void LoadQuests()
        {
            try
            {
                slots = new List<SaveSlotInfo>();
                List<QuestSystemQuest> quests = QuestsHelper.GetAllQuestsForList();
                // The newest saves come first.
                List<SaveSlotInfo> trueSlots = XQContext.Slots.SavedSlotsInfos.OrderByDescending(x => x.SaveTime).ToList();

                foreach (SaveSlotInfo slot in trueSlots)
                {
                    // A slot is listed only while its quest exists (a deleted download's saves are not).
                    QuestSystemQuest quest = quests.Where(x => x.FileName == slot.QuestFileName).FirstOrDefault();

                    if (quest != null)
                    {
                        slots.Add(slot);
                    }
                }

                slotsPanel.SetSlots(slots);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the player has selected a slot for play
        /// </summary>
        /// <param name="slot">The slot info</param>
        /// <param name="itemIdx">The list item index</param>
        private void SlotsPanel_OnSlotPlayClicked(SaveSlotInfo slot, int itemIdx)
        {
            try
            {
                // The slot is fetched again by its id from XQContext.Slots rather than using the
                // panel's copy.
                SaveSlotInfo slot1 = XQContext.Slots.GetSlotById(slot.SlotId);
                XQContext.LoadSavedSlot(slot1);

                // Check the slot and navigate to appropriate screen
                if (XQContext.Slot.LevelStatus != null)
                {
                    NavigateToGameScene(false);
                }
                else
                {
                    NavigateTo("QuestHubScene", false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
    }
}
