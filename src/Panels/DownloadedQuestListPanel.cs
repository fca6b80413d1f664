/*
 * Rebuilds a grid of downloaded-quest rows from a list and passes row clicks up to its own
 * subscribers. SetQuests destroys the existing children and instantiates one prefab row per quest.
 * Each row gets its quest and its position, is parented under the grid and is subscribed to the
 * forwarding handler. A click comes back with the row's quest and index unchanged. Any exception
 * is only logged, so the grid can be left partly built; a null list fails after the old rows are
 * gone and leaves the grid empty.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Domain.Quest;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Engine;

/* ===========================================================================
 * DownloadedQuestListPanel
 * ---------------------------------------------------------------------------
 * 
 * Log of modifications:
 *  - 2017-10-11 Creata version 1.8 (XQ4.3)
 *      
 * ===========================================================================*/
namespace Zenvodor.XQuest1.Panels
{
    public class DownloadedQuestListPanel : MonoBehaviour
    {
        public delegate void OnQuestClickedDelegate(DownloadedQuest quest, int itemIdx);

        private OnQuestClickedDelegate onQuestDownloadClicked;

        /// <summary>
        /// Subscriptions are made with a compare-and-swap loop that retries whenever another thread
        /// replaced the delegate between the read and the exchange.
        /// </summary>
        public event OnQuestClickedDelegate OnQuestDownloadClicked
        {
            add
            {
                OnQuestClickedDelegate tmp = onQuestDownloadClicked;
                OnQuestClickedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<OnQuestClickedDelegate>(ref onQuestDownloadClicked, comparand + value, comparand);
                } while ((object)tmp != (object)comparand);
            }
            remove
            {
                OnQuestClickedDelegate tmp = onQuestDownloadClicked;
                OnQuestClickedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<OnQuestClickedDelegate>(ref onQuestDownloadClicked, comparand - value, comparand);
                } while ((object)tmp != (object)comparand);
            }
        }
        
        public GameObject GridItems;
        public GameObject QuestItemListPrefab;

        private List<DownloadedQuest> quests;
        /// <summary>
        /// Rows are kept in the same order as the quests, so a row's position here equals its
        /// quest's index.
        /// </summary>
        private List<DownloadedQuestListItem> listItems;

        public void SetQuests(List<DownloadedQuest> quests)
        {
            this.quests = quests;

            try
            {
                // remove all child game objects
                UIHelper.DestroyChildren(GridItems.transform);

                // prepare lists
                this.listItems = new List<DownloadedQuestListItem>();

                // fill the grid
                for (int idx = 0; idx < quests.Count; idx++)
                {
                    // *** LIST ITEMS ***

                    DownloadedQuest quest = quests[idx];

                    // create new element
                    GameObject listItemObj = Instantiate(QuestItemListPrefab);

                    // get and prepare details panel
                    DownloadedQuestListItem listItem = listItemObj.gameObject.GetComponent<DownloadedQuestListItem>();
                    // The index is stored on the row and returned with its click, so it must match
                    // the quest's position in the list.
                    listItem.SetQuest(quest, idx);
                    
                    // add the new item to grid
                    listItem.transform.SetParent(GridItems.transform);
                    // Reparenting keeps world position by default, which can change the local
                    // scale under a scaled canvas, so it is forced back to 1.
                    listItem.transform.localScale = new Vector3(1, 1, 1);

                    // add handler
                    listItem.OnQuestDownloadClicked += ListItem_OnQuestDownloadClicked;

                    // rank the new items
                    this.listItems.Add(listItem);
                }
            }
            catch (Exception exc)
            {
                Debug.Log("Error: " + exc);
            }
        }

        /// <summary>
        /// Passes the row's quest and index through unchanged; does nothing when no one is
        /// subscribed.
        /// </summary>
        private void ListItem_OnQuestDownloadClicked(DownloadedQuest quest, int itemIdx)
        {
            if (this.onQuestDownloadClicked != null)
                this.onQuestDownloadClicked(quest, itemIdx);

        }
    }
}
