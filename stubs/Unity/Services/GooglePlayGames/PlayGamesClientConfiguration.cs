// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi.PlayGamesClientConfiguration and its Builder:
// collects the client settings the game asks for.
namespace GooglePlayGames.BasicApi
{
    /// <summary>Settings of the Play Games client, made by the Builder.</summary>
    public struct PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration(Builder builder)
        {
            EnableSavedGames = builder.SavedGamesEnabled;
            RequireGooglePlus = builder.GooglePlusRequired;
        }

        /// <summary>Whether the saved-games API was asked for.</summary>
        public bool EnableSavedGames { get; private set; }

        /// <summary>Whether Google+ sign-in was asked for.</summary>
        public bool RequireGooglePlus { get; private set; }

        /// <summary>Builds a client configuration.</summary>
        public class Builder
        {
            internal bool SavedGamesEnabled { get; private set; }

            internal bool GooglePlusRequired { get; private set; }

            /// <summary>Asks for the saved-games API.</summary>
            public Builder EnableSavedGames()
            {
                SavedGamesEnabled = true;
                return this;
            }

            /// <summary>Asks for Google+ sign-in.</summary>
            public Builder RequireGooglePlus()
            {
                GooglePlusRequired = true;
                return this;
            }

            /// <summary>Makes the configuration.</summary>
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
