namespace Zenvodor.XQuest1.Domain.Quest
{
    /// <summary>
    /// Reference to a level asset placed on a map cell: a floor tile, a map item (door, chest,
    /// trap, exit...) or a character (hero start square or enemy). In level files ItemType may be
    /// written as a name ("Tile") or a number (0).
    /// </summary>
    public class EditorItem
    {
        /// <summary>
        /// Kinds of level asset.
        /// </summary>
        public enum EditorItemTypes
        {
            Tile,
            Item,
            Character
        }

        /// <summary>
        /// Gets or sets the kind of asset.
        /// </summary>
        public EditorItemTypes ItemType { get; set; }

        /// <summary>
        /// Gets or sets the asset name, e.g. "tile2_02", "door01", "start01" or "goblin_warrior".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the width in squares.
        /// </summary>
        public int WCols { get; set; }

        /// <summary>
        /// Gets or sets the height in squares.
        /// </summary>
        public int HRows { get; set; }
    }
}
