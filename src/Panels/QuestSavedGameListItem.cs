/*
 * Shows one saved-game slot as a list row and reports a click on its play button. SetSlot stores
 * the slot and its index, fills the texts, and shows or hides the hardcore and in-game labels.
 * ButtonPlayClicked later raises OnSlotPlayClicked with those stored values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Domain.QuestSystem;
using Zenvodor.XQuest1.Domain.Status;

namespace Zenvodor.XQuest1.Panels
{	
	public class QuestSavedGameListItem : MonoBehaviour
	{
		public delegate void OnSlotPlayClickedDelegate(SaveSlotInfo slot, int itemIdx);
		public event OnSlotPlayClickedDelegate OnSlotPlayClicked;

		//Components
		public Text txtQuestTitle;
		public Text txtLevelTitle;
		public Text txtInGame;
		public Text txtSaveDate;
		public Text txtHardcore;
		
		//Members
		private SaveSlotInfo slot;
		private int itemIndex;

		public void SetSlot(SaveSlotInfo slot, int idx)
		{
			this.slot = slot;
			this.itemIndex = idx;
			try
			{
				// Example: quest title "Keep" with DungeonNumber 2 and TotalDungeons 5 gives "Keep
				// (2/5)".
				txtQuestTitle.text = FormatSlotTitle(slot.QuestTitle) + " (" + slot.DungeonNumber + "/" + slot.TotalDungeons + ")";
				txtLevelTitle.text = FormatSlotTitle(slot.LevelTitle);
				txtSaveDate.text = GetSaveTimeString(slot.SaveTime);
				// The hardcore label is visible only when GameMode equals 1.
				txtHardcore.gameObject.SetActive(slot.GameMode == 1);
				if (slot.IsPlayingDungeon)
				{
					txtInGame.text = XRes.GetString("gameSaveInGame");
					txtInGame.gameObject.SetActive(true);
				}
				else
				{
					txtInGame.gameObject.SetActive(false);
				}
				UIHelper.InitComponentSfx(gameObject);
			}
			catch (Exception ex)
			{
				Debug.LogError("Error: " + ex);
			}
		}

		/// <summary>
		/// A null or empty title becomes "???". A backslash before an apostrophe is dropped, so
		/// Don\'t shows as Don't.
		/// </summary>
		private string FormatSlotTitle(string title)
		{
			string res = title;
			if (string.IsNullOrEmpty(res))
			{
				res = "???";
			}
			res = res.Replace("\\'", "'");
			return res;
		}

		private string GetSaveTimeString(DateTime saveTime)
		{
			return UIHelper.ToShortDateString(saveTime) + " " + UIHelper.ToShortTimeString(saveTime);
		}

		#region EVENTS
		/// <summary>
		/// If SetSlot has not run yet, this reports a null slot and index 0.
		/// </summary>
		public void ButtonPlayClicked()
		{
			if (OnSlotPlayClicked != null)
			{
				OnSlotPlayClicked(slot, itemIndex);
			}
		}
		#endregion
	}
}
