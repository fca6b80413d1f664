using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// The player's options (language, music, sound, speed, camera, dice, quality) and the answer
    /// to the review prompt, stored as JSON under settings/xqsettings.
    /// </summary>
    public class GameSettings
    {
        private const string PREF_FOLDER = "settings";
        private const string PREF_NAME = "xqsettings";

        /// <summary>
        /// App starts from which the main menu asks for a review, once per start, until the
        /// player answers yes or no.
        /// </summary>
        private const int REVIEW_PROMPT_MIN_APP_STARTS = 5;

        /// <summary>
        /// Two-letter language code ("en", "it", "de", "fr", "es"); empty means the device
        /// language (XQContext.InitLanguage fills it in).
        /// </summary>
        public string AppLanguage;

        /// <summary>
        /// Music is played.
        /// </summary>
        public bool IsMusicOn;

        /// <summary>
        /// Sound effects are played.
        /// </summary>
        public bool IsSoundOn;

        /// <summary>
        /// Fast movement speed (normal speed when this and IsMovementsSuper are both off).
        /// </summary>
        public bool IsMovementsFast;

        /// <summary>
        /// Fastest movement speed.
        /// </summary>
        public bool IsMovementsSuper;

        /// <summary>
        /// The player may move the game camera.
        /// </summary>
        public bool IsGameCameraControlsEnabled;

        /// <summary>
        /// The camera stays as in the player turn while the enemies move; null = not chosen yet
        /// (read it through IsEnemyCameraStaticGet).
        /// </summary>
        public bool? IsEnemyCameraStatic;

        /// <summary>
        /// Dice rolls are not shown.
        /// </summary>
        public bool IsDiceHidden;

        /// <summary>
        /// Dice rolls stay longer on screen.
        /// </summary>
        public bool IsDiceLongDisplay;

        /// <summary>
        /// Quality level (0 low, 1 default); below 0 = unset, replaced by XQContext.ApplyQualitySettings.
        /// </summary>
        public int QualityLevel;

        /// <summary>
        /// Anti-aliasing samples: 0, 2 or 4.
        /// </summary>
        public int QualityAALevel;

        /// <summary>
        /// Answer to the review prompt: 1 yes, -1 no, 0 not answered.
        /// </summary>
        [JsonProperty]
        private int reviewAnswer;

        /// <summary>
        /// Number of app starts counted by ShouldPromptReview.
        /// </summary>
        [JsonProperty]
        private int appStartsCount;

        /// <summary>
        /// True once this run's app start has been counted.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        private bool isAppStartCounted;

        /// <summary>
        /// Constructor: the defaults of a first start (music and sound on, normal speed and dice,
        /// quality unset, no anti-aliasing).
        /// </summary>
        public GameSettings()
        {
            this.AppLanguage = string.Empty;
            this.IsMusicOn = true;
            this.IsSoundOn = true;
            this.QualityLevel = -1;
            this.QualityAALevel = 0;
        }

        /// <summary>
        /// The enemy-turn camera choice; false (the camera follows the enemies) until chosen.
        /// </summary>
        public bool IsEnemyCameraStaticGet()
        {
            return this.IsEnemyCameraStatic ?? false;
        }

        /// <summary>
        /// Counts the app start on the first call of a run and saves it; true (on that first call
        /// only) from the 5th app start on while the review prompt was never answered yes or no.
        /// </summary>
        public bool ShouldPromptReview()
        {
            if (this.isAppStartCounted)
            {
                return false;
            }
            this.isAppStartCounted = true;
            this.appStartsCount++;
            this.Save();
            return this.reviewAnswer == 0 && this.appStartsCount >= REVIEW_PROMPT_MIN_APP_STARTS;
        }

        /// <summary>
        /// Stores the answer to the review prompt (1 yes, -1 no) and saves.
        /// </summary>
        public void SetReviewAnswer(int answer)
        {
            this.reviewAnswer = answer;
            this.Save();
        }

        /// <summary>
        /// Loads the settings, or returns new defaults when the file is missing or unreadable.
        /// </summary>
        public static GameSettings Load()
        {
            return ObjectHelper<GameSettings>.LoadFile(PREF_FOLDER, PREF_NAME) ?? new GameSettings();
        }

        /// <summary>
        /// Saves the settings; a failed write is only logged.
        /// </summary>
        public void Save()
        {
            ObjectHelper<GameSettings>.SaveFile(PREF_FOLDER, PREF_NAME, this);
        }
    }
}
