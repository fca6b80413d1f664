using UnityEngine;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Items
{
    /// <summary>
    /// The prefabs, highlight materials and sound effects a dungeon is built from (one per game
    /// scene). The standard holders (square, character, item and highlights) are scene data; the
    /// models of heroes, monsters, items, tiles and equipment, the materials and the clips are
    /// loaded from Resources by name.
    /// </summary>
    public class LevelPrefabs : MonoBehaviour
    {
        /// <summary>
        /// The prefabs of the running game scene (set in Awake, cleared in OnDestroy).
        /// </summary>
        public static LevelPrefabs Instance;

        /// <summary>
        /// Holder of a character: carries the LevelCharacterVisual that drives its model.
        /// </summary>
        public GameObject CharacterStd;

        /// <summary>
        /// Holder of an item: carries the LevelItemVisual that holds its model.
        /// </summary>
        public GameObject ItemStd;

        /// <summary>
        /// A square of the grid: carries the LevelSquareVisual that a tap on the board picks.
        /// </summary>
        public GameObject SquareStd;

        /// <summary>
        /// The highlight quad laid on a square (its Renderer takes the highlight material).
        /// </summary>
        public GameObject HlStd;

        /// <summary>
        /// The ring shown under the selected character.
        /// </summary>
        public GameObject HlSelectedChar;

        private const string HEROES_FOLDER = "Prefabs/Heroes/";
        private const string MONSTERS_FOLDER = "Prefabs/Monsters/";
        private const string ITEMS_FOLDER = "Prefabs/Items/";
        private const string ITEMS_COMMON_FOLDER = "Common";
        private const string TILES_FOLDER = "Prefabs/Tiles/";
        private const string EQUIPMENT_FOLDER = "Prefabs/Equipment/";
        private const string HIGHLIGHTS_FOLDER = "Materials/Highlights/";
        private const string SFX_FOLDER = "Sounds/Sfx/";

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// The model of a hero ("Barbarian", "Druid"...).
        /// </summary>
        public GameObject GetGameHeroPrefab(string heroName)
        {
            return Resources.Load<GameObject>(HEROES_FOLDER + heroName);
        }

        /// <summary>
        /// The model of a monster ("char-enemy-&lt;type&gt;").
        /// </summary>
        public GameObject GetGameMonsterPrefab(string monsterName)
        {
            return Resources.Load<GameObject>(MONSTERS_FOLDER + monsterName);
        }

        /// <summary>
        /// The model of an item: from the common folder, or from the item set of the level.
        /// </summary>
        public GameObject GetGameItemPrefab(string itemName, bool isCommonFolder)
        {
            string folder = isCommonFolder ? ITEMS_COMMON_FOLDER : XQGameContext.ItemsSetName;
            return Resources.Load<GameObject>(ITEMS_FOLDER + folder + "/" + itemName);
        }

        /// <summary>
        /// The model of a tile of the level's tile set.
        /// </summary>
        public GameObject GetGameTilePrefab(string tileName)
        {
            return Resources.Load<GameObject>(TILES_FOLDER + XQGameContext.TileSetName + "/" + tileName);
        }

        /// <summary>
        /// The model of a weapon or shield carried by a hero.
        /// </summary>
        public GameObject GetEquipmentPrefab(string prefabName)
        {
            return Resources.Load<GameObject>(EQUIPMENT_FOLDER + prefabName);
        }

        /// <summary>
        /// The material of a square highlight ("tl_hi_move", "tl_hi_attack"...).
        /// </summary>
        public Material GetHighlightMaterial(string materialName)
        {
            return Resources.Load<Material>(HIGHLIGHTS_FOLDER + materialName);
        }

        /// <summary>
        /// The clip of a sound effect ("sfx-game-search"...).
        /// </summary>
        public AudioClip GetSfxClip(string sfxName)
        {
            return Resources.Load<AudioClip>(SFX_FOLDER + sfxName);
        }
    }
}
