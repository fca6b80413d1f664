/*
 * Builds the list of saved-game rows and passes a row's play click on to listeners of this panel.
 * SetSlots clears GridItems and creates one QuestSavedGameListItem per slot with its index in the
 * list. It parents each row to the grid and subscribes to the row's OnSlotPlayClicked, which
 * ListItem_OnSlotPlayClicked re-raises unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;

namespace Zenvodor.XQuest1.Panels
{	
	public class QuestSavedGameListPanel : MonoBehaviour
	{
		public delegate void OnSlotPlayClickedDelegate(SaveSlotInfo slot, int itemIdx);
		public event OnSlotPlayClickedDelegate OnSlotPlayClicked;

		//Components
		public GameObject GridItems;
		public GameObject SlotItemListPrefab;

		//Members
		private List<QuestSavedGameListItem> listItems;
		private List<SaveSlotInfo> slots;

		public void SetSlots(List<SaveSlotInfo> slots)
		{
			this.slots = slots;
			try
			{
				UIHelper.DestroyChildren(GridItems.transform);
				listItems = new List<QuestSavedGameListItem>();
				for (int i = 0; i < slots.Count; i++)
				{
					SaveSlotInfo slot = slots[i];
					GameObject qgo = Instantiate(SlotItemListPrefab);
					QuestSavedGameListItem item = qgo.GetComponent<QuestSavedGameListItem>();
					item.SetSlot(slot, i);
					item.transform.SetParent(GridItems.transform);
					// SetParent keeps world scale by default, so local scale is reset to 1.
					item.transform.localScale = new Vector3(1f, 1f, 1f);
					item.OnSlotPlayClicked += ListItem_OnSlotPlayClicked;
					listItems.Add(item);
				}
			}
			catch (Exception ex)
			{
				// Rows created before an exception stay in the grid after it is logged.
				Debug.Log("Error: " + ex);
			}
		}

		private void ListItem_OnSlotPlayClicked(SaveSlotInfo slot, int itemIdx)
		{
			if (OnSlotPlayClicked != null)
			{
				OnSlotPlayClicked(slot, itemIdx);
			}
		}
	}
}
