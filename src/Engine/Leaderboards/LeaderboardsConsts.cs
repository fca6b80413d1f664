/*
 * Leaderboard ID strings, one per supported quest, used both in Google Play Games calls and as
 * keys of the locally saved best scores.
 */
namespace Zenvodor.XQuest1.Engine.Leaderboards
{
    public class LeaderboardsConsts
    {
        public class LeaderboardIds
        {
            public const string AWorldInDanger = "LEADERBOARD_ID_AWORLDINDANGER";
            public const string TheDarkTower = "LEADERBOARD_ID_THEDARKTOWER";
            public const string TheArena = "LEADERBOARD_ID_THEARENA";            
            public const string TheLostRune = "LEADERBOARD_ID_THELOSTRUNE";
            public const string TheLostTreasure = "LEADERBOARD_ID_THELOSTTREASURE";                       
        }
    }
}
