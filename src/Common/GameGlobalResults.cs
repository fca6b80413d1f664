namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// The game-wide results record, read at start from settings/xqglobalres. No code in the game
    /// reads or writes any result yet, so it holds no data.
    /// </summary>
    public class GameGlobalResults
    {
        private const string PREF_FOLDER = "settings";
        private const string PREF_NAME = "xqglobalres";

        /// <summary>
        /// Loads the record, or returns a new one when the file is missing or unreadable.
        /// </summary>
        public static GameGlobalResults Load()
        {
            return ObjectHelper<GameGlobalResults>.LoadFile(PREF_FOLDER, PREF_NAME) ?? new GameGlobalResults();
        }
    }
}
