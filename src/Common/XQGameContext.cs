using System;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// Runtime context of the dungeon being played: the shared random generator and the tile-set
    /// settings Level sets when a game starts. Nothing here is saved.
    /// </summary>
    public class XQGameContext
    {
        /// <summary>
        /// Random generator for dice, loot, AI and level defaults. Tests may replace it with a
        /// seeded one (XQGameContext.Rnd = new Random(seed)) to get repeatable games.
        /// </summary>
        public static Random Rnd = new Random();

        /// <summary>
        /// Name of the tile set the level is drawn with, e.g. "Dungeon01".
        /// </summary>
        public static string TileSetName;

        /// <summary>
        /// Name of the item set the level is drawn with, e.g. "Dungeon01".
        /// </summary>
        public static string ItemsSetName;

        /// <summary>
        /// True when the tile set repeats one tile everywhere, so room tiles act as paths.
        /// </summary>
        public static bool HasClonedTiles;

        /// <summary>
        /// True when heroes can see through the tile set's walls.
        /// </summary>
        public static bool IsSeeThroughWalls;

        /// <summary>
        /// True when the tile set draws textured walls.
        /// </summary>
        public static bool HasWallsTexture;

        /// <summary>
        /// True when fog is lifted from empty tiles as well once heroes see them.
        /// </summary>
        public static bool IsFogRemovedOnEmpty;
    }
}
