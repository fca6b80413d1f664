/*
 * Builds a list of quest rows from a list of quests and passes each row's button clicks on to
 * listeners of this panel. SetQuests clears GridItems and creates one QuestListItem per quest from
 * the prefab. It gives each row the mode, the quest and its list index, and subscribes to the
 * row's play, rate and leaderboard events. The handlers re-raise the matching panel event with the
 * same quest and index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Domain.QuestSystem;

namespace Zenvodor.XQuest1.Panels
{	
	public class QuestListPanel : MonoBehaviour
	{
		public delegate void OnQuestClickedDelegate(QuestSystemQuest quest, int itemIdx);
		public event OnQuestClickedDelegate OnQuestDownloadClicked;
		public event OnQuestClickedDelegate OnQuestPlayClicked;
		public event OnQuestClickedDelegate OnQuestRateClicked;
		public event OnQuestClickedDelegate OnQuestLeaderboardClicked;

		//Components
		public GameObject GridItems;
		public GameObject QuestItemListPrefab;

		//Members
		private List<QuestListItem> listItems;

		private XQConsts.QuestListModes mode;
		private List<QuestSystemQuest> quests;

		/// <summary>
		/// Each call replaces the previous rows, and an empty list leaves the grid empty. If an
		/// exception occurs, it is logged, the loop stops, and the rows created before it stay in
		/// the grid.
		/// </summary>
		public void SetQuests(XQConsts.QuestListModes mode, List<QuestSystemQuest> quests)
		{
			this.mode = mode;
			this.quests = quests;
			try
			{
				UIHelper.DestroyChildren(GridItems.transform);
				listItems = new List<QuestListItem>();
				for (int i = 0; i < quests.Count; i++)
				{
					QuestSystemQuest quest = quests[i];
					GameObject qgo = Instantiate(QuestItemListPrefab);
					QuestListItem item = qgo.GetComponent<QuestListItem>();
					qgo.SetActive(true);
					item.SetQuest(mode, quest, i);
					item.transform.SetParent(GridItems.transform);
					// SetParent keeps world scale by default, so local scale is reset to 1 to make
					// the row take the grid's scale.
					item.transform.localScale = new Vector3(1f, 1f, 1f);
					item.OnQuestPlayClicked += ListItem_OnQuestPlayClicked;
					item.OnQuestRateClicked += ListItem_OnQuestRateClicked;
					item.OnQuestLeaderboardClicked += ListItem_OnQuestLeaderboardClicked;
					listItems.Add(item);
				}
			}
			catch (Exception ex)
			{
				Debug.Log("Error: " + ex);
			}
		}

		/// <summary>
		/// Forwards only when a handler is attached, since invoking an event with no handlers would
		/// throw.
		/// </summary>
		void ListItem_OnQuestLeaderboardClicked(QuestSystemQuest quest, int itemIdx)
		{
			if (OnQuestLeaderboardClicked != null)
			{
				OnQuestLeaderboardClicked(quest, itemIdx);
			}
		}

		void ListItem_OnQuestRateClicked(QuestSystemQuest quest, int itemIdx)
		{
			if (OnQuestRateClicked != null)
			{
				OnQuestRateClicked(quest, itemIdx);
			}
		}

		void ListItem_OnQuestPlayClicked(QuestSystemQuest quest, int itemIdx)
		{
			if (OnQuestPlayClicked != null)
			{
				OnQuestPlayClicked(quest, itemIdx);
			}
		}
	}
}
