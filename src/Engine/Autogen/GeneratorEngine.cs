/*
 * Builds a random dungeon level on a grid where even rows and columns hold floor cells and odd
 * ones are the separators that carry walls and doors, so a W×H tile spans 2W×2H grid entries and
 * is stored only in its top-left cell. AutoGenerateLevel grows a connected set of rooms and
 * corridors from one random seed room. It then runs a fixed pipeline on the shared MapItems grid:
 * shift the layout toward the top-left, wrap rooms in walls and corridor floor, add secret doors,
 * place heroes and the exit, populate rooms and corridors, and trim the grid. Each step reads what
 * earlier ones wrote (doors, hero rooms, the exit room), so the order of these calls matters. Room
 * templates and door items are built once in the constructor and reused by reference.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Engine.Autogen
{
    public class GeneratorEngine
    {
        /// <summary>
        /// Side of the anchor tile on which a new tile is attached, also used for secret-door
        /// sides; AutoGenerateLevel casts rnd.Next(4) to this type, so the member order is what the
        /// random roll maps onto.
        /// </summary>
        public enum Directions
        {
            Top,
            Bottom,
            Left,
            Right
        }

        /// <summary>
        /// Used only to pick the seed room's start position and, through COLS_COUNT, to cap
        /// consecutive failed placements; the grid size itself comes from options.MaxRow and
        /// options.MaxCol.
        /// </summary>
        public const int ROWS_COUNT = 30;
        public const int COLS_COUNT = 30;

        /// <summary>
        /// Index into the doors list built in LoadFeatures: DOOR_IDX_H picks door02 for doors in an
        /// even column, and DOOR_IDX_V, left at its default of 0, picks door01 for doors in an odd
        /// separator column.
        /// </summary>
        private int DOOR_IDX_H = 1;
        private int DOOR_IDX_V;

        /// <summary>
        /// Same scheme for secret doors, read by PlaceSecretDoor: index 3 (secretdoor02) for even
        /// columns and index 2 (secretdoor01) for odd columns.
        /// </summary>
        private int SECRET_DOOR_IDX_H = 3;
        private int SECRET_DOOR_IDX_V = 2;
        GeneratorOptions options;

        /// <summary>
        /// Catalogues of tile templates and door items; placements store these same EditorItem
        /// instances by reference, so changing one after placement changes it everywhere it appears
        /// on the map.
        /// </summary>
        List<EditorItem> rooms;
        List<EditorItem> doors;

        Random rnd;
        /// <summary>
        /// Level grid indexed [row][col], rebuilt on every AutoGenerateLevel call and cut down to
        /// its used extent by RemoveUnusedTiles at the end.
        /// </summary>
        public List<List<MapItem>> MapItems { get; set; }

        /// <summary>
        /// Placement records with grid coordinates; ShiftLevelTopLeft moves them by the same offset
        /// as the grid content so they stay in step with MapItems.
        /// </summary>
        public List<GeneratorItem> AddedTiles;
        public List<GeneratorItem> AddedDoors;
        public List<GeneratorItem> AddedItems;
        /// <summary>
        /// Top-left cells of the rooms that received heroes; the exit search and the room
        /// population skip these rooms, and List.Contains finds them through MapPoint.Equals.
        /// </summary>
        public List<MapPoint> HeroesPoints;
        
        /// <summary>
        /// Top-left cell of the room that received the exit; if no room qualifies the field keeps
        /// whatever value it had before.
        /// </summary>
        public MapPoint ExitPoint;

        /// <summary>
        /// Exclusive upper bounds that split the list returned by GetAllowedEnemies into bands;
        /// that call sets them as a side effect, so it has to run before any band range is read.
        /// </summary>
        int enemiesIdxMedium;
        int enemiesIdxGood;
        int enemiesIdxBest;
        int enemiesIdxTotal;

        /// <summary>
        /// The catalogue depends on options.CorridorsFactor, so that setting is fixed once the
        /// object is built; the single Random instance is shared by every later step.
        /// </summary>
        public GeneratorEngine(GeneratorOptions options)
        {
            this.options = options;
            rnd = new Random();
            LoadFeatures();
            
        }

        void LoadFeatures()
        {
            // Sizes are in floor cells with width given first, so "tile1_03" is 3 cells wide and 5
            // tall; this list holds 28 room templates.
            rooms = new List<EditorItem>();
            
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_01", 4, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_02", 4, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_03", 3, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_04", 4, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_05", 4, 5));

            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_01", 3, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_02", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_03", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_04", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_05", 4, 4));
            
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_01", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_02", 2, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_03", 2, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_04", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_05", 4, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_06", 3, 5));

            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_01", 4, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_02", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_03", 4, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_04", 3, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_05", 4, 4));
            
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile5_01", 6, 6));

            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_01", 5, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_02", 3, 2));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_03", 3, 2));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_04", 5, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_05", 3, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_06", 5, 4));

            // The same corridor template is added several times to weight the random pick: against
            // the 28 rooms, factor 1 gives 6 of 34 entries, factor 2 gives 12 of 40, and any other
            // value gives 2 of 30.
            int xcorridorsCount = 2;
            if (options.CorridorsFactor == 1)
            {
                xcorridorsCount = 6;
            }
            else if (options.CorridorsFactor == 2)
            {
                xcorridorsCount = 12;
            }
            for (int i = 0; i < xcorridorsCount; i++)
            {
                rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "xcorridor", 2, 2));
            }

            // Order matters here because the door index fields select from this list by position.
            doors = new List<EditorItem>();
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "door01", 1, 1));
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "door02", 1, 1));
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "secretdoor01", 1, 1));
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "secretdoor02", 1, 1));

        }

        /// <summary>
        /// Returns a new EditorItem on each call; dimensions are in floor cells, not grid entries.
        /// </summary>
        private EditorItem CreateEditorItem(EditorItem.EditorItemTypes itemType, string fileName, int wCols, int hRows)
        {
            EditorItem item = new EditorItem()
            {
                ItemType = itemType,
                Name = fileName,
                WCols = wCols,
                HRows = hRows
            };
            return item;
        }

        /// <summary>
        /// The loop that adds rooms is bounded by opts.RoomsCount, while the grid size and every
        /// later step read this.options instead.
        /// </summary>
        public void AutoGenerateLevel(GeneratorOptions opts)
        {
            AddedTiles = new List<GeneratorItem>();
            AddedDoors = new List<GeneratorItem>();
            AddedItems = new List<GeneratorItem>();
            this.HeroesPoints = new List<MapPoint>();
            MapItems = new List<List<MapItem>>(this.options.MaxRow);

            // Odd columns are flagged IsHSep and odd rows IsVSep, so an entry in both an odd row
            // and an odd column is a separator crossing; tiles are placed at entries with an even
            // row and column.
            for (int r = 0; r < this.options.MaxRow; r++)
            {
                List<MapItem> mapRow = new List<MapItem>();
                for (int c = 0; c < this.options.MaxCol; c++)
                {
                    mapRow.Add(new MapItem()
                    {
                        IsHSep = (c % 2 == 0) == false,
                        IsVSep = (r % 2 == 0) == false
                    });
                }
                MapItems.Add(mapRow);
            }

            int firstCol = 7;
            int firstRow = 7;

            // rnd.Next(7, 16) yields 7 to 15, so the seed room's top-left lands on an even row and
            // column between 14 and 30; this first tile is placed without any bounds check.
            int col = rnd.Next(firstCol, COLS_COUNT - firstCol * 2) * 2;
            int row = rnd.Next(firstRow, ROWS_COUNT - firstRow * 2) * 2;
            EditorItem selItem = null;

            // The seed is drawn until it is not a corridor, so the level starts from a room that
            // is actually written to the map.
            while (selItem == null || selItem.Name.StartsWith("xcor"))
            {
                selItem = rooms[rnd.Next(rooms.Count)];
            }
            AddedTiles.Add(AgCreateItem(selItem, row, col, true));
            // Grid entries kept free along each edge; a new tile must start after index 4 and end
            // before MaxRow - 4 or MaxCol - 4.
            int borderReserve = 4;

            // Stops once opts.RoomsCount rooms are added or after COLS_COUNT (30) failed picks in
            // a row; attemptsCount is reset on every successful placement, and corridors do not
            // count toward added.
            for (int added = 0, attemptsCount = 0; ((added < opts.RoomsCount) && (attemptsCount < COLS_COUNT)); attemptsCount++)
            {
                // Any tile placed so far can be the anchor, so the layout branches rather than
                // forming a single chain.
                GeneratorItem fromItem = AddedTiles[rnd.Next(AddedTiles.Count)];
                Directions d = (Directions)rnd.Next(4);
                selItem = rooms[rnd.Next(rooms.Count)];
                // When the anchor is a corridor for which HasCorridorConnection is true, the
                // template is re-rolled until it is a room.
                if (fromItem.item.Name.StartsWith("xcor") && fromItem.HasCorridorConnection())
                {
                    while (selItem.Name.StartsWith("xcor"))
                    {
                        selItem = rooms[rnd.Next(rooms.Count)];
                    }
                }

                bool allowToAdd = false;
                // Cell counts are doubled to get the span in grid entries, so a 4×3 room covers 8
                // columns and 6 rows.
                int newTileW = selItem.WCols * 2;
                int newTileH = selItem.HRows * 2;
                int doorRow = 0;
                int doorCol = 0;
                // Each branch puts the new tile flush against one side of the anchor, shifted
                // along that side by a random whole number of anchor cells, and puts the door on
                // the separator between them. Example: anchor at (20,20), 4×3, direction Bottom
                // gives row 20 + 6 = 26, column 20, 22, 24 or 26, and the door at row 25 in that
                // column.
                if (d == Directions.Top)
                {
                    row = fromItem.row - newTileH;
                    col = fromItem.col + rnd.Next(fromItem.w) * 2;
                    doorRow = fromItem.row - 1;
                    // The door's column (or, for Left and Right, its row) equals the new tile's
                    // own top-left column or row, so the door always touches the new tile's first
                    // cell as well as a cell of the anchor.
                    doorCol = col;
                }
                else if (d == Directions.Bottom)
                {
                    row = fromItem.row + fromItem.h * 2;
                    col = fromItem.col + rnd.Next(fromItem.w) * 2;
                    doorRow = row - 1;
                    doorCol = col;
                }
                else if (d == Directions.Left)
                {
                    row = fromItem.row + rnd.Next(fromItem.h) * 2;
                    col = fromItem.col - newTileW;
                    doorRow = row;
                    doorCol = fromItem.col - 1;
                }
                else if (d == Directions.Right)
                {
                    row = fromItem.row + rnd.Next(fromItem.h) * 2;
                    col = fromItem.col + fromItem.w * 2;
                    doorRow = row;
                    doorCol = col - 1;
                }

                // Strict comparisons keep at least 4 free entries on every side; a candidate
                // outside this range just counts as a failed attempt.
                if ((row > borderReserve) && (row + newTileH < this.options.MaxRow - borderReserve) && (col > borderReserve) && (col + newTileW < this.options.MaxCol - borderReserve))
                {
                    allowToAdd = true;
                    foreach (GeneratorItem gi in AddedTiles)
                    {
                        // Rectangle-overlap test in grid entries against every tile placed so far,
                        // corridors included; tiles may touch edge to edge but not share an entry.
                        // Example: an existing 8×6 span at (20,20) and a candidate at row 26 do
                        // not overlap, because 26 < 20 + 6 is false.
                        if (row < gi.row + (gi.h * 2) && row + newTileH > gi.row && col < gi.col + gi.w * 2 && col + newTileW > gi.col)
                        {
                            allowToAdd = false;
                            break;
                        }
                    }

                    if (allowToAdd)
                    {
                        bool isCorridor = false;
                        if (selItem.Name.StartsWith("xcor"))
                        {
                            isCorridor = true;
                        }
                        // Corridors are created with addToMap false, so they exist only in
                        // AddedTiles for overlap checks and links and nothing is written to
                        // MapItems for them here.
                        GeneratorItem currentItem = AgCreateItem(selItem, row, col, !isCorridor);
                        // Links are kept on both tiles: the new tile records the rolled direction
                        // with the anchor as target, and the anchor records the opposite direction
                        // with the new tile.
                        currentItem.Connections.Add(new GenConnection() { Direction = d, Item = fromItem });
                        fromItem.Connections.Add(new GenConnection() { Direction = GetOpposite(d), Item = currentItem });
                        AddedTiles.Add(currentItem);

                        // A door is added unless both the anchor and the new tile are corridors.
                        if (fromItem.item.Name.StartsWith("xcor") == false || selItem.Name.StartsWith("xcor") == false)
                        {
                            AddedDoors.Add(AgCreateDoor(doorRow, doorCol));
                        }
                        if (selItem.Name.StartsWith("xcor") == false)
                        {
                            added++;
                        }
                        attemptsCount = 0;
                    }
                }
            }

            // Order matters: walls and corridor floor must exist before secret doors look for
            // neighbours, heroes and the exit must be placed before PlaceEnemiesAndItems skips
            // their rooms, and trimming must come last.
            ShiftLevelTopLeft();
            AutoFit();
            
            PlaceSecretDoors();
            PlaceEntranceAndExit();
            PlaceEnemiesAndItems();
            RemoveUnusedTiles();
        }

        /// <summary>
        /// Scans for room top-left cells; a room with at most one door gets, with odds of 61 in 101
        /// (rnd.Next(101) returns 0 to 100), a secret door on a side that has no door yet and faces
        /// an occupied cell.
        /// </summary>
        private void PlaceSecretDoors()
        {
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    if ((this.MapItems[r][c].Tile != null) && (this.MapItems[r][c].Tile.Name.StartsWith("tile00") == false) && (this.MapItems[r][c].Tile.Name.StartsWith("tile_empty") == false))
                    {
                        // Per-side door counts in top, bottom, left, right order; secret doors
                        // placed earlier in this scan count too, so a neighbour that already
                        // received one can keep this room from getting another.
                        int[] existingDoors = GetCountDoorsAround(r, c, this.MapItems[r][c].Tile.WCols, this.MapItems[r][c].Tile.HRows);
                        if (existingDoors[0] + existingDoors[1] + existingDoors[2] + existingDoors[3] <= 1)
                        {
                            int rndInt = rnd.Next(101);
                            if (rndInt <= 60)
                            {
                                List<Directions> allowedDirections = new List<Directions>();
                                // Each side is probed at a single cell just outside the room's
                                // top-left row or column; PlaceSecretDoor then checks every cell
                                // along the chosen side.
                                if ((existingDoors[0] == 0) && (!IsTileEmptyOrOutOfBounds(r - 2, c))) allowedDirections.Add(Directions.Top);
                                if ((existingDoors[1] == 0) && (!IsTileEmptyOrOutOfBounds(r + (this.MapItems[r][c].Tile.HRows * 2), c))) allowedDirections.Add(Directions.Bottom);
                                if ((existingDoors[2] == 0) && (!IsTileEmptyOrOutOfBounds(r, c - 2))) allowedDirections.Add(Directions.Left);
                                if ((existingDoors[3] == 0) && (!IsTileEmptyOrOutOfBounds(r, c + (this.MapItems[r][c].Tile.WCols * 2)))) allowedDirections.Add(Directions.Right);
                                if (allowedDirections.Count > 0)
                                {
                                    Directions dir = allowedDirections[rnd.Next(allowedDirections.Count)];
                                    PlaceSecretDoor(this.MapItems[r][c].Tile, r, c, dir);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every separator along the chosen side whose outer neighbour cell holds a tile
        /// and picks one at random. Example: Top of a 3-wide room at (10,12) checks cells (8,12),
        /// (8,14) and (8,16) and would put the door in row 9.
        /// </summary>
        private void PlaceSecretDoor(EditorItem tile, int tileRow, int tileCol, Directions dir)
        {
            List<int[]> allowedPositions = new List<int[]>();
            if (dir == Directions.Top)
            {
                int r = tileRow - 2;
                // Only the low-index bound needs a guard here, since IsTileEmptyOrOutOfBounds also
                // rejects indices past the end of the grid.
                if (r >= 0)
                {
                    for (int c = tileCol; c < tileCol + tile.WCols * 2; c += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(r, c))
                        {
                            allowedPositions.Add(new int[] { r + 1, c });
                        }
                    }
                }
            }
            else if (dir == Directions.Bottom)
            {
                int r = tileRow + tile.HRows * 2;
                if (r < this.MapItems.Count)
                {
                    for (int c = tileCol; c < tileCol + tile.WCols * 2; c += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(r, c))
                        {
                            allowedPositions.Add(new int[] { r - 1, c });
                        }
                    }
                }
            }
            else if (dir == Directions.Left)
            {
                int c = tileCol - 2;
                if (c >= 0)
                {
                    for (int r = tileRow; r < tileRow + tile.HRows * 2; r += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(r, c))
                        {
                            allowedPositions.Add(new int[] { r, c + 1 });
                        }
                    }
                }
            }
            else if (dir == Directions.Right)
            {
                int c = tileCol + tile.WCols * 2;
                if (c < this.MapItems[tileRow].Count)
                {
                    for (int r = tileRow; r < tileRow + tile.HRows * 2; r += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(r, c))
                        {
                            allowedPositions.Add(new int[] { r, c - 1 });
                        }
                    }
                }
            }

            if (allowedPositions.Count > 0)
            {
                int[] placeXY = allowedPositions[rnd.Next(allowedPositions.Count)];
                // An odd column means the door stands between a left and a right cell; the
                // assignment replaces whatever item is on that separator, including a wall put
                // there by AutoFit.
                bool isVertical = (placeXY[1] % 2 == 0) == false;
                EditorItem door = null;
                if (isVertical)
                {
                    door = doors[SECRET_DOOR_IDX_V];
                }
                else
                {
                    door = doors[SECRET_DOOR_IDX_H];
                }
                MapItems[placeXY[0]][placeXY[1]].Item = door;
            }

        }

        /// <summary>
        /// A room keeps its tile only in its top-left cell, so the other cells it covers read as
        /// empty here, as do tile_empty fillers and indices outside the grid.
        /// </summary>
        private bool IsTileEmptyOrOutOfBounds(int row, int col)
        {
            if (row < 0 || row >= this.MapItems.Count || col < 0 || col >= this.MapItems[row].Count)
            {
                return true;
            }

            if ((this.MapItems[row][col].Tile == null) || (this.MapItems[row][col].Tile.Name.StartsWith("tile_empty")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills each room except hero and exit rooms with enemies, chests, traps and furniture
        /// scaled by room size and difficulty, then scatters enemies, chests and traps on corridor
        /// cells. GetAllowedEnemies has to run first because it sets the band bounds used below.
        /// </summary>
        private void PlaceEnemiesAndItems()
        {
            int roomsCount = 0;
            int startEnemyIdx = 0;
            int endEnemyIdx = 0;
            List<EditorItem> allEnemies = this.GetAllowedEnemies();

            bool bossAdded = false;
                                    
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    // Only room top-left cells pass: corridor floor and fillers are skipped, and
                    // hero and exit rooms are matched through MapPoint.Equals.
                    if ((this.MapItems[r][c].Tile != null) && (this.MapItems[r][c].Tile.Name.StartsWith("tile00") == false) && (this.MapItems[r][c].Tile.Name.StartsWith("tile_empty") == false) && (!this.HeroesPoints.Contains(new MapPoint(r, c))) && !(new MapPoint(r, c).Equals(this.ExitPoint)))
                    {
                        // The size tiers test the smaller side: any side under 3 cells, under 4,
                        // under 5, or larger. A 4×4 room therefore falls in the third tier and a
                        // 6×6 room in the last; each tier sets enemy, chest and trap ranges and
                        // the kind of furniture.
                        bool bossRoom = false;
                        int minEnemies = 0;
                        int maxEnemies = 0;
                        int minItems = 0;
                        int maxItems = 1;
                        int minDmg = 0;
                        int maxDmg = 0;
                        bool furnitureSmallAdded = false;
                        bool furnitureBigAdded = false;

                        // desired counts of enemies
                        if ((this.MapItems[r][c].Tile.WCols < 3) || (this.MapItems[r][c].Tile.HRows < 3))
                        {
                            if (this.options.DifficultyLevel < 1)
                            {
                                maxEnemies = 1;
                            }
                            else
                            {
                                maxEnemies = 2;
                            }

                            maxDmg = 1;
                            // rnd.Next(0, 100) returns 0 to 99, so the smallest rooms get small
                            // furniture with odds of 41 in 100.
                            furnitureSmallAdded = rnd.Next(0, 100) <= 40;
                        }
                        else if ((this.MapItems[r][c].Tile.WCols < 4) || (this.MapItems[r][c].Tile.HRows < 4))
                        {
                            if (this.options.DifficultyLevel < 1)
                            {
                                maxEnemies = 2;
                            }
                            else if (this.options.DifficultyLevel < 2)
                            {
                                maxEnemies = 2;
                            }
                            else
                            {
                                minEnemies = 1;
                                maxEnemies = 3;
                            }
                            maxDmg = 1;
                            furnitureSmallAdded = true;
                        }
                        else if ((this.MapItems[r][c].Tile.WCols < 5) || (this.MapItems[r][c].Tile.HRows < 5))
                        {
                            if (this.options.DifficultyLevel < 2)
                            {
                                minEnemies = 1;
                                maxEnemies = 3;
                            }
                            else
                            {
                                minEnemies = 2;
                                maxEnemies = 4;
                            }
                            minItems = 1;
                            maxDmg = 2;
                            furnitureBigAdded = true;
                        }
                        else
                        {
                            if (this.options.DifficultyLevel < 1)
                            {
                                minEnemies = 2;
                                maxEnemies = 4;
                            }
                            else if (this.options.DifficultyLevel < 2)
                            {
                                minEnemies = 2;
                                maxEnemies = 5;
                            }
                            else
                            {
                                minEnemies = 3;
                                maxEnemies = 6;
                            }
                            minItems = 1;
                            maxDmg = 2;
                            furnitureBigAdded = true;
                        }
                        // The upper bound is inclusive because of the +1; a 4×4 room at difficulty
                        // 0 gets 1 to 3 enemies.
                        int desiredEnemies = rnd.Next(minEnemies, maxEnemies + 1);

                        //decide enemies indexes by room
                        startEnemyIdx = 0;
                        endEnemyIdx = 0;
                        // Rooms are banded by how many have been filled so far in row-major scan
                        // order, against quarters of options.RoomsCount with integer division.
                        // Example: RoomsCount 10 gives a quarter of 2, so rooms 0-1, 2-3, 4-5 and
                        // 6 onward fall in the four bands; with RoomsCount under 4 every room
                        // lands in the last band.
                        if (roomsCount < this.options.RoomsCount / 4)
                        {
                            //from 0 to 1/4
                            if (this.options.DifficultyLevel < 1)
                            {
                                startEnemyIdx = 0;
                                endEnemyIdx = enemiesIdxMedium;
                            }
                            else if (this.options.DifficultyLevel < 2)
                            {
                                startEnemyIdx = 0;
                                endEnemyIdx = enemiesIdxMedium;
                            }
                            else
                            {
                                startEnemyIdx = 0;
                                endEnemyIdx = enemiesIdxGood;
                            }

                        }
                        else if (roomsCount < (this.options.RoomsCount / 4) * 2)
                        {
                            //from 1/4 to 2/4
                            if (this.options.DifficultyLevel < 1)
                            {
                                startEnemyIdx = 0;
                                endEnemyIdx = enemiesIdxMedium;
                            }
                            else if (this.options.DifficultyLevel < 2)
                            {
                                startEnemyIdx = 0;
                                endEnemyIdx = enemiesIdxGood;
                            }
                            else
                            {
                                startEnemyIdx = 1;
                                endEnemyIdx = enemiesIdxBest;

                            }
                        }
                        else if (roomsCount < (this.options.RoomsCount / 4) * 3)
                        {
                            //from 2/4 to 3/4
                            if (this.options.DifficultyLevel < 1)
                            {
                                startEnemyIdx = 0;
                                endEnemyIdx = enemiesIdxGood;
                            }
                            else if (this.options.DifficultyLevel < 2)
                            {
                                startEnemyIdx = enemiesIdxMedium;
                                endEnemyIdx = enemiesIdxBest;
                            }
                            else
                            {
                                startEnemyIdx = enemiesIdxGood;
                                endEnemyIdx = enemiesIdxTotal;

                            }
                        }
                        else
                        {
                            //   > 3/4
                            if (this.options.DifficultyLevel < 1)
                            {
                                startEnemyIdx = enemiesIdxMedium;
                                endEnemyIdx = enemiesIdxBest;
                            }
                            else if (this.options.DifficultyLevel < 2)
                            {
                                startEnemyIdx = enemiesIdxGood;
                                endEnemyIdx = enemiesIdxTotal;
                            }
                            else
                            {
                                startEnemyIdx = enemiesIdxGood;
                                endEnemyIdx = enemiesIdxTotal;
                            }
                            // Rooms in the last band get at least one chest and are candidates for
                            // the boss.
                            minItems = 1;
                            // boss
                            if (!bossAdded && !string.IsNullOrEmpty(this.options.BossEnemyType))
                            {
                                // bossAdded is set only after a successful placement, so the boss
                                // is offered to each following last-band room until one takes it.
                                bossRoom = true;
                            }
                        }

                        if (bossRoom)
                        {
                            //miniboss
                            EditorItem bossType = this.CreateEditorItem(EditorItem.EditorItemTypes.Character, this.options.BossEnemyType, 1, 1);
                            // The boss is a 1×1 character of the configured type placed at a
                            // random free cell; passing options as bossOptions copies name, prize
                            // and dice onto that cell.
                            if (this.PlaceItemInRoom(this.MapItems[r][c].Tile, bossType, r, c, false, false, this.options))
                            {
                                bossAdded = true;
                            }
                        }

                        // Narrows an empty or inverted range to its top index so rnd.Next always
                        // has one choice. Example: with a single allowed enemy type every
                        // threshold is 1, so a range from 1 to 1 becomes 0 to 1 and picks index 0.
                        if (startEnemyIdx >= endEnemyIdx)
                        {
                            startEnemyIdx = endEnemyIdx - 1;
                        }

                        // place enemies
                        for (int e = 0; e < desiredEnemies; e++)
                        {
                            // The end index is exclusive; with the default thresholds the range 0
                            // to enemiesIdxMedium covers indices 0 to 3.
                            int enemyIdx = rnd.Next(startEnemyIdx, endEnemyIdx);
                            EditorItem enemy = allEnemies[enemyIdx];

                            // A failed placement is ignored, so a crowded room can end up with
                            // fewer enemies than desired.
                            PlaceItemInRoom(this.MapItems[r][c].Tile, enemy, r, c);
                        }

                        // place items
                        int itemsCount = rnd.Next(minItems, maxItems + 1);
                        // Chests go into a random corner; rnd.Next(1, 5) returns 1 to 4, giving
                        // chest01 to chest04. The tiers give 0 to 1 chests, or exactly 1 where
                        // minItems is 1.
                        for (int ic = 0; ic < itemsCount; ic++)
                        {
                            EditorItem item = CreateEditorItem(EditorItem.EditorItemTypes.Item, "chest" + rnd.Next(1, 5).ToString("00"), 1, 1);

                            PlaceItemInRoom(this.MapItems[r][c].Tile, item, r, c, true, false);
                        }

                        //dmg traps
                        if (maxDmg > 0)
                        {
                            // minDmg stays 0, so a room gets between 0 and maxDmg traps.
                            int dmgCount = rnd.Next(minDmg, maxDmg + 1);
                            for (int j = 0; j < dmgCount; j++)
                            {
                                EditorItem item = CreateEditorItem(EditorItem.EditorItemTypes.Item, "trap_dmg", 1, 1);
                                PlaceItemInRoom(this.MapItems[r][c].Tile, item, r, c);
                            }

                        }

                        //furniture
                        if (furnitureSmallAdded || furnitureBigAdded)
                        {
                            // Up to ten random pieces are tried along the walls and the loop stops
                            // at the first that fits; rooms flagged for big furniture also draw
                            // from the two larger decorations.
                            for (int i2 = 0; i2 < 10; i2++)
                            {
                                List<string> furniture = GetAutogenFurniture(furnitureBigAdded);
                                string furnitureName = furniture[rnd.Next(furniture.Count)];
                                int[] furnitureSize = GetItemSizeByName(furnitureName);
                                EditorItem item = CreateEditorItem(EditorItem.EditorItemTypes.Item, furnitureName, furnitureSize[0], furnitureSize[1]);
                                if (PlaceItemInRoom(this.MapItems[r][c].Tile, item, r, c, false, true))
                                {
                                    break;
                                }
                            }

                        }

                        // Only rooms that reached this point are counted, so hero and exit rooms
                        // do not advance the bands.
                        roomsCount++;
                    }
                }
            }

            //common items
            //corridors
            int randomRooms = rnd.Next(roomsCount / 2, roomsCount);

            //enemies
            {
                // The corridor enemy count drawn above runs from half the filled rooms up to one
                // less than their number, e.g. 10 rooms give 5 to 9 points; here the band follows
                // difficulty only, not room progress.
                List<MapPoint> points = GetRandomEmptyCorridorsPoints(randomRooms);
                if (this.options.DifficultyLevel < 1)
                {
                    startEnemyIdx = 0;
                    endEnemyIdx = enemiesIdxMedium;
                }
                else if (this.options.DifficultyLevel < 2)
                {
                    startEnemyIdx = 0;
                    endEnemyIdx = enemiesIdxGood;
                }
                else
                {
                    startEnemyIdx = 0;
                    endEnemyIdx = enemiesIdxBest;
                }

                foreach (MapPoint point in points)
                {
                    int enemyIdx = rnd.Next(startEnemyIdx, endEnemyIdx);
                    EditorItem enemy = allEnemies[enemyIdx];
                    PlaceItemInRoom(this.MapItems[point.Row][point.Col].Tile, enemy, point.Row, point.Col);
                }
            }

            //items
            {
                // Chests take 20% to just under 50% of the room count after truncation, e.g. 10
                // rooms give rnd.Next(2, 5), that is 2 to 4.
                randomRooms = rnd.Next((int)(roomsCount * 0.2), (int)(roomsCount * 0.5));
                // Each call rescans the corridors, so cells that just received an enemy hold an
                // item and are not offered again.
                List<MapPoint> points = GetRandomEmptyCorridorsPoints(randomRooms);
                foreach (MapPoint point in points)
                {
                    EditorItem item = CreateEditorItem(EditorItem.EditorItemTypes.Item, "chest" + rnd.Next(1, 5).ToString("00"), 1, 1);

                    PlaceItemInRoom(this.MapItems[point.Row][point.Col].Tile, item, point.Row, point.Col);
                }
            }

            //traps
            {
                // Traps take 20% of the room count up to one less than the count, e.g. 10 rooms
                // give 2 to 9.
                randomRooms = rnd.Next((int)(roomsCount * 0.2), roomsCount);
                List<MapPoint> points = GetRandomEmptyCorridorsPoints(randomRooms);
                foreach (MapPoint point in points)
                {
                    EditorItem item = CreateEditorItem(EditorItem.EditorItemTypes.Item, "trap_dmg", 1, 1);
                    PlaceItemInRoom(this.MapItems[point.Row][point.Col].Tile, item, point.Row, point.Col);
                }
            }
        }

        /// <summary>
        /// Candidates are corridor floor cells with no item and no door on any of their four
        /// separators. Each slot re-rolls up to ten times to avoid a duplicate and is dropped after
        /// that, so the result can hold fewer than count points.
        /// </summary>
        List<MapPoint> GetRandomEmptyCorridorsPoints(int count)
        {
            List<MapPoint> emptyCorridors = new List<MapPoint>();
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    if ((this.MapItems[r][c].Tile != null) && this.MapItems[r][c].Tile.Name.StartsWith("tile00") && (this.MapItems[r][c].Item == null) && (HasDoorsAround(r, c, 1, 1) == false))
                    {
                        emptyCorridors.Add(new MapPoint(r, c));
                    }
                }
            }

            List<MapPoint> resultPoints = new List<MapPoint>();

            for (int i = 0; i < count; i++)
            {
                int rndAttempts = 0;
                // Duplicates are detected with List.Contains, which relies on MapPoint.Equals
                // comparing row and column.
                MapPoint mp = emptyCorridors[rnd.Next(0, emptyCorridors.Count)];
                while ((rndAttempts < 10) && resultPoints.Contains(mp))
                {
                    mp = emptyCorridors[rnd.Next(0, emptyCorridors.Count)];
                    rndAttempts++;
                }
                if (rndAttempts < 10)
                {
                    resultPoints.Add(mp);
                }
            }
            return resultPoints;
        }

        /// <summary>
        /// Random-cell mode with no boss data.
        /// </summary>
        private bool PlaceItemInRoom(EditorItem room, EditorItem enemy, int row, int col)
        {
            return this.PlaceItemInRoom(room, enemy, row, col, false, false);
        }

        /// <summary>
        /// No boss data is attached.
        /// </summary>
        private bool PlaceItemInRoom(EditorItem room, EditorItem enemy, int row, int col, bool isCornerOnly, bool isAlongWall)
        {
            return this.PlaceItemInRoom(room, enemy, row, col, isCornerOnly, isAlongWall, null);
        }

        /// <summary>
        /// Tries up to 20 positions for the item's top-left cell in corner, along-wall or random
        /// mode and takes the first whose footprint holds no items and borders no door; only the
        /// top-left cell receives the item. Returns false when every attempt fails or along-wall
        /// mode cannot fit the item.
        /// </summary>
        private bool PlaceItemInRoom(EditorItem room, EditorItem item, int row, int col, bool isCornerOnly, bool isAlongWall, GeneratorOptions bossOptions)
        {
            int attempts = 0;
            int itemW = item.WCols;
            int itemH = item.HRows;
            while (attempts < 20)
            {
                int enemyRow = 0;
                int enemyCol = 0;
                // Corner mode lines the item's far edge up with the room's far edge. Example: a
                // 4-wide room at column 10 and a 1-wide item give 10 - 0 + 6 = 16, the room's last
                // cell column.
                if (isCornerOnly)
                {
                    int corner = rnd.Next(4);
                    if (corner == 0)
                    {
                        enemyRow = row;
                        enemyCol = col;
                    }
                    else if (corner == 1)
                    {
                        enemyRow = row;
                        enemyCol = col - (itemW - 1) * 2 + (room.WCols - 1) * 2;
                    }
                    else if (corner == 2)
                    {
                        enemyCol = col;
                        enemyRow = row - (itemH - 1) * 2 + (room.HRows - 1) * 2;
                    }
                    else
                    {
                        enemyRow = row - (itemH - 1) * 2 + (room.HRows - 1) * 2;
                        enemyCol = col - (itemW - 1) * 2 + (room.WCols - 1) * 2;
                    }
                }
                else if (isAlongWall)
                {
                    // Along-wall mode gives up at once if the item is larger than the room on
                    // either axis, or if the room is at most one cell larger on both axes.
                    if ((itemH <= room.HRows && itemW <= room.WCols) == false)
                    {
                        break;
                    }
                    if (((room.HRows - itemH) <= 1) && ((room.WCols - itemW) <= 1))
                    {
                        break;
                    }
                    int wall = 0;
                    // Wider items go on the top or bottom wall, taller ones on the left or right
                    // wall, square ones on any of the four.
                    if (itemW > itemH)
                    {
                        wall = rnd.Next(2);
                    }
                    else if (itemH > itemW)
                    {
                        wall = rnd.Next(2, 4);
                    }
                    else
                    {
                        wall = rnd.Next(4);
                    }
                    if (wall == 0 || wall == 1)
                    {
                        if (wall == 0)
                        {
                            enemyRow = row;
                        }
                        else
                        {
                            enemyRow = row - (itemH - 1) * 2 + (room.HRows - 1) * 2;
                        }
                        // The upper bound is the last start column that keeps the item inside the
                        // room, and an odd draw is moved down onto a cell column. Example: a
                        // 3-wide item in a 4-wide room at column 10 draws from 10 to 12, and 11
                        // becomes 10.
                        enemyCol = rnd.Next(col, col - (itemW - 1) * 2 + (room.WCols - 1) * 2 + 1);
                        if (enemyCol%2 != 0)
                        {
                            enemyCol--;
                        }
                    }
                    else
                    {
                        if (wall == 2)
                        {
                            enemyCol = col;
                        }
                        else
                        {
                            enemyCol = col - (itemW - 1) * 2 + (room.WCols - 1) * 2;
                        }
                        enemyRow = rnd.Next(row, row - (itemH - 1) * 2 + (room.HRows - 1) * 2 + 1);
                        if (enemyRow%2 != 0)
                        {
                            enemyRow--;
                        }
                    }
                }
                else
                {
                    // Random mode ignores the item's size; every caller here uses it with 1×1
                    // items.
                    enemyRow = row + rnd.Next(room.HRows) * 2;
                    enemyCol = col + rnd.Next(room.WCols) * 2;
                }
                
                // IsEmptySpot checks every entry of the footprint, separators included, so any
                // wall or item inside the span blocks the spot.
                if (IsEmptySpot(enemyRow, enemyCol, itemW, itemH) && !HasDoorsAround(enemyRow, enemyCol, itemW, itemH))
                {
                    this.MapItems[enemyRow][enemyCol].Item = item;
                    if (bossOptions != null)
                    {
                        this.MapItems[enemyRow][enemyCol].SpecialCharName = bossOptions.BossName;
                        this.MapItems[enemyRow][enemyCol].IsSpecial = true;
                        this.MapItems[enemyRow][enemyCol].PrizeGold = bossOptions.BossPrizeGold;
                        this.MapItems[enemyRow][enemyCol].PrizeCardId = bossOptions.BossPrizeCard;
                        this.MapItems[enemyRow][enemyCol].CustomAttackDice = bossOptions.BossAttackDices == null ? 0 : (int)bossOptions.BossAttackDices;
                        this.MapItems[enemyRow][enemyCol].CustomDefenseDice = bossOptions.BossDefenseDices == null ? 0 : (int)bossOptions.BossDefenseDices;
                    }
                    return true;
                }
                // A 1×1 room has only one possible spot, so retrying cannot help.
                if ((room.HRows == 1) && (room.WCols == 1))
                    break;
                attempts++;
            }
            return false;
        }
        /// <summary>
        /// No bounds checks are made, so callers must pass a footprint that lies inside the grid.
        /// Example: a 2×2 item at (10,10) checks rows and columns 10 through 12.
        /// </summary>
        private bool IsEmptySpot(int row, int col, int wCols, int hRows)
        {

            for (int iRow = row; iRow <= row + (hRows - 1) * 2; iRow++)
            {
                for (int iCol = col; iCol <= col + (wCols - 1) * 2; iCol++)
                {
                    if (this.MapItems[iRow][iCol].Item != null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This order defines the enemy bands: later rooms and higher difficulty draw from higher
        /// indices. There are 16 types, so the default thresholds 4, 7 and 12 cut them into four
        /// groups.
        /// </summary>
        public static List<string> GetSortedEnemyTypes()
        {
            List<string> enemyTypes = new List<string>();
            enemyTypes.Add(XQConsts.EnemiesTypes.goblin_warrior.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.goblin_archer.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.skeleton_warrior.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.orc_warrior.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.orc_archer.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.deadwarrior.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.troll_warrior.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.troll_wizard.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.ifrit.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.helldog.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.darkknight.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.ogre.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.skeleton_wizard.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.cyclops.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.chaos_lord.ToString());
            enemyTypes.Add(XQConsts.EnemiesTypes.daemon.ToString());
            return enemyTypes;
        }

        /// <summary>
        /// With no filter all 16 types are used with fixed thresholds 4, 7 and 12; with a filter,
        /// the kept types stay in the sorted order and the thresholds are derived from how many
        /// remain.
        /// </summary>
        List<EditorItem> GetAllowedEnemies()
        {
            List<EditorItem> allowedEnemies = new List<EditorItem>();
            List<string> enemyTypes = GetSortedEnemyTypes();
            if (this.options.AllowedEnemiesTypes == null || this.options.AllowedEnemiesTypes.Count == 0)
            {
                foreach (string enemyType in enemyTypes)
                {
                    allowedEnemies.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, enemyType, 1, 1));
                }

                enemiesIdxMedium = 4;
                enemiesIdxGood = 7;
                enemiesIdxBest = 12;
                enemiesIdxTotal = allowedEnemies.Count;
            }
            else
            {
                foreach (string enemyType in enemyTypes)
                {
                    if (this.options.AllowedEnemiesTypes.Contains(enemyType))
                    {
                        allowedEnemies.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, enemyType, 1, 1));
                    }
                }
                // Adds the missing fraction up to the next whole number and truncates, which gives
                // the integer part plus one; 6 allowed types give 2 and 4, and even a product of 0
                // gives 1.
                enemiesIdxMedium = (int)((allowedEnemies.Count * 0.33d) + (1 - ((allowedEnemies.Count * 0.33d) % 1)));
                enemiesIdxGood = (int)((allowedEnemies.Count * 0.66d) + (1 - ((allowedEnemies.Count * 0.66d) % 1)));
                enemiesIdxBest = allowedEnemies.Count;
                enemiesIdxTotal = allowedEnemies.Count;
                if (enemiesIdxMedium==0)
                {
                    enemiesIdxMedium = 1;
                }
                if (enemiesIdxGood==0)
                {
                    enemiesIdxGood = 1;
                }
            }

            return allowedEnemies;
        }

        /// <summary>
        /// Places the hero start markers, then the exit, then walls around the exit. Heroes take
        /// rooms found scanning from the top-left and the exit takes a room found scanning from the
        /// bottom-right.
        /// </summary>
        private void PlaceEntranceAndExit()
        {
            bool isDone = false;
            List<EditorItem> heroes = new List<EditorItem>();
            heroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start01", 1, 1));
            heroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start02", 1, 1));
            heroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start03", 1, 1));
            heroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start04", 1, 1));

            // Each pass puts one group of heroes in the first qualifying room and restarts the
            // scan; a pass that places nothing ends the loop and leaves the remaining heroes
            // unplaced.
            while (heroes.Count > 0)
            {
                bool anyPlaced = false;
                isDone = false;
                for (int r = 0; r < this.MapItems.Count; r++)
                {
                    for (int c = 0; c < this.MapItems[r].Count; c++)
                    {
                        // Taken together, a room needs 3 to 5 cells on both sides, or 2 to 5 when
                        // SeparateHeroes2 or SeparateHeroes4 is set, and must not already hold
                        // heroes.
                        if ((this.MapItems[r][c].Tile != null) && (this.MapItems[r][c].Tile.Name.StartsWith("tile00") == false) && (this.MapItems[r][c].Tile.Name.StartsWith("tile_empty") == false) && (((this.MapItems[r][c].Tile.WCols > 2) && (this.MapItems[r][c].Tile.HRows > 2)) || (((this.options.SeparateHeroes4 || this.options.SeparateHeroes2)) && (((this.MapItems[r][c].Tile.WCols > 2) && (this.MapItems[r][c].Tile.HRows > 1)))) || (((this.options.SeparateHeroes4 || this.options.SeparateHeroes2)) && (((this.MapItems[r][c].Tile.WCols > 1) && (this.MapItems[r][c].Tile.HRows > 2)))) || (((this.options.SeparateHeroes4 || this.options.SeparateHeroes2)) && (((this.MapItems[r][c].Tile.WCols > 1) && (this.MapItems[r][c].Tile.HRows > 1))))) && (this.MapItems[r][c].Tile.WCols < 6) && (this.MapItems[r][c].Tile.HRows < 6) && ((this.HeroesPoints.Contains(new MapPoint(r, c))) == false))
                        {
                            EditorItem room = this.MapItems[r][c].Tile;
                            // Heroes per room: 4 by default, 2 with SeparateHeroes2 (which takes
                            // precedence if both are set), 1 with SeparateHeroes4, so one, two or
                            // four rooms are used.
                            int pcsPerRooms = 4;
                            if (this.options.SeparateHeroes2)
                            {
                                pcsPerRooms = 2;
                            }
                            else if (this.options.SeparateHeroes4)
                            {
                                pcsPerRooms = 1;
                            }
                            if (PlaceHeroesInRoom(room, heroes, pcsPerRooms, r, c))
                            {
                                //remove heroes from list
                                for (int j = pcsPerRooms - 1; j >= 0; j--)
                                {
                                    // Removing from the highest index down keeps the remaining
                                    // indices valid; the group just placed is always the first
                                    // pcsPerRooms entries.
                                    heroes.RemoveAt(j);
                                }
                                anyPlaced = true;
                                this.HeroesPoints.Add(new MapPoint(r, c));
                                isDone = true;
                                break;
                            }
                        }
                    }
                    if (isDone)
                        break;
                }
                if (!anyPlaced)
                {
                    break;
                }
            }

            isDone = false;
            for (int r = this.MapItems.Count - 1; r >= 0; r--)
            {
                for (int c = this.MapItems[r].Count - 1; c >= 0; c--)
                {
                    // The exit room must be 3 to 5 cells on both sides and free of heroes; the
                    // reverse scan meets candidates from the bottom-right first.
                    if ((this.MapItems[r][c].Tile != null) && (this.MapItems[r][c].Tile.Name.StartsWith("tile00") == false) && (this.MapItems[r][c].Tile.Name.StartsWith("tile_empty") == false) && (this.MapItems[r][c].Tile.WCols > 2) && (this.MapItems[r][c].Tile.HRows > 2) && (this.MapItems[r][c].Tile.WCols < 6) && (this.MapItems[r][c].Tile.HRows < 6) && ((this.HeroesPoints.Contains(new MapPoint(r, c))) == false))
                    {
                        EditorItem room = this.MapItems[r][c].Tile;
                        EditorItem exit = CreateEditorItem(EditorItem.EditorItemTypes.Item, "exit01", 2, 2);
                        if (PlaceExitInRoom(room, exit, r, c))
                        {
                            this.ExitPoint = new MapPoint(r, c);
                            isDone = true;
                            break;
                        }
                    }
                }

                if (isDone)
                    break;
            }

            // Runs after the exit is placed because it finds the exit by scanning items for its
            // name.
            FixExitWalls();
            
        }

        /// <summary>
        /// Always returns true, so the first qualifying room is used. Heroes fill the room's
        /// top-left 2×2 cells as needed, overwriting any item there; the four-hero layout puts
        /// start03 and start04 on the top row and start01 and start02 below, and the room filter
        /// guarantees the columns and rows used exist.
        /// </summary>
        private bool PlaceHeroesInRoom(EditorItem room, List<EditorItem> heroes, int heroesPerRooms, int row, int col)
        {
            if (heroesPerRooms == 1)
            {
                this.MapItems[row][col].Item = heroes[0];
            }
            else if (heroesPerRooms == 2)
            {
                this.MapItems[row][col].Item = heroes[0];
                this.MapItems[row][col + 2].Item = heroes[1];
            }
            else if (heroesPerRooms == 4)
            {
                this.MapItems[row + 2][col].Item = heroes[0];
                this.MapItems[row + 2][col + 2].Item = heroes[1];
                this.MapItems[row][col].Item = heroes[2];
                this.MapItems[row][col + 2].Item = heroes[3];
            }
            return true;
        }

        /// <summary>
        /// Tries 2×2 positions from the room's bottom-right toward its top-left, never using the
        /// top cell row, and takes the first with no door on its outer separators. Example: a 4×3
        /// room at (10,10) tries only row 12, at columns 14, 12 and 10.
        /// </summary>
        private bool PlaceExitInRoom(EditorItem room, EditorItem exit, int row, int col)
        {
            for (int r = row + (room.HRows - 1) * 2 - 2; r >= row + 2; r -= 2)
            {
                for (int c = col + (room.WCols - 1) * 2 - 2; c >= col; c -= 2)
                {
                    if (HasDoorsAround(r, c, 2, 2) == false)
                    {
                        this.MapItems[r][c].Item = exit;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Puts walls on all eight separators around each exit's 2×2 footprint; a separator that
        /// already holds an item keeps it.
        /// </summary>
        private void FixExitWalls()
        {
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    if ((this.MapItems[r][c].Item != null) && (this.MapItems[r][c].Item.Name.StartsWith("exit")))
                    {
                        // Columns c - 1 and c + 3 flank both cell rows, rows r - 1 and r + 3
                        // border both cell columns.
                        PutWall(r, c - 1, true);
                        PutWall(r - 1, c, false);

                        PutWall(r, c + 3, true);
                        PutWall(r + 2, c - 1, true);
                        PutWall(r + 2, c + 3, true);

                        PutWall(r + 3, c, false);
                        PutWall(r + 3, c + 2, false);

                        PutWall(r - 1, c + 2, false);
                    }
                }
            }
        }
        private bool HasDoorsAround(int row, int col, int w, int h)
        {
            return HasDoorsAround(row, col, w, h, true, true, true, true);
        }
        /// <summary>
        /// Reduces the four per-side counts to a single yes or no.
        /// </summary>
        private bool HasDoorsAround(int row, int col, int w, int h, bool checkTop, bool checkBottom, bool checkLeft, bool checkRight)
        {
            int[] count = GetCountDoorsAround(row, col, w, h, true, true, true, true);
            if (count[0] + count[1] + count[2] + count[3] > 0)
            {
                return true;
            }
            return false;
        }

        private int[] GetCountDoorsAround(int row, int col, int w, int h)
        {
            return GetCountDoorsAround(row, col, w, h, true, true, true, true);
        }

        /// <summary>
        /// Counts door and secret-door items on the separators just outside a w×h footprint,
        /// returned in top, bottom, left, right order. Only separators in line with cells are
        /// checked, not the crossings between them.
        /// </summary>
        private int[] GetCountDoorsAround(int row, int col, int w, int h, bool checkTop, bool checkBottom, bool checkLeft, bool checkRight)
        {
            int[] result = new int[4];

            // The row > 0 guard keeps row - 1 inside the grid; the left side uses col > 0 the same
            // way.
            if (checkTop && row > 0)
            {
                for (int c = col; c < col + w * 2; c += 2)
                {
                    if (this.MapItems[row - 1][c].Item != null)
                    {
                        if (this.MapItems[row - 1][c].Item.Name.StartsWith("door")
                            || this.MapItems[row - 1][c].Item.Name.StartsWith("secretdoor")
                            )
                        {
                            result[0]++;
                        }
                    }
                }
            }
            if (checkBottom)
            {
                // The last cell row is row + (h - 1) * 2, so the separator below it is one
                // further; h = 2 at row 10 gives row 13.
                int bRow = row + (h - 1) * 2 + 1;
                if (bRow < this.MapItems.Count)
                {
                    for (int c = col; c < col + w * 2; c += 2)
                    {
                        if (this.MapItems[bRow][c].Item != null)
                        {
                            if (this.MapItems[bRow][c].Item.Name.StartsWith("door")
                                || this.MapItems[bRow][c].Item.Name.StartsWith("secretdoor")
                                )
                            {
                                result[1]++;
                            }
                        }
                    }
                }
            }
            if (checkLeft && col > 0)
            {
                for (int r = row; r < row + h * 2; r += 2)
                {
                    if (this.MapItems[r][col - 1].Item != null)
                    {
                        if (this.MapItems[r][col - 1].Item.Name.StartsWith("door")
                            || this.MapItems[r][col - 1].Item.Name.StartsWith("secretdoor")
                            )
                        {
                            result[2]++;
                        }
                    }
                }
            }
            if (checkRight)
            {
                int rCol = col + (w - 1) * 2 + 1;
                if (rCol < this.MapItems[row].Count)
                {
                    for (int r = row; r < row + h * 2; r += 2)
                    {
                        if (this.MapItems[r][rCol].Item != null)
                        {
                            if (this.MapItems[r][rCol].Item.Name.StartsWith("door")
                                || this.MapItems[r][rCol].Item.Name.StartsWith("secretdoor")
                                )
                            {
                                result[3]++;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The final return is reached only for values outside the four members.
        /// </summary>
        private Directions GetOpposite(Directions dir)
        {
            switch (dir)
            {
                case Directions.Bottom: return Directions.Top;
                case Directions.Top: return Directions.Bottom;
                case Directions.Left: return Directions.Right;
                case Directions.Right: return Directions.Left;
            }
            return Directions.Top;
        }

        /// <summary>
        /// Moves all tiles and items so the topmost tile row and the leftmost tile column both
        /// become index 4, matching the border reserve; nothing moves unless both offsets are
        /// positive. Tiles sit on even indices, so both offsets are even, cells stay cells and
        /// separators stay separators; the IsHSep and IsVSep flags themselves are not moved.
        /// </summary>
        private void ShiftLevelTopLeft()
        {
            int topestRow = -1;
            int leftestCol = -1;
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    if (this.MapItems[iRow][iCol].Tile != null)
                    {
                        if (topestRow < 0 || iRow < topestRow)
                        {
                            topestRow = iRow;
                        }
                        if (leftestCol < 0 || iCol < leftestCol)
                        {
                            leftestCol = iCol;
                        }
                    }
                }
            }
            // Example: a top tile row of 16 and a left tile column of 22 shift everything up by 12
            // and left by 18.
            int rowDiff = topestRow - 4;
            int colDiff = leftestCol - 4;

            if ((rowDiff > 0) && (colDiff > 0))
            {
                foreach (GeneratorItem item in AddedTiles)
                {
                    item.row -= rowDiff;
                    item.col -= colDiff;
                }
                foreach (GeneratorItem item in AddedDoors)
                {
                    item.row -= rowDiff;
                    item.col -= colDiff;
                }
                foreach (GeneratorItem item in AddedItems)
                {
                    item.row -= rowDiff;
                    item.col -= colDiff;
                }
                // Copying in ascending order works because each target index is smaller than its
                // source, so a target is either untouched or has already been moved and cleared.
                for (int iRow = topestRow; iRow < this.MapItems.Count; iRow++)
                {
                    for (int iCol = leftestCol; iCol < this.MapItems[iRow].Count; iCol++)
                    {
                        this.MapItems[iRow - rowDiff][iCol - colDiff].Tile = this.MapItems[iRow][iCol].Tile;
                        this.MapItems[iRow - rowDiff][iCol - colDiff].Item = this.MapItems[iRow][iCol].Item;
                        this.MapItems[iRow][iCol].Tile = null;
                        this.MapItems[iRow][iCol].Item = null;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a template in a placement record; with addToMap, item templates go into the cell's
        /// Item and tile templates into its Tile, by reference. A corridor template would be
        /// written as four separate 1×1 floor tiles in a 2×2 block.
        /// </summary>
        private GeneratorItem AgCreateItem(EditorItem selItem, int row, int col, bool addToMap)
        {
            GeneratorItem currentItem = new GeneratorItem();
            currentItem.item = selItem;
            currentItem.row = row;
            currentItem.col = col;
            currentItem.w = selItem.WCols;
            currentItem.h = selItem.HRows;
            if (addToMap)
            {
                if (selItem.Name.StartsWith("xcor"))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        string tileName = "tile001";
                        int tileRow = row;
                        int tileCol = col;
                        if (i == 1)
                        {
                            tileRow += 2;
                        }
                        else if (i == 2)
                        {
                            tileCol += 2;
                        }
                        else if (i == 3)
                        {
                            tileRow += 2;
                            tileCol += 2;
                        }
                        this.MapItems[tileRow][tileCol].Tile = new EditorItem()
                        {
                            ItemType = EditorItem.EditorItemTypes.Tile,
                            Name = tileName,
                            WCols = 1,
                            HRows = 1
                        };
                    }
                }
                else if (currentItem.item.ItemType == EditorItem.EditorItemTypes.Item)
                {
                    this.MapItems[row][col].Item = currentItem.item;
                }
                else if (currentItem.item.ItemType == EditorItem.EditorItemTypes.Tile)
                {
                    this.MapItems[row][col].Tile = currentItem.item;
                }
            }
            return currentItem;
        }
        /// <summary>
        /// Chooses the door kind from column parity, as PlaceSecretDoor does, and writes the door
        /// to the map.
        /// </summary>
        private GeneratorItem AgCreateDoor(int row, int col)
        {
            EditorItem selItem = null;
            bool isVertical = (col % 2 == 0) == false;
            if (isVertical)
            {
                selItem = doors[DOOR_IDX_V];
            }
            else
            {
                selItem = doors[DOOR_IDX_H];
            }
            return AgCreateItem(selItem, row, col, true);
        }

        /// <summary>
        /// Records which shadow passes of AutoFit have already written a cell; a non-null status
        /// lets PutTile rewrite a cell it filled earlier.
        /// </summary>
        public class ShadowStatus
        {
            public bool Top;
            public bool Bottom;
            public bool Left;
            public bool Right;
        }

        /// <summary>
        /// Surrounds every room with walls on its perimeter separators and lays a ring of 1×1 floor
        /// tiles one cell outside it. Clean-up passes then remove floor and walls that landed
        /// inside room spans, fill the remaining holes with empty tiles walled off from floor, and
        /// clear everything past the used extent.
        /// </summary>
        private void AutoFit()
        {
            List<List<ShadowStatus>> shadows = new List<List<ShadowStatus>>();
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                List<ShadowStatus> row = new List<ShadowStatus>();
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    row.Add(null);
                }
                shadows.Add(row);
            }

            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    if ((this.MapItems[iRow][iCol] != null) && (this.MapItems[iRow][iCol].Tile != null) && (this.MapItems[iRow][iCol].Tile.Name.StartsWith("tile00") == false) && (this.MapItems[iRow][iCol].Tile.Name.StartsWith("tile_empty") == false))
                    {
                        int mtW = this.MapItems[iRow][iCol].Tile.WCols;
                        int mtH = this.MapItems[iRow][iCol].Tile.HRows;

                        // maxRow and maxCol are the first cell row and column past the room, and
                        // the separators before them are its bottom and right walls. Example: a
                        // 3×2 room at (4,4) gives walls at rows 3 and 7 and columns 3 and 9, and
                        // floor at row 2, row 8, column 2 and column 10.
                        int maxCol = iCol + mtW * 2;
                        int maxRow = iRow + mtH * 2;

                        //W walls
                        for (int c = iCol; c < maxCol; c += 2)
                        {
                            // PutWall skips separators that already hold an item, so doors placed
                            // earlier stay in place.
                            PutWall(iRow - 1, c, false);
                        }
                        for (int c = iCol; c < maxCol; c += 2)
                        {
                            PutWall(maxRow - 1, c, false);
                        }

                        //H walls
                        for (int r = iRow; r < maxRow; r += 2)
                        {
                            PutWall(r, iCol - 1, true);
                        }
                        for (int r = iRow; r < maxRow; r += 2)
                        {
                            PutWall(r, maxCol - 1, true);
                        }

                        //shadow on top/left/bottom/right
                        for (int c = iCol; c < maxCol; c += 2)
                        {
                            // The flag names the side of the ring cell that faces the room: cells
                            // above get shadowBottom, below shadowTop, left shadowRight, right
                            // shadowLeft. Ring cells inside a neighbouring room are also filled,
                            // because those cells have no Tile.
                            PutTile(iRow - 2, c, true, false, false, false, shadows);
                        }
                        for (int c = iCol; c < maxCol; c += 2)
                        {
                            PutTile(maxRow, c, false, true, false, false, shadows);
                        }
                        for (int r = iRow; r < maxRow; r += 2)
                        {
                            PutTile(r, iCol - 2, false, false, false, true, shadows);
                        }
                        for (int r = iRow; r < maxRow; r += 2)
                        {
                            PutTile(r, maxCol, false, false, true, false, shadows);
                        }
                    }
                }
            }
            // Removes the floor tiles and walls the ring pass left inside room spans before the
            // next pass looks at empty cells.
            ClearTilesAndWallsInRooms();
            for (int iRow = 0; iRow < this.MapItems.Count; iRow += 2)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol += 2)
                {
                    if (this.MapItems[iRow][iCol].Tile == null)
                    {
                        if (IsNearShadowPath(iRow, iCol))
                        {
                            PutTile(iRow, iCol, false, false, false, false, null);
                        }
                    }
                }
            }
            ClearTilesAndWallsInRooms();

            // FitHoles also fills cells inside room spans and relies on its own final clean-up to
            // remove them.
            FitHoles();
            ClearOutOfRoomBoundsAndMakeWallsAround();
        }

        /// <summary>
        /// True when the cell itself or any of its up to eight neighbouring cells holds a tile
        /// whose name starts with tile00 and contains an underscore.
        /// </summary>
        private bool IsNearShadowPath(int row, int col)
        {
            for (int r = row - 2; r <= row + 2; r += 2)
            {
                for (int c = col - 2; c <= col + 2; c += 2)
                {
                    if ((r >= 0) && (r < this.MapItems.Count) && (c >= 0) && (c < this.MapItems[r].Count))
                    {
                        if (this.MapItems[r][c].Tile != null)
                        {
                            if (this.MapItems[r][c].Tile.Name.StartsWith("tile00") && this.MapItems[r][c].Tile.Name.Contains("_"))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a wall only inside the grid and only where the separator has no item: awall_h_05
        /// when vertical is true, awall_h_06 otherwise.
        /// </summary>
        private void PutWall(int row, int col, bool vertical)
        {
            if ((row >= 0) && (row < this.MapItems.Count) && (col >= 0) && (col < this.MapItems[row].Count))
            {
                if (this.MapItems[row][col].Item == null)
                {
                    string itemName = vertical ? "awall_h_05" : "awall_h_06";
                    EditorItem awallItem = CreateEditorItem(EditorItem.EditorItemTypes.Item, itemName, 1, 1);

                    this.MapItems[row][col].Item = awallItem;
                }
            }
        }

        /// <summary>
        /// Writes a 1×1 floor tile if the cell is empty or was filled by an earlier shadow pass,
        /// and records the side in the status grid. The only caller that passes a null status grid
        /// does so for empty cells, where the Tile test short-circuits before the grid is indexed.
        /// </summary>
        private void PutTile(int row, int col, bool shadowBottom, bool shadowTop, bool shadowLeft, bool shadowRight, List<List<ShadowStatus>> shadowStatuses)
        {
            if ((row >= 0) && (row < this.MapItems.Count) && (col >= 0) && (col < this.MapItems[row].Count))
            {
                if ((this.MapItems[row][col].Tile == null) || (shadowStatuses[row][col] != null))
                {
                    int shadowNumber = 0;
                    int addShadowNumber = 0;
                    //shadow on top
                    if (shadowBottom)
                    {
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Top)
                        {
                            addShadowNumber = 5;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Left)
                        {
                            shadowNumber = 2;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Right)
                        {
                            shadowNumber = 3;
                        }
                        else
                        {
                            addShadowNumber = 1;
                        }

                    }
                    //shadow on left
                    else if (shadowRight)
                    {
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Left)
                        {
                            addShadowNumber = 6;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Bottom)
                        {
                            shadowNumber = 3;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Top)
                        {
                            shadowNumber = 4;
                        }
                        else
                        {
                            addShadowNumber = 2;
                        }
                    }
                    else if (shadowTop)
                    {
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Bottom)
                        {
                            addShadowNumber = 5;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Left)
                        {
                            shadowNumber = 1;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Right)
                        {
                            shadowNumber = 4;
                        }
                        else
                        {
                            addShadowNumber = 3;
                        }
                    }
                    else if (shadowLeft)
                    {
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Right)
                        {
                            addShadowNumber = 6;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Bottom)
                        {
                            shadowNumber = 2;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Top)
                        {
                            shadowNumber = 1;
                        }
                        else
                        {
                            addShadowNumber = 4;
                        }

                    }
                    string tileName = null;
                    
                    if (shadowStatuses == null)
                    {
                        tileName = "tile001";
                    }
                    else if (shadowNumber > 0)
                    {
                        tileName = "tile001";
                    }
                    else
                    {
                        tileName = "tile001";
                    }
                    // Each call creates a new EditorItem, unlike room tiles, which share their
                    // templates.
                    this.MapItems[row][col].Tile = CreateEditorItem(EditorItem.EditorItemTypes.Tile, tileName, 1, 1);
                    if (shadowStatuses != null)
                    {
                        // The status object is kept per cell across calls, so a cell reached from
                        // several rooms collects one flag per side.
                        ShadowStatus ss = shadowStatuses[row][col];
                        if (ss == null)
                        {
                            ss = new ShadowStatus();
                        }

                        if (shadowBottom)
                        {
                            ss.Bottom = true;
                        }
                        else if (shadowRight)
                        {
                            ss.Right = true;
                        }
                        else if (shadowTop)
                        {
                            ss.Top = true;
                        }
                        else if (shadowLeft)
                        {
                            ss.Left = true;
                        }
                        shadowStatuses[row][col] = ss;
                    }
                }
            }
        }

        /// <summary>
        /// Fills a still-empty cell with a tile_empty01 filler, which the other steps treat as
        /// empty.
        /// </summary>
        private void PutEmptyTile(int row, int col)
        {
            if ((row >= 0) && (row < this.MapItems.Count) && (col >= 0) && (col < this.MapItems[row].Count))
            {
                if (this.MapItems[row][col].Tile == null)
                {
                    string tileName = "tile_empty01";
                    this.MapItems[row][col].Tile = CreateEditorItem(EditorItem.EditorItemTypes.Tile, tileName, 1, 1);
                }
            }
        }

        /// <summary>
        /// For each room, clears floor and filler tiles from the cells it covers and wall items
        /// from the separators strictly inside its span; its perimeter walls at row - 1, maxRow - 1
        /// and the matching columns fall outside these ranges and are kept.
        /// </summary>
        private void ClearTilesAndWallsInRooms()
        {
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    if ((this.MapItems[iRow][iCol].Tile != null) && (this.MapItems[iRow][iCol].Tile.Name.StartsWith("tile00") == false) && (this.MapItems[iRow][iCol].Tile.Name.StartsWith("tile_empty") == false))
                    {
                        int mtW = this.MapItems[iRow][iCol].Tile.WCols;
                        int mtH = this.MapItems[iRow][iCol].Tile.HRows;

                        int maxCol = iCol + mtW * 2;
                        int maxRow = iRow + mtH * 2;
                        for (int r = iRow; r < maxRow; r += 2)
                        {
                            for (int c = iCol; c < maxCol; c += 2)
                            {
                                if (r < this.MapItems.Count && c < this.MapItems[r].Count)
                                {
                                    if (this.MapItems[r][c].Tile != null)
                                    {
                                        if (this.MapItems[r][c].Tile.Name.StartsWith("tile00") || this.MapItems[r][c].Tile.Name.StartsWith("tile_empty"))
                                        {
                                            this.MapItems[r][c].Tile = null;
                                        }
                                    }
                                }
                            }
                        }

                        // The bounds maxRow - 1 and maxCol - 1 stop short of the room's bottom and
                        // right wall separators.
                        for (int r = iRow; r < maxRow-1; r++)
                        {
                            for (int c = iCol; c < maxCol-1; c++)
                            {
                                if (r < this.MapItems.Count && c < this.MapItems[r].Count)
                                {
                                    if ((this.MapItems[r][c].Item != null) && (this.MapItems[r][c].Item.Name.StartsWith("awall")))
                                    {
                                        this.MapItems[r][c].Item = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the furthest extent of all tiles, fills every empty cell in that box with a filler
        /// and walls it off from neighbouring floor or room tiles. The final clean-up removes
        /// fillers and walls that land inside room spans. Example: a 3×2 room at (4,4) extends the
        /// box to row 7 and column 9.
        /// </summary>
        private void FitHoles()
        {
            int maxRow = 0;
            int maxCol = 0;
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    if (this.MapItems[iRow][iCol].Tile != null)
                    {
                        int lookRow = iRow;
                        int lookCol = iCol;
                        if ((this.MapItems[iRow][iCol].Tile.Name.StartsWith("tile00") == false) && (this.MapItems[iRow][iCol].Tile.Name.StartsWith("tile_empty") == false))
                        {
                            int widthCount = this.MapItems[iRow][iCol].Tile.WCols;
                            int heightCount = this.MapItems[iRow][iCol].Tile.HRows;
                            lookCol = iCol + widthCount * 2 - 1;
                            lookRow = iRow + heightCount * 2 - 1;
                        }

                        if (lookRow > maxRow)
                        {
                            maxRow = lookRow;
                        }
                        if (lookCol > maxCol)
                        {
                            maxCol = lookCol;
                        }
                    }

                }
            }
            // Cells are visited in ascending order, so a filler placed earlier already reads as
            // tile_empty to later neighbours and no wall goes between two fillers.
            for (int iRow = 0; iRow <= maxRow; iRow += 2)
            {
                for (int iCol = 0; iCol <= maxCol; iCol += 2)
                {
                    if ((iRow < this.MapItems.Count) && (iCol < this.MapItems[iRow].Count))
                    {
                        if (this.MapItems[iRow][iCol].Tile == null)
                        {
                            PutEmptyTile(iRow, iCol);

                            //check if there are walls around

                            //top
                            if (iRow >= 2 && this.MapItems[iRow - 2][iCol].Tile != null)
                            {
                                // Only a neighbour holding a non-filler tile earns a wall; a null
                                // neighbour is a cell still to be filled, which will then see this
                                // one as a filler.
                                if (this.MapItems[iRow - 2][iCol].Tile.Name.StartsWith("tile_empty") == false)
                                {
                                    PutWall(iRow - 1, iCol, false);
                                }
                            }
                            //bottom
                            if (iRow < this.MapItems.Count - 2 && this.MapItems[iRow + 2][iCol].Tile != null)
                            {
                                if (this.MapItems[iRow + 2][iCol].Tile.Name.StartsWith("tile_empty") == false)
                                {
                                    PutWall(iRow + 1, iCol, false);
                                }
                            }
                            //left
                            if (iCol >= 2 && this.MapItems[iRow][iCol - 2].Tile != null)
                            {
                                if (this.MapItems[iRow][iCol - 2].Tile.Name.StartsWith("tile_empty") == false)
                                {
                                    PutWall(iRow, iCol - 1, true);
                                }
                            }
                            //right
                            if (iCol < this.MapItems[iRow].Count - 2 && this.MapItems[iRow][iCol + 2].Tile != null)
                            {
                                if (this.MapItems[iRow][iCol + 2].Tile.Name.StartsWith("tile_empty") == false)
                                {
                                    PutWall(iRow, iCol + 1, true);
                                }
                            }

                        }
                    }
                }
            }
            ClearTilesAndWallsInRooms();
        }

        /// <summary>
        /// Finds the largest separator index past any non-filler tile and clears tiles and items in
        /// every row from there down and every column from there right. Example: a floor tile at
        /// row 40 gives 41, so rows 41 onward are emptied.
        /// </summary>
        private void ClearOutOfRoomBoundsAndMakeWallsAround()
        {
            int maxRow = 0;
            int maxCol = 0;
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    if ((this.MapItems[iRow][iCol].Tile != null) && (this.MapItems[iRow][iCol].Tile.Name.StartsWith("tile_empty") == false))
                    {
                        int widthCount = this.MapItems[iRow][iCol].Tile.WCols;
                        int heightCount = this.MapItems[iRow][iCol].Tile.HRows;
                        int lookCol = iCol + widthCount * 2 - 1;
                        int lookRow = iRow + heightCount * 2 - 1;

                        if (lookRow > maxRow)
                        {
                            maxRow = lookRow;
                        }
                        if (lookCol > maxCol)
                        {
                            maxCol = lookCol;
                        }
                    }

                }
            }
            // The first loop clears rows from maxRow down, the second clears columns from maxCol
            // right in every row.
            for (int iRow = maxRow; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    this.MapItems[iRow][iCol].Tile = null;
                    this.MapItems[iRow][iCol].Item = null;
                }
            }
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = maxCol; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    this.MapItems[iRow][iCol].Tile = null;
                    this.MapItems[iRow][iCol].Item = null;
                }
            }

        }

        /// <summary>
        /// Shrinks the grid to the used extent measured by the two helpers: extra rows are removed
        /// first, then each remaining row is cut to the column count.
        /// </summary>
        private void RemoveUnusedTiles()
        {
            int rowsCount = getUsedRowsCount();
            int colsCount = getUsedColsCount();
            for (int i = this.MapItems.Count - 1; i >= rowsCount; i--)
            {
                // Removing from the end keeps the lower indices valid while the list shrinks.
                this.MapItems.RemoveAt(i);
            }
            foreach (List<MapItem> row in this.MapItems)
            {
                for (int j = row.Count - 1; j >= colsCount; j--)
                {
                    row.RemoveAt(j);
                }
            }
        }

        /// <summary>
        /// The extent reaches each tile's last cell column, so the separator to its right is cut
        /// off by trimming. Example: a 3-wide room at column 4 reaches column 8 and yields 9
        /// columns.
        /// </summary>
        private int getUsedColsCount()
        {
            int maxCol = 0;
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    if (this.MapItems[iRow][iCol].Tile != null)
                    {
                        int colTest = iCol + (this.MapItems[iRow][iCol].Tile.WCols - 1) * 2;
                        if (colTest > maxCol)
                        {
                            maxCol = colTest;
                        }
                    }
                }
            }
            return maxCol + 1;
        }

        /// <summary>
        /// Same measure as getUsedColsCount, applied to rows with HRows.
        /// </summary>
        private int getUsedRowsCount()
        {
            int maxRow = 0;
            for (int iRow = 0; iRow < this.MapItems.Count; iRow++)
            {
                for (int iCol = 0; iCol < this.MapItems[iRow].Count; iCol++)
                {
                    if (this.MapItems[iRow][iCol].Tile != null)
                    {
                        int rowTest = iRow + (this.MapItems[iRow][iCol].Tile.HRows - 1) * 2;
                        if (rowTest > maxRow)
                        {
                            maxRow = rowTest;
                        }
                    }
                }
            }
            return maxRow + 1;
        }

        /// <summary>
        /// Returns {width, height} in cells for the furniture names used here, matched by prefix;
        /// any other name gets 1×1.
        /// </summary>
        private int[] GetItemSizeByName(string itemName)
        {
            int[] result = new int[] { 1, 1 };
            if (itemName.StartsWith("armory01"))
            {
                result = new int[] { 3, 2 };
            }
            else if (itemName.StartsWith("armory02"))
            {
                result = new int[] { 2, 3 };
            }
            else if (itemName.StartsWith("decoration01"))
            {
                result = new int[] { 3, 2 };
            }
            else if (itemName.StartsWith("decoration02"))
            {
                result = new int[] { 2, 3 };
            }
            else if (itemName.StartsWith("decoration03"))
            {
                result = new int[] { 2, 1 };
            }
            else if (itemName.StartsWith("decoration04"))
            {
                result = new int[] { 1, 2 };
            }
            else if (itemName.StartsWith("decoration05"))
            {
                result = new int[] { 2, 1 };
            }
            else if (itemName.StartsWith("decoration06"))
            {
                result = new int[] { 1, 2 };
            }
            else if (itemName.StartsWith("decoration10"))
            {
                result = new int[] { 3, 3 };
            }
            else if (itemName.StartsWith("decoration11"))
            {
                result = new int[] { 2, 2 };
            }
            else if (itemName.StartsWith("decoration12"))
            {
                result = new int[] { 2, 2 };
            }
            else if (itemName.StartsWith("decoration13"))
            {
                result = new int[] { 2, 2 };
            }
            else if (itemName.StartsWith("decoration14"))
            {
                result = new int[] { 2, 2 };
            }
            else if (itemName.StartsWith("decoration15"))
            {
                result = new int[] { 2, 2 };
            }
            else if (itemName.StartsWith("decoration16"))
            {
                result = new int[] { 1, 1 };
            }
            else if (itemName.StartsWith("decoration17"))
            {
                result = new int[] { 1, 1 };
            }
            else if (itemName.StartsWith("decoration18"))
            {
                result = new int[] { 1, 1 };
            }
            else if (itemName.StartsWith("decoration19"))
            {
                result = new int[] { 1, 1 };
            }
            else if (itemName.StartsWith("special01"))
            {
                result = new int[] { 2, 1 };
            }
            else if (itemName.StartsWith("special02"))
            {
                result = new int[] { 1, 2 };
            }
            else if (itemName.StartsWith("exit"))
            {
                result = new int[] { 2, 2 };
            }
            return result;
        }

        /// <summary>
        /// Produces decoration03 to decoration06, plus decoration01 and decoration02 when
        /// includeBig is true; GetItemSizeByName has sizes for all six.
        /// </summary>
        public List<string> GetAutogenFurniture(bool includeBig)
        {
            List<string> result = new List<string>();
            if (includeBig)
            {
                for (int i = 0; i < 2; i++)
                {
                    result.Add("decoration" + (i+ 1).ToString("00"));
                }
            }
            for (int i = 2; i < 6; i++)
            {
                result.Add("decoration" + (i+ 1).ToString("00"));
            }
            return result;
        }

        /// <summary>
        /// Row and column pair; Equals compares both fields, which List.Contains and the exit check
        /// in PlaceEnemiesAndItems rely on.
        /// </summary>
        public class MapPoint
        {
            public int Row;
            public int Col;
            public MapPoint(int row, int col)
            {
                this.Row = row;
                this.Col = col;
            }
            public override bool Equals(object obj)
            {
                if (obj != null && obj is MapPoint)
                {
                    return this.Row == ((MapPoint) obj).Row && this.Col == ((MapPoint) obj).Col;
                }
                return false;
            }
        }

    }
}
