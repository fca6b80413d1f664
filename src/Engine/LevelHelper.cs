/*
 * Static helpers that the level engine calls to turn map data into scene values and game rules.
 * Grid positions use doubled coordinates: an even row and even column mark a tile centre, and an
 * odd index marks a separator between tiles. GetTileLocation and GetItemLocation turn these
 * positions into world rectangles scaled by tileSizeUnits. Editor asset names are sorted by prefix
 * into item, tile and enemy types, and reverse helpers pick drop, variation and step-sound asset
 * names. The remaining methods load levels and answer movement, trap, spell-target, gold and
 * animation-timing questions, reading XQContext.Settings and drawing randomness from
 * XQGameContext.Rnd; the class keeps no state beyond its tile-size constant.
 */
using System;
using System.IO;

using UnityEngine;

using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine.Autogen;
using Zenvodor.XQuest1.Domain;
using Zenvodor.XQuest1.Platforms;


namespace Zenvodor.XQuest1.Engine
{ 
    /// <summary>
    /// Every member is static, so callers use it directly without an instance.
    /// </summary>
    public class LevelHelper
    {
        /// <summary>
        /// World units covered by one tile edge. One grid index step moves half of this, so each
        /// tile spans two indices. The same 1.5 value is also reused as a plain multiplier in the
        /// speed and pitch helpers below.
        /// </summary>
        public const float tileSizeUnits = 1.5f;


        /// <summary>
        /// Adds a fixed hold time to the spin so the result stays on screen: a 1.0 s spin closes
        /// after 5.0 s with the long-display setting and after 3.2 s without it.
        /// </summary>
        public static float GetMovementDiceAutoCloseDelay(float spinTimeSec)
        {
            float delay = spinTimeSec;
            if (XQContext.Settings.IsDiceLongDisplay)
                delay += 4f;
            else
                delay += 2.2f;
            return delay;
        }

        /// <summary>
        /// Unlike the movement variant, the hold time comes from GetAttackResultDelay with
        /// hasRolledDices true, so a 1.0 s spin closes after 5.5 s with long display and after 3.4
        /// s without it.
        /// </summary>
        public static float GetDiceAutoCloseDelay(float spinTimeSec)
        {
            return spinTimeSec + GetAttackResultDelay(true);
        }
        /// <summary>
        /// The longer 4.5 s pause needs both rolled dice and the long-display setting; every other
        /// combination gives 2.4 s.
        /// </summary>
        public static float GetAttackResultDelay(bool hasRolledDices)
        {
            if (hasRolledDices && XQContext.Settings.IsDiceLongDisplay)
                return 4.5f;
            else
                return 2.4f;
        }

        /// <summary>
        /// Returns 8 for any tileset name, including null, because the argument is not consulted.
        /// </summary>
        public static int GetTilesPerRoom(string tileset)
        {
            return 8;
        }

        /// <summary>
        /// Gives the same rectangle as a 1x1 unrotated tile at that cell, copied through the Rect
        /// copy constructor.
        /// </summary>
        public static Rect GetSquareLocation(int row, int col)
        {
            Rect rect = new Rect(GetTileLocation(row, col, 1, 1, 0));
            return rect;
        }

        /// <summary>
        /// Maps a grid position and footprint to a world rectangle. For 90 or 270 degrees the
        /// footprint is swapped first, so a 2-row by 1-column item rotated 90 becomes 3.0 units
        /// wide and 1.5 tall. Any other rotation value keeps the footprint as given.
        /// </summary>
        public static Rect GetTileLocation(int row, int col, int heightRows, int widthCols, int rotation)
        {
            float w = widthCols;
            float h = heightRows;
            if (rotation == 90 || rotation == 270)
            {
                w = heightRows;
                h = widthCols;
            }

            w *= tileSizeUnits;
            h *= tileSizeUnits;

            // Each index is half a tile, and half the footprint width is added on top: row 2, col
            // 4 for a 1x1 tile gives x = 4/2*1.5 + 0.75 = 3.75.
            float x = col / 2f * tileSizeUnits + w / 2;
            // Rows grow downward in world space, hence the negation: the same tile gets y =
            // -(2/2*1.5) - 0.75 = -2.25.
            float y = -row / 2f * tileSizeUnits - h / 2;
            Rect rect = new Rect(x, y, w, h);
            return rect;
        }

        /// <summary>
        /// Characters take a 1x1 unrotated footprint, so this equals GetSquareLocation for the same
        /// cell.
        /// </summary>
        public static Rect GetCharacterLocation(int row, int col)
        {
            Rect rect = GetTileLocation(row, col, 1, 1, 0);
            return rect;
        }
        /// <summary>
        /// Bosses take a 2x2 footprint: at row 0, col 0 this gives x = 1.5, y = -1.5, and a width
        /// and height of 3.0.
        /// </summary>
        public static Rect GetBossLocation(int row, int col)
        {
            Rect rect = GetTileLocation(row, col, 2, 2, 0);
            return rect;
        }
        // Character Editor rotation depends on the editing (clockwise or counterclockwise)
        public static float ConvertCharacterEditorRotation(int editorRotation)
        {
            /*
                 270
            180            0
                 90
             */
            if (editorRotation == 0) return 180f;
            if (editorRotation == 90) return -90f;
            if (editorRotation == 180) return 0f;
            if (editorRotation == 270) return 90f;

            // Editor values other than 0, 90, 180 and 270 fall back to 0 degrees, the same result
            // as an editor value of 180.
            return 0f;
        }
        /// <summary>
        /// Chooses one of four facings toward the destination: a larger column gives 90, a smaller
        /// column -90, a larger row 180 and a smaller row 0.
        /// </summary>
        public static float GetCharacterRotation(int row, int col, int destRow, int destCol)
        {
            if (row == destRow)
            {
                if (destCol > col)
                    return 90f;
                else if (destCol < col)
                    return -90f;
            }
            else if (col == destCol)
            {
                if (destRow > row)
                    return 180f;
                else if (destRow < row)
                    return 0f;
            }
            else
            {
                // On diagonal moves the character faces along the axis with the greater distance,
                // and a tie goes to the row axis. From (0,0) to (3,1) the row gap of 3 beats the
                // column gap of 1, so the result is 180.
                int rowDifference = Math.Abs(row - destRow);
                int colDifference = Math.Abs(col - destCol);
                if (colDifference > rowDifference)
                {
                    if (destCol > col)
                        return 90f;
                    else if (destCol < col)
                        return -90f;
                }
                else
                {
                    if (destRow > row)
                        return 180f;
                    else if (destRow < row)
                        return 0f;
                }

            }

            // Reached only when the source and destination are the same square, so that case gets
            // the default facing of 0.
            return 0f;
        }

        /// <summary>
        /// Draws uniformly from the same four facings that GetCharacterRotation can return.
        /// </summary>
        public static float GetRandomCharacterRotation()
        {
            float [] ValidRotations = new float [] { 0f, 90f, -90f, 180f };
            float rotation = ValidRotations[XQGameContext.Rnd.Next(ValidRotations.Length)];
            return rotation;
        }

        /// <summary>
        /// Items use 270 where characters use -90, matching the values on which GetTileLocation
        /// swaps the footprint.
        /// </summary>
        public static int GetRandomItemRotation()
        {
            int[] ValidRotations = new int[] { 0, 90, 180, 270 };
            int rotation = ValidRotations[XQGameContext.Rnd.Next(ValidRotations.Length)];
            return rotation;
        }

        /// <summary>
        /// Places an item by its grid cell. Even/even cells are tile centres and use the full
        /// footprint and rotation. A cell with an odd index is a separator and always gets a
        /// single-tile square, whatever heightRows, widthCols or rotation say; itemType is not
        /// consulted.
        /// </summary>
        public static Rect GetItemLocation(XQConsts.LevelItemTypes itemType, int row, int col, int heightRows, int widthCols, int rotation)
        {
            bool isCenterTile = (col % 2 == 0 && row % 2 == 0);

            if (isCenterTile)
            {
                // Item on base regular tile (not wall, etc)
                Rect rect = GetTileLocation(row, col, heightRows, widthCols, rotation);
                return rect;
            }

            else if (col % 2 != 0)
            {
                float w = 1f;
                float h = 1f;

                w *= tileSizeUnits;
                h *= tileSizeUnits;

                // An odd column is a vertical separator, so x lies on the boundary with no
                // half-width offset. Col 3 gives x = 4/2*1.5 = 3.0, midway between col 2 (2.25)
                // and col 4 (3.75). This branch wins even when the row is odd as well, and y is
                // computed as for a tile.
                float x = (col + 1) / 2f * tileSizeUnits;
                float y = -row / 2f * tileSizeUnits - h / 2;
                Rect tileRect = new Rect( x, y, w, h);

                return tileRect;
            }
            else if (row % 2 != 0)
            {
                float w = 1f;
                float h = 1f;

                w *= tileSizeUnits;
                h *= tileSizeUnits;

                float x = col / 2f * tileSizeUnits + w / 2;
                // An odd row with an even column puts y on the row boundary: row 1 gives y = -1.5,
                // midway between row 0 (-0.75) and row 2 (-2.25).
                float y = -(row + 1) / 2f * tileSizeUnits;
                Rect tileRect = new Rect( x, y, w, h);

                return tileRect;
            }

            return new Rect(0,0,0,0);
        }

        

        /// <summary>
        /// Reads the number after a "start" prefix and makes it zero-based, so "start3" returns 2.
        /// Names without the prefix return -1. A bare "start", or one followed by non-digits, makes
        /// Int32.Parse throw, and nothing here catches it.
        /// </summary>
        public static int GetHeroAssetLocation(string assetCharType)
        {
            if (assetCharType.StartsWith("start"))
            {
                return Int32.Parse(assetCharType.Substring("start".Length)) - 1;
            }
            return -1;
        }
        /// <summary>
        /// Normalises an image or asset name into an enemy enum name, then parses it
        /// case-insensitively. Any exception is logged and the method falls back to goblin_warrior;
        /// this covers a null path and a name that is not an enum member.
        /// </summary>
        public static XQConsts.EnemiesTypes GetEnemyTypeByImagePath(string imagePath)
        {
            try
            {
                if (imagePath.StartsWith("char"))
                {
                    // Replace removes every occurrence, not just the prefix. Example:
                    // "char-enemy-orc-icon" becomes "orc-icon" here, then "orc" after the next
                    // step, then "orc_warrior" after TranslateEnemyType.
                    imagePath = imagePath.Replace("char-enemy-", String.Empty);
                }

                // The test looks for "icon" but only "-icon" is removed, so a name ending in
                // "icon" without a dash is left unchanged.
                if (imagePath.EndsWith("icon"))
                {
                    imagePath = imagePath.Replace("-icon", String.Empty);
                }

                if (imagePath.StartsWith("enemy_"))
                {
                    imagePath = imagePath.Replace("enemy_", String.Empty);
                }
                
                // Translation runs after stripping, so the table keys are bare names such as "orc"
                // rather than full file names.
                imagePath = TranslateEnemyType(imagePath);
                return (XQConsts.EnemiesTypes)Enum.Parse(typeof(XQConsts.EnemiesTypes), imagePath, true);
            }
            catch
            {
                Debug.LogError("ATTENTION ENEMY TYPE NOT FOUND: " + imagePath);
            }

            return XQConsts.EnemiesTypes.goblin_warrior;
        }

        /// <summary>
        /// Maps asset-side enemy names to XQConsts.EnemiesTypes member names; chaos_lord and daemon
        /// map to themselves. Any name not listed is returned unchanged, leaving Enum.Parse to
        /// accept or reject it.
        /// </summary>
        private static string TranslateEnemyType(string enemyName)
        {

            if (enemyName == "goblin")                  return "goblin_warrior"     ;
            if (enemyName == "skeletonking")            return "skeleton_warrior"   ;
            if (enemyName == "orc")                     return "orc_warrior"        ;
            if (enemyName == "zombie_orc")              return "deadwarrior"        ;
            if (enemyName == "savage")                  return "troll_warrior"      ;
            if (enemyName == "wolfshaman")              return "troll_wizard"       ;
            if (enemyName == "harpy")                   return "ifrit"              ;
            if (enemyName == "wolfwarrior")             return "helldog"            ;

            // ADDED FOR ADVENTURE
            if (enemyName == "chaos_knight")            return "darkknight"         ;
            if (enemyName == "witch")                   return "ogre"               ;
            if (enemyName == "necromancer")             return "skeleton_wizard"    ;
            if (enemyName == "abomination")             return "cyclops"            ;
            if (enemyName == "chaos_lord")              return "chaos_lord"         ;
            // added for the end
            if (enemyName == "daemon")                  return "daemon"             ;
            if (enemyName == "evil_spirit")             return "evo_troll"          ;
            if (enemyName == "dragon")                  return "evo_minotaur"       ;
            if (enemyName == "minion")                  return "evo_golem"          ;

            return enemyName;
        }
        /// <summary>
        /// Uses the enum member name directly, without undoing TranslateEnemyType: orc_warrior
        /// gives "orc_warrior". GetEnemyTypeByImagePath parses that back to orc_warrior because no
        /// translation key matches it.
        /// </summary>
        public static string GetImagePathByEnemyType(XQConsts.EnemiesTypes enemyType)
        {
            return enemyType.ToString();
        }
        /// <summary>
        /// Classifies an editor item by name prefix, testing in a fixed order and returning the
        /// first match. A null Name skips every test and yields decoration, and so does any name
        /// that matches nothing; a null assetItem throws.
        /// </summary>
        public static XQConsts.LevelItemTypes GetItemTypeByAsset(EditorItem assetItem)
        {
            if (assetItem.Name != null && assetItem.Name.StartsWith("door") )
            {
                return XQConsts.LevelItemTypes.door;
            }
            if (assetItem.Name != null && assetItem.Name.StartsWith("awall_h"))
            {
                return XQConsts.LevelItemTypes.wall;
            }
            // Chest holders share the chest type, and searchable holders share
            // searchableDecoration below. holder_block and holder_event get types of their own
            // further down.
            if (assetItem.Name != null && (assetItem.Name.StartsWith("chest") || 
                                            assetItem.Name.StartsWith("holder_chest")))
            {
                return XQConsts.LevelItemTypes.chest;
            }
            if (assetItem.Name != null && assetItem.Name.StartsWith("special"))
            {
                return XQConsts.LevelItemTypes.special;
            }

            // trap_block must be tested before the broader "trap" prefix, otherwise blocking traps
            // would be classified as trapDamage.
            if (assetItem.Name != null && assetItem.Name.StartsWith("trap_block"))
            {
                return XQConsts.LevelItemTypes.block;
            }
            else if (assetItem.Name != null && assetItem.Name.StartsWith("trap"))
            {
                return XQConsts.LevelItemTypes.trapDamage;
            }
            else if (assetItem.Name != null && assetItem.Name.StartsWith("block"))
            {
                return XQConsts.LevelItemTypes.block;
            }

            if (assetItem.Name != null && assetItem.Name.StartsWith("armory"))
            {
                return XQConsts.LevelItemTypes.armory;
            }
            if (assetItem.Name != null && assetItem.Name.StartsWith("exit"))
            {
                return XQConsts.LevelItemTypes.exit;
            }

            // "secretdoor" does not start with "door", so the earlier door test never catches it.
            if (assetItem.Name != null && assetItem.Name.StartsWith("secretdoor"))
            {
                return XQConsts.LevelItemTypes.secretDoor;
            }

            if (assetItem.Name != null && assetItem.Name.StartsWith("drop"))
            {
                return XQConsts.LevelItemTypes.dropped_item;
            }
            
            if (assetItem.Name != null && ( assetItem.Name.StartsWith("sdeco") || 
                                            assetItem.Name.StartsWith("holder_searchable")))
            {
                return XQConsts.LevelItemTypes.searchableDecoration;
            }
            if (assetItem.Name != null && (assetItem.Name.StartsWith("npc")))
            {
                return XQConsts.LevelItemTypes.npc;
            }


            if (assetItem.Name != null && assetItem.Name.StartsWith("holder_block"))
            {
                return XQConsts.LevelItemTypes.holder_block;
            }

            if (assetItem.Name != null && assetItem.Name.StartsWith("holder_event"))
            {
                return XQConsts.LevelItemTypes.holder_event;
            }

            // Only these numbered decoration families are searchable; decoration names with any
            // other number reach the final decoration result.
            if (assetItem.Name != null &&
               (assetItem.Name.StartsWith("decoration01") || assetItem.Name.StartsWith("decoration02") || assetItem.Name.StartsWith("decoration03") ||
                assetItem.Name.StartsWith("decoration04") || assetItem.Name.StartsWith("decoration05") || assetItem.Name.StartsWith("decoration06") ||
                assetItem.Name.StartsWith("decoration16") || assetItem.Name.StartsWith("decoration17")))
            {
                return XQConsts.LevelItemTypes.searchableDecoration;
            }

            return XQConsts.LevelItemTypes.decoration;
        }

        /// <summary>
        /// Names starting with "tile00" are path tiles and names starting with "tile_empty" are
        /// empty. Every other name, and a null name, is a room tile.
        /// </summary>
        public static XQConsts.LevelTileTypes GetTileTypeByAsset(EditorItem assetTile)
        {
            if (assetTile.Name != null && assetTile.Name.StartsWith("tile00"))
            {
                return XQConsts.LevelTileTypes.path;
            }
            if (assetTile.Name != null && assetTile.Name.StartsWith("tile_empty"))
            {
                return XQConsts.LevelTileTypes.empty;
            }

            return XQConsts.LevelTileTypes.room;
        }


        /// <summary>
        /// Reads a JSON quest from Resources at Levels/&lt;questFolder&gt;/&lt;fileName&gt;, where
        /// Resources.Load takes the path without a file extension. A missing asset leaves textAsset
        /// null, and the exception that follows is logged like any deserialisation error and
        /// becomes a null return. Callers must therefore check for null.
        /// </summary>
        public static EditorQuestInfo LoadQuest(string questFolder, string fileName)
        {
            try
            {
                TextAsset textAsset = Resources.Load("Levels/" + questFolder + "/" + fileName) as TextAsset;
                var result = ObjectHelper<EditorQuestInfo>.JSonDeserialize(textAsset.text);
                return result;
            }
            catch (Exception exception)
            {
                LogHelper.LogException(exception);
            }

            return null;
        }

        /// <summary>
        /// Decompression and parsing are handed to PlatformContext.ZipEngine, and no exception
        /// handling is added here.
        /// </summary>
        public static EditorQuestInfo LoadCompressedQuest(Stream stream)
        {
            var toReturn = PlatformContext.ZipEngine.LoadCompressedQuest(stream);
            return toReturn;
        }

        /// <summary>
        /// Uses the same lookup path as LoadQuest but has no try block, so a missing asset or bad
        /// JSON throws to the caller instead of returning null.
        /// </summary>
        public static EditorLevelInfo LoadLevel(string questFolder, string fileName)
        {
            TextAsset textAsset = Resources.Load("Levels/" + questFolder + "/" + fileName) as TextAsset;
            var result = ObjectHelper<EditorLevelInfo>.JSonDeserialize(textAsset.text);
            return result;
        }
        
        /// <summary>
        /// levelNumber is passed unchanged to the zip engine along with the stream.
        /// </summary>
        public static EditorLevelInfo LoadCompressedLevel(Stream stream, int levelNumber)
        {
            return PlatformContext.ZipEngine.LoadCompressedLevel(stream, levelNumber);
        }

        /// <summary>
        /// Decides whether a character may step onto a square whose item would otherwise block it;
        /// square.Item is assumed non-null. Exits admit only heroes, only while not disabled, and
        /// only on one anchor square. Hidden traps, dropped items and event holders admit anyone.
        /// Every other item returns false.
        /// </summary>
        public static bool IsItemMovementAllowed(LevelSquare square, bool isHero)
        {
            if (square.Item.ItemType == XQConsts.LevelItemTypes.exit)
            {
                if (isHero && !square.Item.IsExitDisabled)
                {
                    // For exits wider than one column, the square a hero may enter depends on
                    // rotation and is offset two indices (one tile) from the item's origin. An
                    // exit at row 10, col 20 rotated 180 can be entered only at row 12, col 22.
                    // Rotation 0 falls through to the origin check below.
                    if (square.Item.WidthCols > 1)
                    {
                        if (square.Item.Rotation == 90)
                        {
                            return (square.Item.Row == square.Row && square.Item.Col + 2 == square.Col);
                        }
                        else if (square.Item.Rotation == 180)
                        {
                            return ((square.Item.Row + 2 == square.Row) && (square.Item.Col + 2 == square.Col));
                        }
                        else if (square.Item.Rotation == 270)
                        {
                            return ((square.Item.Row + 2 == square.Row) && (square.Item.Col == square.Col));
                        }
                    }

                    return (square.Item.Row == square.Row && square.Item.Col == square.Col);
                }
            }
            else
            {
                // A hidden trap allows movement. Once IsVisibleToHeroes is set, the same trap
                // falls through to the final false and blocks.
                if (IsItemTrap(square.Item) && !square.Item.IsVisibleToHeroes)
                {
                    return true;
                }
                else if (square.Item.ItemType == XQConsts.LevelItemTypes.dropped_item)
                {   // Dropped items (for example holders) can be disappeared/changed when stepping into
                    return true;
                }
                else if (square.Item.ItemType == XQConsts.LevelItemTypes.holder_event)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The bounds checks run first and short-circuit, so out-of-range indices return false
        /// instead of throwing. Each row's own Length is used, so rows may differ in length. A
        /// separator inside the grid must then pass IsEmptySeparatorItem.
        /// </summary>
        public static bool IsSquareAccessible(LevelSquare[][] squares, int sepRow, int sepCol)
        {


            return (sepRow >= 0 && sepCol >= 0) && (sepRow < squares.Length) && (sepCol < squares[sepRow].Length) &&
                LevelHelper.IsEmptySeparatorItem(squares[sepRow][sepCol].Item);

        }


        /// <summary>
        /// Uses the same bounds guard as IsSquareAccessible, but the answer is the square's
        /// visibility flag rather than its item.
        /// </summary>
        public static bool IsSquareVisible(LevelSquare[][] squares, int sepRow, int sepCol)
        {
            return ((sepRow >= 0) && (sepCol >= 0) && (sepRow < squares.Length) && (sepCol < squares[sepRow].Length) &&
                squares[sepRow][sepCol].IsVisibleToHeroes);
        }
        /// <summary>
        /// A separator counts as open when it is empty, of unknown type, a door (a secret door turns
        /// into one once found), or a secret door that has already been searched.
        /// </summary>
        public static bool IsEmptySeparatorItem(LevelItem item)
        {
            var ReallysAreNotItems = true;

            // Operator precedence groups the last two conditions together, so HasBeenSearched is
            // checked only for secret doors and never for the other item types.
            return item == null || item.ItemType == XQConsts.LevelItemTypes.unknown || item.ItemType == XQConsts.LevelItemTypes.door ||
                item.ItemType == XQConsts.LevelItemTypes.secretDoor && item.HasBeenSearched == ReallysAreNotItems;
                 

        }
        /// <summary>
        /// Pathfinding variant of IsEmptySeparatorItem: every secret door counts as passable
        /// whether it has been searched or not, while an ordinary door does not.
        /// </summary>
        public static bool IsEmptySeparatorItemAstar(LevelItem item)
        {
            return item == null || item.ItemType == XQConsts.LevelItemTypes.unknown ||
                item.ItemType == XQConsts.LevelItemTypes.secretDoor;
                 

        }

        /// <summary>
        /// Null-safe, unlike IsItemTrap and IsItemExit, which read item.ItemType directly.
        /// </summary>
        public static bool IsItemSecretDoor(LevelItem item)
        {
            return (item != null) && (item.ItemType == XQConsts.LevelItemTypes.secretDoor);
        }

        public static bool IsItemTrap(LevelItem item)
        {
            return item.ItemType == XQConsts.LevelItemTypes.trapDamage;
        }

        public static bool IsItemExit(LevelItem item)
        {
            return item.ItemType == XQConsts.LevelItemTypes.exit;
        }


        /// <summary>
        /// An unmarked trap fires for any character. Once MarkedForTriggerByCharId is set, only the
        /// character whose CharId formats to that string triggers it. A null character throws only
        /// when the trap is marked.
        /// </summary>
        public static bool IsItemActiveTrap(LevelItem item, LevelCharacter character)
        {
            return IsItemTrap(item) &&
                (String.IsNullOrEmpty(item.MarkedForTriggerByCharId) ||
                character.CharId.ToString() == item.MarkedForTriggerByCharId);
        }
        /// <summary>
        /// Holders are recognised by image path rather than item type, so any holder, such as
        /// holder_chest, matches; a null path yields false.
        /// </summary>
        public static bool IsItemHolder(LevelItem item)
        {
            return item.ImagePath != null && item.ImagePath.StartsWith("holder");

        }
        /// <summary>
        /// Null-safe. Doors, traps, exits and plain decorations are never searchable.
        /// </summary>
        public static bool IsSearchableItem(LevelItem item)
        {
            return (item != null && (item.ItemType == XQConsts.LevelItemTypes.chest || item.ItemType == XQConsts.LevelItemTypes.armory || item.ItemType == XQConsts.LevelItemTypes.special || item.ItemType == XQConsts.LevelItemTypes.searchableDecoration));
        }

        public static XQConsts.NpcTypes GetNpcType(LevelItem item)
        {
            return GetNpcType(item.ImagePath);
        }
        /// <summary>
        /// Matches a substring anywhere in the path; any other path gives unknown, and a null path
        /// throws.
        /// </summary>
        public static XQConsts.NpcTypes GetNpcType(string imagePath)
        {
            if (imagePath.Contains("npg_talk"))
            {   // Totem of power ;)
                return XQConsts.NpcTypes.talknpc;
            }

            return XQConsts.NpcTypes.unknown;
        }

        public static bool IsItemNpc(LevelItem item)
        {
            return false;
        }

        /// <summary>
        /// Gold and empty chests, gold purses, monster spawns and every type accepted by
        /// CardsHelper.IsQuestItem are kept out of the inventory; all other card types are added.
        /// </summary>
        public static bool IsItemAddedToInventory(XQConsts.ItemCardTypes itemType)
        {
            if (itemType == XQConsts.ItemCardTypes.EmptyChest ||
                itemType == XQConsts.ItemCardTypes.GoldChest ||
                itemType == XQConsts.ItemCardTypes.GoldPurse ||
                itemType == XQConsts.ItemCardTypes.SpawnMonster)
            {
                return false;
            }

            else if (CardsHelper.IsQuestItem(itemType))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Next(100) yields 0–99, so the cumulative thresholds give goblin warrior 25%, goblin
        /// archer 20%, skeleton warrior, orc warrior and orc archer 15% each, and deadwarrior 10%.
        /// </summary>
        public static XQConsts.EnemiesTypes GetRandomSpawnEnemyType()
        {
            int rnd = XQGameContext.Rnd.Next(100);

            if (rnd < 25)
            {
                return XQConsts.EnemiesTypes.goblin_warrior;
            }

            if (rnd < 45)
            {
                return XQConsts.EnemiesTypes.goblin_archer;
            }

            if (rnd < 60)
            {
                return XQConsts.EnemiesTypes.skeleton_warrior;
            }

            if (rnd < 75)
            {
                return XQConsts.EnemiesTypes.orc_warrior;
            }

            if (rnd < 90)
            {
                return XQConsts.EnemiesTypes.orc_archer;
            }

            if (rnd < 100)
            {
                return XQConsts.EnemiesTypes.deadwarrior;
            }

            return XQConsts.EnemiesTypes.goblin_warrior;
        }
        /// <summary>
        /// Fills level.MapItems from the generator, replacing any map already there. The options
        /// come from the level, or a new default set is created when the level has none.
        /// </summary>
        public static void LoadRandomLevel(EditorLevelInfo level)
        {
            GeneratorOptions opts;
            if (level.AutogenOptions != null)
            {
                opts = level.AutogenOptions;
            }
            else
            {
                opts = new GeneratorOptions();
                InitDefaultGeneratorOptions(opts);
            }


            // The bounds are forced after the choice above, so they also overwrite the level's own
            // AutogenOptions object in place.
            opts.MaxRow = 59;
            opts.MaxCol = 59;

            // The same options object is passed both to the constructor and to AutoGenerateLevel.
            var generator = new GeneratorEngine(opts);
            
            generator.AutoGenerateLevel(opts);
            level.MapItems = generator.MapItems;
        }

        /// <summary>
        /// Sets up a randomised default layout: difficulty 1, hero separation off, 9–16 rooms and a
        /// corridor factor drawn from a 0–100 roll.
        /// </summary>
        private static void InitDefaultGeneratorOptions(GeneratorOptions opts)
        {
            int difficultyLevel = 1;
            int rndMin = 9;
            int rndMax = 16;
            // The upper bound of Next is exclusive, hence rndMax + 1 so that 16 rooms can be
            // drawn.
            int roomsCount = XQGameContext.Rnd.Next(rndMin, rndMax + 1);
            int corridorFactor = 0;
            int rnd = XQGameContext.Rnd.Next(0, 101);  // values from 0 to 100 included
            // Of the 101 possible rolls, 41–100 (60 values) give factor 1, 21–40 (20 values) give
            // 2, and 0–20 (21 values) keep 0.
            if (rnd > 40)
            {
                corridorFactor = 1;
            }
            else if (rnd > 20)
            {
                corridorFactor = 2;
            }
            

            bool separateHeroes2 = false;
            bool separateHeroes4 = false;
            
            opts.RoomsCount = roomsCount;
            opts.DifficultyLevel = difficultyLevel;
            opts.SeparateHeroes2 = separateHeroes2;
            opts.SeparateHeroes4 = separateHeroes4;
            opts.CorridorsFactor = corridorFactor;           
        }

        /// <summary>
        /// Returns 1 whether or not the trap exploded on disarm.
        /// </summary>
        public static int GetTrapDamage(bool isExplodedOnDisarm)
        {
            return 1;
        }

        /// <summary>
        /// Starts from 8 gold, cuts auto-disarm by 20%, scales by the character's artifact factor
        /// (1 when character is null), then truncates. An auto-disarm with factor 1.5 gives 8 * 0.8
        /// * 1.5 = 9.6, returned as 9.
        /// </summary>
        public static int GetGoldPerDisarmTrap(LevelCharacter character, bool isAutoDisarm)
        {
            float gold = 8f;
            float playBonus = gold;

            float tileBonus = LevelHelper.tileSizeUnits;
            
            float artifactsBonus = 1f;
            if (character != null)
            {
                artifactsBonus = character.GetDisarmTrapsGoldFactor();
            }

            // Bonus is per square (it does NOT depend on distance traveled)
            float totalBonus = playBonus;
            if (isAutoDisarm)
            {   // Anti-cheat if you Auto-disarm 
                totalBonus *= 0.8f;
            }

            totalBonus *= artifactsBonus;

            return (int)totalBonus;
        }

        /// <summary>
        /// The range is the base of 100 plus or minus 20%: min is 80 and max is 121, so Next
        /// returns 80 to 120 inclusive.
        /// </summary>
        public static int GetGoldChestAmount()
        {
            int baseAmount = 100;

            int min = (int)(baseAmount - ((float)baseAmount * 0.2f));
            int max = (int)(baseAmount + ((float)baseAmount * 0.2f)) + 1;  // we need to ADD +1 because Next is EXCLUSIVE!!!
            return XQGameContext.Rnd.Next(min, max);
        }

        /// <summary>
        /// Same ±20% rule on a base of 25: min is 20 and max is 31, so a purse holds 20 to 30 gold.
        /// </summary>
        public static int GetGoldPurseAmount()
        {
            int baseAmount = 25;

            int min = (int)(baseAmount - ((float)baseAmount * 0.2f));
            int max = (int)(baseAmount + ((float)baseAmount * 0.2f)) + 1;  // we need to ADD +1 because Next is EXCLUSIVE!!! ;)
            return XQGameContext.Rnd.Next(min, max);
        }

        /// <summary>
        /// This and the next two tileset queries return a constant for any name.
        /// </summary>
        public static bool TilesetHasClonedTiles(String tilesetName)
        {
            return false;
        }

        public static bool TilesetCanSeeThroughWalls(String tilesetName)
        {
            return false;
        }

        public static bool TilesetHasWallsTexture(String tilesetName)
        {
            return true;
        }

        /// <summary>
        /// Picks the dropped-item asset by card type: both gold cards share one asset, both life
        /// potions another, and the four attack and defence turn boosts a book. Every other type
        /// gets the generic drop_item.
        /// </summary>
        public static string GetDropItemName(XQConsts.ItemCardTypes itemType)
        {
            if (itemType == XQConsts.ItemCardTypes.GoldPurse || itemType == XQConsts.ItemCardTypes.GoldChest)
            {
                return "drop_gold";
            }
            else if (itemType == XQConsts.ItemCardTypes.AddLifePointsA || itemType == XQConsts.ItemCardTypes.AddLifePointsB)
            {
                return "drop_potion_life";
            }
            else if (itemType == XQConsts.ItemCardTypes.IncreaseAttackTurnA ||
                itemType == XQConsts.ItemCardTypes.IncreaseAttackTurnB ||
                itemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnA ||
                itemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnB)
            {
                return "drop_book";
            }
            else
            {
                return "drop_item";
            }
        }

        /// <summary>
        /// Only the hero-side RangeAttack and WandAttack highlights pick special animations. The
        /// enemy statuses fall through to "Attack" here, whereas GetAttackTypeByHighlight maps them
        /// to Ranged and Magic.
        /// </summary>
        public static string GetAttackAnimationByHighlight(LevelSquare.HighlightStatuses hlStatus)
        {
            if (hlStatus == LevelSquare.HighlightStatuses.RangeAttack)
            {
                return "AttackRanged";
            }

            if (hlStatus == LevelSquare.HighlightStatuses.WandAttack)
            {
                return "AttackSpell";
            }

            // Else:
            return "Attack";
        }
        /// <summary>
        /// Gives the same animation names as the highlight variant, chosen from the AI status.
        /// GetCharacterAnimationLength and HasProjectile test for these exact strings.
        /// </summary>
        public static string GetAttackAnimationByAIStatus(AIEngine.AIStatuses aIStatus)
        {
            if (aIStatus == AIEngine.AIStatuses.AttackRanged)
            {
                return "AttackRanged";
            }

            if (aIStatus == AIEngine.AIStatuses.AttackWand)
            {
                return "AttackSpell";
            }

            // Else:
            return "Attack";
        }




        /// <summary>
        /// Ranged and wand highlights from either side map to their attack types; everything else
        /// counts as melee.
        /// </summary>
        public static XQConsts.AttackTypes GetAttackTypeByHighlight(LevelSquare.HighlightStatuses hlStatus)
        {
            if (hlStatus == LevelSquare.HighlightStatuses.RangeAttack ||
                hlStatus == LevelSquare.HighlightStatuses.EnemyRangedAttack)
            {
                return XQConsts.AttackTypes.Ranged;
            }

            if (hlStatus == LevelSquare.HighlightStatuses.WandAttack ||
                hlStatus == LevelSquare.HighlightStatuses.EnemyWandAttack)
            {
                return XQConsts.AttackTypes.Magic;
            }

            // Else:

            return XQConsts.AttackTypes.Melee;
        }

        /// <summary>
        /// AI counterpart of GetAttackTypeByHighlight; any status other than the two attack
        /// statuses yields Melee.
        /// </summary>
        public static XQConsts.AttackTypes GetAttackTypeByAIStatus(AIEngine.AIStatuses aIStatus)
        {
            if (aIStatus == AIEngine.AIStatuses.AttackRanged)
            {
                return XQConsts.AttackTypes.Ranged;
            }

            if (aIStatus == AIEngine.AIStatuses.AttackWand)
            {
                return XQConsts.AttackTypes.Magic;
            }

            // Else:

            return XQConsts.AttackTypes.Melee;
        }

        /// <summary>
        /// Checks run in order. Both characters must exist and the target must be playing. Non-ally
        /// spells are refused against magic-immune targets. Enemy spells need opposite sides and
        /// ally spells the same side, judged by IsMonster. A hero may not use a turn-skipping spell
        /// on a boss. A Target value other than Ally or Enemy never passes the side test.
        /// </summary>
        public static bool IsSpellTarget(GameCardSpell spell, LevelCharacter caster, LevelCharacter target)
        {
            if (caster != null && target != null && target.IsPlaying)
            {
                // The condition reduces to this: ally spells always pass, and other spells need a
                // target that is not immune to magic.
                if (spell.Target == GameCardSpell.SpellTargets.Ally ||
                    (spell.Target != GameCardSpell.SpellTargets.Ally && !target.IsImmuneToMagic()))
                {
                    // Ally spells need equal IsMonster values, so a caster can also target itself.
                    if (spell.Target == GameCardSpell.SpellTargets.Enemy && caster.IsMonster != target.IsMonster ||
                        spell.Target == GameCardSpell.SpellTargets.Ally && caster.IsMonster == target.IsMonster)
                    {
                        if (caster is Hero && IsEnemyBoss(target) && spell.Effect.IsSkippingTurn)
                        {   // Skipping turn cannot be used on boss!
                            return false;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Null-safe. Only an Enemy flagged IsEnemyBoss counts, so heroes are never bosses.
        /// </summary>
        public static bool IsEnemyBoss(LevelCharacter character)
        {
            if (character != null && character is Enemy && ((Enemy)character).IsEnemyBoss)
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Returns how many seconds to wait for an animation. Named attack and cast animations are
        /// matched first. SpellCast2 lasts 1.7 s for a wizard hero and 0.7 s otherwise. Other names
        /// fall back by character: 1.0 s for goblin_warrior, 0.6 s for other enemies and 0.5 s for
        /// any other character. A null character or an empty name gives 0.01 s.
        /// </summary>
        public static float GetCharacterAnimationLength(LevelCharacter character, string charAnimation)
        {
            if (character != null && !String.IsNullOrEmpty(charAnimation))
            {
                if (charAnimation == "AttackSpell")
                {
                    return 0.3f;
                }

                if (charAnimation == "AttackRanged")
                {
                    return 0.8f;
                }

                if (charAnimation == "SpellAttack1" || charAnimation == "SpellAttack2" || charAnimation == "SpellAttack3" ||
                    charAnimation == "SpellAttack4" || charAnimation == "SpellAttack5" || charAnimation == "SpellAttack6")
                {
                    return 0.6f;
                }

                if (charAnimation == "PowerAttack1" || charAnimation == "PowerAttack2" || charAnimation == "PowerAttack3" ||
                    charAnimation == "PowerAttack4" || charAnimation == "PowerAttack5" || charAnimation == "PowerAttack6")
                {
                    return 0.9f;
                }

                if (charAnimation == "SpellCast1" || charAnimation == "SpellCast3" || charAnimation == "SpellCast4" ||
                    charAnimation == "SpellCast5" || charAnimation == "SpellCast6")
                {
                    return 0.5f;
                }

                if (charAnimation == "SpellCast2")
                {
                    if (character is Hero)
                    {
                        Hero hero = (Hero)character;
                        if (hero.HeroType == XQConsts.HeroesTypes.wizard) // double Lighting attack made the green link INVISIBLE!!!
                        {
                            return 1.5f + 0.2f;
                        }
                    }

                    return 0.7f;
                }

                if (character is Enemy)
                {
                    Enemy enemy = (Enemy)character;

                    // Only goblin_warrior breaks out of the switch to the 1 s result; every other
                    // enemy type returns from the default branch.
                    switch (enemy.EnemyType)
                    {
                        case XQConsts.EnemiesTypes.goblin_warrior:
                            break;
                        default:
                            return 0.6f;
                    }
                    return 1f;
                }

                return 0.5f;
            }
            return 0.01f;
        }

        /// <summary>
        /// Projectile animations are exactly the basic ranged and spell attacks plus
        /// SpellAttack1–6; PowerAttack and SpellCast names have none.
        /// </summary>
        public static bool HasProjectile(string charAnimation)
        {
            if (charAnimation != null)
            {
                return (charAnimation == "AttackSpell" || charAnimation == "AttackRanged" ||
                    charAnimation == "SpellAttack1" || charAnimation == "SpellAttack2" || charAnimation == "SpellAttack3" ||
                    charAnimation == "SpellAttack4" || charAnimation == "SpellAttack5" || charAnimation == "SpellAttack6");
            }
            return false;
        }

        /// <summary>
        /// Depends only on the animation name: 0.5 s of flight for projectile animations and 0
        /// otherwise.
        /// </summary>
        public static float GetProjectileAnimationLength(LevelCharacter attacker, string charAnimation)
        {
            if (charAnimation != null && HasProjectile(charAnimation))
            {
                return 0.5f;
            }
            return 0f;
        }

        /// <summary>
        /// One fixed 2.5 s death duration for every character.
        /// </summary>
        public static float GetCharacterDeathAnimationLength(LevelCharacter character)
        {
            return 2.5f;
        }

        /// <summary>
        /// Builds a playback speed multiplier. Some enemy and hero types set a base factor. Walk
        /// animations (a null or empty name, or "Walk") then get the movement-setting boost: 1.4
        /// for fast or 1.8 for super. An amazon walking with fast movement gets 1.5 * 1.4 = 2.1.
        /// </summary>
        public static float GetCharacterAnimationSpeed(LevelCharacter character, string animationName)
        {
            float factor = 1f;
            if (character is Enemy)
            {
                Enemy e = (Enemy)character;
                if (e.EnemyType == XQConsts.EnemiesTypes.goblin_warrior)
                {
                    if (String.IsNullOrEmpty(animationName) || animationName == "Walk")
                    {
                        factor = 2.0f; // Gobbo is fast like his nationality ;)
                    }
                }
                else if (e.EnemyType == XQConsts.EnemiesTypes.chaos_lord)
                {
                    // The chaos lord and dark knight factors apply to every animation, not only to
                    // walking.
                    factor = 0.85f; // Chaos lord is slow like his BOSS-ish status ;)
                }
                else if (e.EnemyType == XQConsts.EnemiesTypes.darkknight)
                {
                    factor = 2.0f; 
                }
                else if (e.EnemyType == XQConsts.EnemiesTypes.skeleton_warrior && animationName == "Attack")
                {
                    // Only the skeleton warrior's attack is sped up, by the 1.5 tile-size value;
                    // its walk keeps a factor of 1 before the setting boost.
                    factor = LevelHelper.tileSizeUnits;
                }
            }
            else
            {   // Hero

                // Any character that is not an Enemy is cast to Hero, so the method expects either
                // an Enemy or a Hero.
                Hero hero = (Hero)character;
                if (hero.HeroType == XQConsts.HeroesTypes.amazon)
                {
                    if (String.IsNullOrEmpty(animationName) || animationName == "Walk")
                    {
                        factor = LevelHelper.tileSizeUnits;
                    }
                }
            }

            if (String.IsNullOrEmpty(animationName) || animationName == "Walk")
            {
                // Fast is checked first, so when both settings are on only the 1.4 boost applies.
                if (XQContext.Settings.IsMovementsFast)
                {
                    factor *= 1.4f;// this speed makes characters ARRIVING AT THE CENTER of the squares ;)
                }
                else if (XQContext.Settings.IsMovementsSuper)
                {
                    factor *= 1.8f;

                }
            }

            return factor;
        }

        /// <summary>
        /// Sets the pitch for step sounds. The flying step sound starts at half pitch; fast
        /// movement then multiplies by 1.25 and super by 1.5. The flying sound at super speed plays
        /// at 0.5 * 1.5 = 0.75.
        /// </summary>
        public static float GetCharStepsSfxPitch(String sfxName)
        {
            float factor = 1f;
            if (sfxName == "sfx-game-steps-fly1")
            {
                factor = 0.5f;
            }

            if (XQContext.Settings.IsMovementsFast)
            {
                factor *= 1.25f;
            }
            else if (XQContext.Settings.IsMovementsSuper)
            {
                factor *= LevelHelper.tileSizeUnits;
            }

            return factor;
        }

        /// <summary>
        /// Heroes map by type to a human step sound, and hero types not listed fall back to hum1.
        /// Any non-hero is cast to Enemy and uses its own SfxSteps when set, otherwise the generic
        /// monster sound.
        /// </summary>
        public static string GetCharStepsSfx(LevelCharacter character)
        {
            if (character is Hero)
            {
                Hero hero = (Hero)character;
                if (hero.HeroType == XQConsts.HeroesTypes.amazon)
                {
                    return "sfx-game-steps-hum1";
                }

                if (hero.HeroType == XQConsts.HeroesTypes.dwarf)
                {
                    return "sfx-game-steps-hum2";
                }

                if (hero.HeroType == XQConsts.HeroesTypes.wizard || hero.HeroType == XQConsts.HeroesTypes.warmage)
                {
                    return "sfx-game-steps-hum3";
                }

                if (hero.HeroType == XQConsts.HeroesTypes.evoker || hero.HeroType == XQConsts.HeroesTypes.druid)
                {
                    return "sfx-game-steps-hum6";
                }

                if (hero.HeroType == XQConsts.HeroesTypes.assassin || hero.HeroType == XQConsts.HeroesTypes.paladin)
                {
                    return "sfx-game-steps-hum4";
                }
            }
            else
            {
                Enemy enemy = (Enemy)character;
                if ((!string.IsNullOrEmpty(enemy.SfxSteps)))
                {
                    return enemy.SfxSteps;
                }
                else
                {
                    return "sfx-game-steps-monster1";
                }
            }

            return "sfx-game-steps-hum1";
        }

        /// <summary>
        /// Collapses every path tile name to "tile001" and every empty tile name to "tile_empty01";
        /// other names pass through unchanged. A null name throws.
        /// </summary>
        public static string GetTileVariation(string name)
        {
            if (name.StartsWith("tile00"))
            {
                name = "tile001";
            }
            else if (name.StartsWith("tile_empty"))
            {
                name = "tile_empty01";
            }

            return name;
        }

        /// <summary>
        /// Adds random suffixes to some wall and decoration names. For awall_h_05 and awall_h_06,
        /// rolls of 1–24 add _3 (24%), 25–59 add _2 (35%) and 60–100 add _1 (41%).
        /// </summary>
        public static string GetItemVariation(string name)
        {
            if (name.StartsWith("awall_h_05") || name.StartsWith("awall_h_06"))
            {
                int rnd = XQGameContext.Rnd.Next(1, 101);   // produces values in the [1,100] range 
                if (rnd < 25)
                {
                    name += "_3";
                }
                else if (rnd < 60)
                {
                    name += "_2";
                }
                else
                {
                    name += "_1";
                }
            }
            else if (name.StartsWith("decoration10"))
            {
                // Next(1,3) returns 1 or 2, so "decoration10" becomes "decoration10_1" or
                // "decoration10_2".
                name = name + "_" + XQGameContext.Rnd.Next(1,3);
            }
            else if (name.StartsWith("trap_block"))
            {
                // Blocking traps are drawn with the plain block asset, matching
                // GetItemTypeByAsset, which gives both names the block type.
                name = "block01";
            }

            return name;
        }
        
        /// <summary>
        /// Returns false for any item type and name.
        /// </summary>
        public static bool IsItemInCommonFolder(XQConsts.LevelItemTypes itemType, string itemName)
        {
            return false;
        }


    }

    
}
