using Zenvodor.XQuest1.Items.Music;
using UnityEngine;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// Plays the music of the menu screens. It lives on its own object that survives scene loads,
    /// so a track goes on playing across screens that don't choose another one.
    /// </summary>
    public class MusicManager : MonoBehaviour
    {
        private const float MUSIC_VOLUME = 1f;

        private static MusicManager instance;

        /// <summary>
        /// The player of the music.
        /// </summary>
        public MusicPlayer player;

        /// <summary>
        /// The track of the current screen (null until a screen chooses one).
        /// </summary>
        private string sceneMusic;

        /// <summary>
        /// The music manager, created on first use.
        /// </summary>
        public static MusicManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("MusicManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MusicManager>();
                    instance.player = go.AddComponent<MusicPlayer>();
                    instance.player.audioSource = go.AddComponent<AudioSource>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Makes the track the current screen's music and plays it (a track already playing goes
        /// on).
        /// </summary>
        public void PlaySceneMusic(string music)
        {
            sceneMusic = music;
            PlaySceneMusic();
        }

        /// <summary>
        /// Plays the current screen's music, if music is on (the player checks the setting).
        /// </summary>
        public void PlaySceneMusic()
        {
            if (!string.IsNullOrEmpty(sceneMusic))
            {
                player.PlayMusic(sceneMusic, MUSIC_VOLUME);
            }
        }

        /// <summary>
        /// Stops the music.
        /// </summary>
        public void StopMusic()
        {
            player.StopMusic();
        }

        /// <summary>
        /// Fades the music out and stops it.
        /// </summary>
        public void FadeOutMusic()
        {
            player.StopOrFadeOut(false);
        }
    }
}
