/*
 * Represents one cell of the level grid with its saved type, position, tile and item, plus runtime
 * links to its scene object and any character standing on it. Init creates a square scene object
 * for Normal squares only and then initializes the tile and item, so a loaded square needs Init
 * called after deserialization. Setting HighlightStatus replaces the single highlight object above
 * the square with one using the material for the new status, and some statuses also ask the item
 * for a glow. The particle helpers go through the square's visual so effects can wait for an
 * attacker's animation to finish.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Zenvodor.XQuest1
{
    public class LevelSquare
    {
        [JsonProperty("st")]
        public SquareTypes SquareType;
        [XmlIgnore]
        [JsonIgnore]
        private HighlightStatuses _highlightStatus;
        [JsonProperty("l")]
        public Rect Location;
        [JsonProperty("r")]
        public int Row;
        [JsonProperty("c")]
        public int Col;
        [JsonProperty("TL")]
        public LevelTile Tile;
        [JsonProperty("IT")]
        public LevelItem Item;
        [JsonIgnore]
        [XmlIgnore]
        public LevelCharacter Character;

        [JsonIgnore]
        [XmlIgnore]
        public List<int[]> HighlightPath;

        [XmlIgnore]
        [JsonIgnore]
        public int MoveDistance;
        [XmlIgnore]
        [JsonIgnore]
        public int VisibleDistance;
        [JsonProperty("ivh")]
        public bool IsVisibleToHeroes;

        [JsonIgnore]
        [XmlIgnore]
        public int HighlightKeyType;
        [JsonIgnore]
        [XmlIgnore]
        public LevelSquareVisual Visual;
        [XmlIgnore]
        [JsonIgnore]
        private GameObject currentHighlight;


        public LevelSquare()
		{
		}

        public LevelSquare(SquareTypes squareType, int row, int col)
        {
            this.SquareType = squareType;
            this.Row = row;
            this.Col = col;
            Init();
        }

        [XmlIgnore]
        [JsonIgnore]
        public HighlightStatuses HighlightStatus
        { 
            get { return _highlightStatus; }
            set 
            { 
                // Only a real change rebuilds the highlight, so setting the same status again
                // keeps the existing object.
                if(_highlightStatus != value)
                {
                    _highlightStatus = value;
                    UpdateHighlightStatus();
                }
            }
        }
			
        public void Init()
        {
            try
            {
                // Separator squares get no scene object, so their Visual stays null.
                if(SquareType == SquareTypes.Normal)
                {
                    Location = LevelHelper.GetSquareLocation(Row, Col);
                    Vector3 position = new Vector3(Location.x, 0f, Location.y);
                    Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                    GameObject squareVisual = (GameObject)GameObject.Instantiate(LevelPrefabs.Instance.SquareStd, position, rotation);
                    Visual = squareVisual.GetComponent<LevelSquareVisual>();
                    Visual.Square = this;
                }
            }
            catch(System.Exception ex)
            {
                Debug.Log("---> Error loading level square: " + ex);
            }
            // The tile and item load in their own try block, so a square visual that fails to load
            // does not stop them.
            try
            {
                if(Tile != null)
                    Tile.Init();
                if(Item != null)
                    Item.Init();
            }
            catch(System.Exception ex)
            {
                Debug.Log("---> Error loading level square items: " + ex);
            }
        }

        private void UpdateHighlightStatus()
        {
            // The old highlight is always removed first, so a square never has more than one
            // highlight.
            if(currentHighlight != null)
            {
                GameObject.Destroy(currentHighlight);
                currentHighlight = null;
                DestroyCurrentGlow();
            }
            if(HighlightStatus != HighlightStatuses.None)
            {
                string highlightName = null;
                bool createGlow = false;
                Color glowColor = new Color(0.1f, 1f, 0.1f);
                float highlightHeight = 0f;
                // Statuses with no case here, such as EnemyMovement, EnemySpell or Speak, leave
                // highlightName null and show nothing.
                switch(_highlightStatus)
                {
                    case HighlightStatuses.Movement :
                        // On an exit the enter marker is raised 0.025 units above the square.
                        if(Item != null && LevelHelper.IsItemExit(Item))
                        {
                            highlightName = "tl_hi_enter";
                            highlightHeight = 0.025f;
                        }
                        else
                            highlightName = "tl_hi_move";
                        break;
                    case HighlightStatuses.Search :
                        highlightName = "tl_hi_search";
                        createGlow = true;
                        break;
                    case HighlightStatuses.SearchFull :
                        highlightName = "tl_hi_search_full";
                        createGlow = true;
                        break;
                    case HighlightStatuses.Disarm :
                        highlightName = "tl_hi_disarm";
                        createGlow = true;
                        break;
                    case HighlightStatuses.Attack :
                        highlightName = "tl_hi_attack";
                        break;
                    case HighlightStatuses.RangeAttack :
                        highlightName = "tl_hi_attack_range";
                        break;
                    case HighlightStatuses.WandAttack :
                        highlightName = "tl_hi_attack_wand";
                        break;
                    case HighlightStatuses.Spell :
                        highlightName = "tl_hi_spell";
                        break;
                    case HighlightStatuses.ItemPass :
                        highlightName = "tl_hi_item_pass";
                        break;
                    case HighlightStatuses.Lock :
                        highlightName = "tl_hi_lock";
                        // Lock is the only status with a red glow colour; the other glowing
                        // statuses use green.
                        glowColor = new Color(1f, 0.1f, 0.1f);
                        createGlow = true;
                        break;
                    case HighlightStatuses.Key :
                        highlightName = "tl_hi_key";
                        createGlow = true;
                        break;
                }
                if(highlightName != null)
                {
                    // This needs Visual, which only Normal squares have. The highlight is parented
                    // to that visual, so it moves and is destroyed with it.
                    Vector3 position = Visual.transform.position;
                    position = new Vector3(position.x, position.y + highlightHeight, position.z);
                    Quaternion rotation = Quaternion.Euler(new Vector3());
                    Material mat = LevelPrefabs.Instance.GetHighlightMaterial(highlightName);
                    currentHighlight = (GameObject)GameObject.Instantiate(LevelPrefabs.Instance.HlStd, position, rotation);
                    Renderer renderer = currentHighlight.GetComponent<Renderer>();
                    renderer.material = mat;
                    currentHighlight.transform.parent = Visual.transform;
                    if(createGlow)
                        ApplyGlow(glowColor);
                }
            }
        }

        private void ApplyGlow(Color glowColor)
        {
            // Only the item is asked for a glow, so a square without an item gets none.
            if(Item != null)
            {
                Item.CreateSearchableGlow();
            }
        }

        private void DestroyCurrentGlow()
        { 
        }

        public void CreateEffectSearch()
        {
            try
            {
                // No attacker or animation is passed, so the delay is whatever LevelHelper returns
                // for those null values.
                CreateParticle(null, "EffectSearchTile", null);
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Error creating search effect: " + ex);
            }
        }

        public void CreateEffectSpellTarget()
        {
            try
            {
                CreateParticle(null, "EffectSpellTarget", null);
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Error creating spell target effect: " + ex);
            }
        }

        public void CreateParticle(LevelCharacter attacker, string particleName, string attackerAnimation)
        {
            if(Visual != null)
            {
                // The particle waits for the length of the attacker's animation, so it appears as
                // the attack lands; a square without a visual shows nothing.
                float particleDelay = LevelHelper.GetCharacterAnimationLength(attacker, attackerAnimation);
                Visual.CreateParticle(particleName, particleDelay);
            }
        }

        public enum SquareTypes
        {
            Normal,
            Separator
        }

        public enum HighlightStatuses
        {
            None,
            Movement,
            EnemyMovement,
            Search,
            SearchFull,
            Disarm,
            Attack,
            RangeAttack,
            WandAttack,
            Spell,
            EnemyRangedAttack,
            EnemyWandAttack,
            EnemySpell,
            Speak,
            Lock,
            Key,
            ItemPass
        }
    } //end LevelSquare

} //end namespace
