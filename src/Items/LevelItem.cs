/*
 * Holds the saved state of one object placed on the level grid, such as a wall, door, exit, trap
 * or decoration, and builds its scene objects from that state. The MapItem constructor copies
 * asset data and then calls Init, while a deserialized item needs Init called on it to get
 * visuals. Init places a standard holder at the grid location, loads the image prefab into it, and
 * then applies the visibility and exit-enabled state. Searching a secret door turns it into an
 * ordinary door by changing its type and image and rebuilding the visual.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using UnityEngine;
using Newtonsoft.Json;
using System.Xml.Serialization;


namespace Zenvodor.XQuest1.Items
{
    public class LevelItem
    {
        /// <summary>
        /// Short JSON keys keep saved levels small. Members marked JsonIgnore and XmlIgnore, such
        /// as the scene objects and EventId, are not saved, and Init rebuilds the visuals and
        /// EventId.
        /// </summary>
        [JsonProperty("it")]
        public XQConsts.LevelItemTypes ItemType;
        [JsonIgnore]
        [XmlIgnore]
        public LevelItemVisual Visual;
        [JsonProperty("ip")]
        public string ImagePath;
        [JsonProperty("r")]
        public int Row;
        [JsonProperty("c")]
        public int Col;
        [JsonProperty("rt")]
        public int Rotation;
        [JsonProperty("hr")]
        public int HeightRows;
        [JsonProperty("wc")]
        public int WidthCols;
        [JsonProperty("pci")]
        public int PrizeCardId;
        [JsonProperty("pg")]
        public int PrizeGold;
        [JsonProperty("sp")]
        public bool IsSpecial;
        [JsonProperty("rct")]
        public int RequiredKeyType;
        [JsonProperty("hbs")]
        public bool HasBeenSearched;
        /// <summary>
        /// The private field and the IsVisibleToHeroes property are each written under their own
        /// key.
        /// </summary>
        [JsonProperty("ivh")]
        private bool _isVisibleToHeroes;
        [JsonProperty("ied")]
        private bool _isExitDisabled;
        [JsonProperty("cda")]
        public string CustomData;
        [JsonProperty("evpt")]
        public string EventParticles;
        [JsonProperty("icf")]
        public bool IsCommonFolder;
        [JsonIgnore]
        [XmlIgnore]
        public int EventId;
        [JsonProperty("drp")]
        public List<GameCard> DroppedCards;

        [XmlIgnore]
        [JsonIgnore]
        public string MarkedForTriggerByCharId;


        public LevelItem()
        {
        }

        public LevelItem(MapItem assetItem, int row, int col)
        {
            Init(assetItem, row, col);
        }

        [JsonProperty("ivt")]
        public bool IsVisibleToHeroes
        { 
            get { return _isVisibleToHeroes; }
            // Only a real change runs the update, so setting the same value leaves the scene
            // alone; ForceVisibleToHeroes reapplies without that check.
            set
            {
                if(_isVisibleToHeroes != value)
                    UpdateVisibleToHeroes(value);
            }
        }

        [JsonProperty("iedd")]
        public bool IsExitDisabled
        {
            get { return _isExitDisabled; }
            // Unlike visibility, every set reapplies the exit state, even when the value is
            // unchanged.
            set
            {
                _isExitDisabled = value;
                UpdateExitDisabled();
            }
        }

        private void Init(MapItem assetItem, int row, int col)
        {
            try
            {
                this.ItemType = LevelHelper.GetItemTypeByAsset(assetItem.Item);
                this.ImagePath = LevelHelper.GetItemVariation(assetItem.Item.Name);
                this.Row = row;
                this.Col = col;
                this.HeightRows = assetItem.Item.HRows;
                this.WidthCols = assetItem.Item.WCols;
                this.PrizeCardId = assetItem.PrizeCardId;
                this.PrizeGold = assetItem.PrizeGold;
                this.IsSpecial = assetItem.IsSpecial;
                this.IsCommonFolder = LevelHelper.IsItemInCommonFolder(this.ItemType, assetItem.Item.Name);
                this.HasBeenSearched = false;
                this._isExitDisabled = false;
                // Sizes of zero or less from the asset are raised to 1, so every item covers at
                // least one row and one column.
                if(this.HeightRows <= 0)
                    this.HeightRows = 1;
                if(this.WidthCols <= 0)
                    this.WidthCols = 1;
                Init();
            }
            catch(System.Exception ex)
            {
                Debug.Log("---> Error loading level item: " + ex);
            }
        }

        public void Init()
        {
            try
            {
                // Walls get visuals only when the level has a walls texture, and every item type
                // needs a non-empty ImagePath.
                if((XQGameContext.HasWallsTexture) || (ItemType != XQConsts.LevelItemTypes.wall))
                {
                    if(this.ImagePath != null && this.ImagePath.Length > 0)
                    {
                        // The event id is the number after the prefix, so an ImagePath of
                        // "holder_event12" gives 12. A suffix that is not a number throws, and the
                        // outer catch then logs it and skips the rest of Init, including the
                        // visibility update.
                        if(this.ItemType == XQConsts.LevelItemTypes.holder_event)
                            EventId = int.Parse(this.ImagePath.Substring("holder_event".Length));

                        Rect itemPosition = LevelHelper.GetItemLocation(this.ItemType, Row, Col, HeightRows, WidthCols, Rotation);
                        // The layout rect's x and y map to the ground plane's x and z.
                        Vector3 position = new Vector3(itemPosition.x, 0f, itemPosition.y);
                        Quaternion rotation = Quaternion.Euler(new Vector3(0f, Rotation, 0f));
                        GameObject itemVisual = (GameObject)GameObject.Instantiate(LevelPrefabs.Instance.ItemStd, position, rotation);
                        Visual = itemVisual.GetComponent<LevelItemVisual>();
                        Visual.Item = this;
                        // Structural pieces and any image whose name starts with "holder" get no
                        // shadow.
                        if(this.ItemType == XQConsts.LevelItemTypes.holder_block
                            || this.ItemType == XQConsts.LevelItemTypes.wall
                            || this.ItemType == XQConsts.LevelItemTypes.none
                            || this.ItemType == XQConsts.LevelItemTypes.secretDoor
                            || this.ItemType == XQConsts.LevelItemTypes.exit
                            || this.ImagePath.StartsWith("holder"))
                        {
                            Visual.RemoveShadow();
                        }

                        string imageName = ImagePath;
                        if(ItemType == XQConsts.LevelItemTypes.secretDoor)
                            imageName = LevelHelper.GetItemVariation("awall_h_0" + ((ImagePath == "secretdoor01") ? "5" : "6"));
                        GameObject itemVisualPrefab = LevelPrefabs.Instance.GetGameItemPrefab(imageName, this.IsCommonFolder);
                        if(itemVisualPrefab != null)
                        {
                            // The prefab's own height replaces the ground height of 0, so items
                            // keep the vertical offset set in their prefab.
                            position.y = itemVisualPrefab.transform.position.y;
                            Visual.Visual = (GameObject)GameObject.Instantiate(itemVisualPrefab, position, rotation);
                            Visual.Init();
                        }
                        else
                        {
                            Debug.LogError("PREFAB NOT FOUND FOR ITEM:" + imageName);
                        }
                    }
                }

                //Handle visibility
                UpdateVisibleToHeroes();
                // Visibility and exit state are applied only after the visual exists, because both
                // act on it; an item without a visual skips them.
                UpdateExitDisabled();

                if(DroppedCards != null)
                {
                    // Each dropped card is initialized by its own type's Init, for example after a
                    // level is loaded.
                    foreach(GameCard card in DroppedCards)
                    {
                        if(card is GameCardEquipment)
                            ((GameCardEquipment)card).Init();
                        else if(card is GameCardItem)
                            ((GameCardItem)card).Init();
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.Log("---> Error loading level item [" + ImagePath + "] " + ex);
            }
        }

        public void SetHasBeenSearched()
        {
            this.HasBeenSearched = true;
            // A searched secret door becomes a door with a matching image: "secretdoor01" becomes
            // "door02", and any other becomes "door01".
            if(ItemType == XQConsts.LevelItemTypes.secretDoor)
                ShowSecretDoor();
        }

        private void ShowSecretDoor()
        {
            this.ItemType = XQConsts.LevelItemTypes.door;
            this.ImagePath = (ImagePath == "secretdoor01") ? "door02" : "door01";
            // Setting the field directly makes the door visible without updating the old visual.
            // RemoveFromParent then destroys that visual, and Init builds the new one.
            _isVisibleToHeroes = true;
            RemoveFromParent();
            Init();
        }

        public void CreateSearchableGlow()
        {
        }

        public void RemoveSearchableGlow()
        {
        }

        private void UpdateVisibleToHeroes(bool value)
        {
            this._isVisibleToHeroes = value;
            UpdateVisibleToHeroes();
        }

        public void ForceVisibleToHeroes(bool value)
        {
            _isVisibleToHeroes = value;
            UpdateVisibleToHeroes();
        }

        private void UpdateVisibleToHeroes()
        {
            if(Visual != null)
            {
                // Holders, walls, empty items and secret doors stay active whatever the flag says;
                // all other items are shown only while visible to heroes. Lightmaps are applied
                // only while the item is visible.
                if(ItemType == XQConsts.LevelItemTypes.holder_block)
                    Visual.gameObject.SetActive(true);
                else
                {
                    if(ItemType == XQConsts.LevelItemTypes.wall 
                        || ItemType == XQConsts.LevelItemTypes.none 
                        || ItemType == XQConsts.LevelItemTypes.secretDoor)
                    {
                        Visual.gameObject.SetActive(true);
                    }
                    else
                    {
                        Visual.gameObject.SetActive(_isVisibleToHeroes);
                    }
                    if(GetVisual() != null)
                    {
                        if(_isVisibleToHeroes)
                            SwitchLights(true);
                        else
                            SwitchLights(false);
                    }
                }
            }
        }

        public GameObject GetVisual()
        {
            // Returns the loaded prefab instance, or null when there is no holder or its prefab
            // was not found.
            return Visual != null ? Visual.Visual : null;
        }

        private void UpdateExitDisabled()
        {
            if(GetVisual() != null)
            {
                // Only items whose prefab has a LevelItemExit component react to the exit flag.
                LevelItemExit exitItem = GetVisual().GetComponent<LevelItemExit>();
                if(exitItem != null)
                    exitItem.SetExitEnabled(!_isExitDisabled);
            }
        }

        public bool IsClonedItem(int row, int col)
        {
            // True for any square other than the item's own anchor square, so an item at row 3,
            // column 4 asked about row 3, column 5 returns true.
            return !(Row == row && Col == col);
        }

        public void CreateDropEffect()
        {
        }

        public void AddDroppedCard(GameCard card)
        {
            // The list is created on the first dropped card, so DroppedCards stays null for items
            // that never get one.
            if(DroppedCards == null)
                DroppedCards = new List<GameCard>();
            DroppedCards.Add(card);
        }

        public void RemoveFromParent()
        {
            try
            {
                if(this.Visual != null)
                    GameObject.Destroy(this.Visual.gameObject);
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Error removing item: " + ex);
            }
        }

        public void TriggerTrap()
        {
            try
            {
                // Only prefabs with a LevelItemTrapVisual play an animation, and any exception is
                // logged.
                LevelItemTrapVisual trapVisual = GetVisual().GetComponent<LevelItemTrapVisual>();
                if(trapVisual != null)
                    trapVisual.PlayAnimationAndDestroy();
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Error triggering trap: " + ex);
            }
        }

        public void SwitchLights(bool isOn)
        {
            if(GetVisual() != null)
            {
                if(isOn)
                {
                    // Lightmaps stored on the prefab are applied. Decorations are then combined
                    // for static batching under the holder, after which those meshes are treated
                    // as static.
                    PrefabLightmapData prefabLightmap = GetVisual().GetComponent<PrefabLightmapData>();
                    if(prefabLightmap != null)
                    { 
                        prefabLightmap.ApplyLightmaps();
						if((this.ItemType == XQConsts.LevelItemTypes.decoration) || (this.ItemType == XQConsts.LevelItemTypes.searchableDecoration))
							StaticBatchingUtility.Combine(Visual.gameObject);
                    }
                }
            }
       }

    } //end LevelItem

} //end namespace
