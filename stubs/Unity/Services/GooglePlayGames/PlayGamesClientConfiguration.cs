// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi.PlayGamesClientConfiguration and its Builder:
// the game builds one and hands it to PlayGamesPlatform.InitializeInstance; with no Play Games client here, the
// settings asked for are not kept.
namespace GooglePlayGames.BasicApi
{
    /// <summary>Settings of the Play Games client, made by the Builder.</summary>
    public struct PlayGamesClientConfiguration
    {
        /// <summary>Builds a client configuration.</summary>
        public class Builder
        {
            /// <summary>Asks for the saved-games API.</summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            /// <summary>Asks for Google+ sign-in.</summary>
            public Builder RequireGooglePlus()
            {
                return this;
            }

            /// <summary>Makes the configuration.</summary>
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
