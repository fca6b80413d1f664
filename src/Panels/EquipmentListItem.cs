/*
 * One row of an equipment list: it holds an item and its index, shows selected and grayed states,
 * and reports clicks. IsSelected and IsGrayed update the visuals only when their value changes, so
 * Awake and SetCurrentItem apply the current state directly. Selected toggles between a normal and
 * a selected background, and grayed toggles an overlay image. The name, category, value and icon
 * are set on the public fields by the owning list, not by this class.
 */
using System;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.Engine;

/* ===========================================================================
 * EquipmentListItem
 * ---------------------------------------------------------------------------
 * 
 * Log of modifications:
 *  - 2017-08-28 Creada versión 1.6 (XQ4.2)
 *  - 2017-10-10 Actualizada versión 1.8 (XQ4.3)
 *   
 * ===========================================================================*/
namespace Zenvodor.XQuest1.Panels
{
    public class EquipmentListItem : BaseUI
    {
        /// <summary>
        /// Clicks report the stored item and index, and nothing else about the row.
        /// </summary>
        public delegate void OnItemButtonClickedDelegate(GameCardEquipment item, int itemIdx);

        private OnItemButtonClickedDelegate onItemButtonClicked;

        /// <summary>
        /// Subscriptions use a compare-and-swap retry loop so that concurrent add or remove calls
        /// do not overwrite each other.
        /// </summary>
        public event OnItemButtonClickedDelegate OnItemButtonClicked
        {
            add
            {
                OnItemButtonClickedDelegate tmp = onItemButtonClicked;
                OnItemButtonClickedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<OnItemButtonClickedDelegate>(ref onItemButtonClicked, comparand + value, comparand);
                } while ((object)tmp != (object)comparand);
            }
            remove
            {
                OnItemButtonClickedDelegate tmp = onItemButtonClicked;
                OnItemButtonClickedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<OnItemButtonClickedDelegate>(ref onItemButtonClicked, comparand - value, comparand);
                } while ((object)tmp != (object)comparand);
            }
        }

        /// <summary>
        /// Exactly one of the two backgrounds is active, chosen by the selection state.
        /// </summary>
        public Transform pnlBgNormal;
        public Transform pnlBgSelected;

        public Text txtEquipName;
        public Text txtEquipCategory;
        public Text txtEquipValue;

        public Image imgItemIcon;
        /// <summary>
        /// Overlay shown while the row is grayed.
        /// </summary>
        public Image imgGrayed;

        /// <summary>
        /// Set through SetCurrentItem and returned in the click event.
        /// </summary>
        [HideInInspector]
        public GameCardEquipment Item;

        [HideInInspector]
        public int ItemIdx;

        private bool _isSelected;
        private bool _isGrayed;


        [HideInInspector]
        public bool IsSelected
        {
            // Skips the refresh when the value is unchanged, so the visuals only follow changes
            // made after the first sync.
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;

                    this.UpdateSelected();
                }
            }

            get
            {
                return this._isSelected;
            }
        }


        [HideInInspector]
        public bool IsGrayed
        {
            set
            {
                if (this._isGrayed != value)
                {
                    this._isGrayed = value;

                    this.UpdateGrayed();
                }
            }

            get
            {
                return this._isGrayed;
            }
        }

        /// <summary>
        /// Syncs the visuals once at startup, because the property setters would not run for the
        /// default false values.
        /// </summary>
        private void Awake()
        {
            this.InitGUI();
        }

        private void InitGUI()
        {
            try
            {
                // Both refreshes run even though the flags are still false, so the scene's initial
                // panel states are overwritten.
                this.UpdateSelected();
                this.UpdateGrayed();

                // collega eventuale suono sui componenti button
                UIHelper.InitComponentSfx(this.gameObject);
            }
            catch (Exception exc)
            {
                LogHelper.LogException(exc);
            }
        }

        /// <summary>
        /// Update the UI to reflect the current logical selection state of the component.
        /// </summary>
        private void UpdateSelected()
        {
            this.SetActive(this.pnlBgNormal, !this._isSelected);
            this.SetActive(this.pnlBgSelected, this._isSelected);
        }

        private void UpdateGrayed()
        {
            this.SetActive(this.imgGrayed, this._isGrayed);
        }

        /// <summary>
        /// Keeps the current selected and grayed flags and only re-applies their visuals.
        /// </summary>
        public void SetCurrentItem(GameCardEquipment item, int itemIdx)
        {
            try
            {
                this.Item = item;
                this.ItemIdx = itemIdx;

                this.UpdateSelected();
                this.UpdateGrayed();
            }
            catch (Exception exc)
            {
                LogHelper.LogException(exc);
            }
        }

        /// <summary>
        /// Does nothing when no one is subscribed.
        /// </summary>
        public void OnButtonClick()
        {
            if (this.onItemButtonClicked != null)
                this.onItemButtonClicked(this.Item, this.ItemIdx);
        }

    }
}
