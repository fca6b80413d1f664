/*
 * Drives one selectable icon tile: an item sprite shown with or without a frame, or a category
 * image in its place, plus overlay images for the selected, grayed and empty-filler states and two
 * equipment hint texts. The state properties refresh their overlay only when the value changes,
 * and SetCurrentItem re-applies all three so a reused tile matches its flags. A click raises
 * OnItemButtonClicked with the stored card and index, which lets a parent list map it back to its
 * own entry.
 */
using System;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Common;
using Assets.Scripts.Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class ItemSelectableIconPanel : BaseUI
    {
        public Image imgItemCategory, imgItemIconNoFrame, imgItemIconWithFrame, imgItemIconFrame;

        public Image imgSelected;
        public Image imgGrayed;
        public Image imgEmpty;
        public Text  txtNoEquipment;
        public Text  txtHasEquipment;

        [HideInInspector] public GameCard Item;
        /// <summary>
        /// Echoed back unchanged in OnItemButtonClicked; a parent list uses it as the index into
        /// its own lists.
        /// </summary>
        [HideInInspector] public int    ItemIdx;

        public delegate void OnItemButtonClickedDelegate(GameCard item, int itemIdx);

        public event OnItemButtonClickedDelegate OnItemButtonClicked;
        private bool     _isSelected;
        private bool     _isGrayed;
        private bool     _isFiller;
        /// <summary>
        /// Setting the same value again skips the overlay update. All three state properties follow
        /// this pattern.
        /// </summary>
        [HideInInspector]
        public  bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    UpdateSelected();
                }
            }
        }
        [HideInInspector]
        public bool IsGrayed
        {
            get { return _isGrayed; }
            set
            {
                if (_isGrayed != value)
                {
                    _isGrayed = value;
                    UpdateGrayed();
                }
            }
        }
        [HideInInspector]
        public bool IsFiller
        {
            get { return _isFiller; }
            set
            {
                if (_isFiller != value)
                {
                    _isFiller = value;
                    UpdateFiller();
                }
            }
        }

        private void Awake()
        {
            InitGUI();
        }

        private void InitGUI()
        {
            try
            {
                // Every overlay, the frame and both hint texts start hidden, which matches the
                // false defaults of the three state flags.
                SetActive(imgSelected,      false);
                SetActive(imgGrayed,        false);
                SetActive(imgEmpty,         false);
                SetActive(imgItemIconFrame, false);
                SetActive(txtNoEquipment,   false);
                SetActive(txtHasEquipment,  false);

                UIHelper.InitComponentSfx(gameObject);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private void UpdateSelected()
        {
            SetActive(imgSelected, _isSelected);
        }

        private void UpdateGrayed()
        {
            SetActive(imgGrayed, _isGrayed);
        }

        private void UpdateFiller()
        {
            SetActive(imgEmpty, _isFiller);
        }

        public void SetCurrentItem(GameCard item, int itemIdx)
        {
            try
            {
                Item    = item;
                ItemIdx = itemIdx;

                // The setters skip unchanged values, so the overlays are synced here directly from
                // the current flags.
                UpdateSelected();
                UpdateGrayed();
                UpdateFiller();

                // Both equipment hint texts are hidden whenever a card is assigned.
                DisplayEquipmentText(false, false);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Only turns the frame on; the icon and category images keep their current state.
        /// </summary>
        public void DisplayFrameOnly()
        {
            try
            {
                imgItemIconFrame.gameObject.SetActive(true);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// With a frame, the sprite goes to the framed image and the frame is shown. Without one,
        /// it goes to the unframed image and both framed parts are hidden. In either case the
        /// category image is hidden, and a null sprite is still assigned.
        /// </summary>
        public void DisplayIcon(Sprite sprite, bool displayFrame)
        {
            try
            {
                if (displayFrame)
                {
                    imgItemIconWithFrame.sprite = sprite;

                    imgItemIconWithFrame.gameObject.SetActive(true);
                    imgItemIconFrame.gameObject.SetActive(true);
                    imgItemIconNoFrame.gameObject.SetActive(false);
                }
                else
                {
                    imgItemIconNoFrame.sprite = sprite;

                    imgItemIconNoFrame.gameObject.SetActive(true);
                    imgItemIconWithFrame.gameObject.SetActive(false);
                    imgItemIconFrame.gameObject.SetActive(false);
                }

                imgItemCategory.gameObject.SetActive(false);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Clears and hides both icon images and shows the category image inside the frame, the
        /// reverse of DisplayIcon.
        /// </summary>
        public void DisplayCategory()
        {
            try
            {
                imgItemIconNoFrame.sprite = null;
                imgItemIconNoFrame.gameObject.SetActive(false);
                imgItemIconWithFrame.sprite = null;
                imgItemIconWithFrame.gameObject.SetActive(false);

                imgItemCategory.gameObject.SetActive(true);
                imgItemIconFrame.gameObject.SetActive(true);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Each flag controls its own text, so both, one or neither may show.
        /// </summary>
        public void DisplayEquipmentText(bool noEquipment, bool hasEquipment)
        {
            SetActive(txtNoEquipment,  noEquipment);
            SetActive(txtHasEquipment, hasEquipment);
        }

        /// <summary>
        /// Does nothing when no listener is attached.
        /// </summary>
        public void OnButtonClick()
        {
            if (OnItemButtonClicked != null)
            {
                OnItemButtonClicked(Item, ItemIdx);
            }
        }
    }
}
