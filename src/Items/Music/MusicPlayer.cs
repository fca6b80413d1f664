/*
 * Plays one music clip at a time on an assigned AudioSource and tracks its name, target volume and
 * pause state. PlayMusic loads a clip from Resources, while stop, pause and resume drive the
 * source and the IsPaused flag. iTween runs the fades: FadeIn ramps from 0 up to TargetVolume, and
 * FadeOut ramps down to 0 and then calls FadeOutComplete, which stops the music and clears
 * PlayingMusic. When music is off in settings, play, resume and both fades leave the source
 * untouched. Every public method catches and logs its own errors.
 */
using System;
using Zenvodor.XQuest1.Common;
using UnityEngine;
using System.Collections;

// ReSharper disable once CheckNamespace
namespace Zenvodor.XQuest1.Items.Music
{
    //this class is used to play a single music file, effects
    public class MusicPlayer : MonoBehaviour
    {
        public AudioSource audioSource;

        public string PlayingMusic;
        public float TargetVolume;
        public Boolean IsPaused;


        /// <summary>
        /// A source at zero volume counts as not playing, so a source that has faded fully out
        /// reports false.
        /// </summary>
        public Boolean IsPlaying
        {
            get
            {
                if (audioSource != null && audioSource.isPlaying && audioSource.volume > 0)
                {
                    return true;
                }

                return false;
            }
        }

        //GENERIC MUSIC

        public void PlayMusic(string musicFile, float volume)
        {
            try
            {
                TargetVolume = volume;
                if (XQContext.Settings.IsMusicOn)
                {
                    // When the name matches the current track, nothing is reloaded or restarted
                    // and the volume stays as it is, but TargetVolume was still updated for a
                    // later FadeIn.
                    if (PlayingMusic == null || musicFile != PlayingMusic)
                    {
                        // The path is relative to a Resources folder; if no clip is found, the
                        // load yields null and that null is assigned.
                        AudioClip clip = Resources.Load("Sounds/Music/" + musicFile) as AudioClip;
                        audioSource.clip = clip;
                        audioSource.volume = volume;
                        audioSource.Play();
                        PlayingMusic = musicFile;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error playing music file: " + musicFile + " " + ex);
            }
        }

        public void StopMusic()
        {
            try
            {
                audioSource.Stop();
                IsPaused = false;
                PlayingMusic = null;
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error stopping music: " + ex);
            }
        }

        public void PauseMusic()
        {
            try
            {
                audioSource.Pause();
                IsPaused = true;
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error pause music: " + ex);
            }
        }


        public void ResumeMusic()
        {
            try
            {
                // With music off the source is not touched, yet IsPaused is still cleared below.
                if (XQContext.Settings.IsMusicOn)
                {
                    audioSource.UnPause();
                    // If UnPause did not resume playback, for example after a Stop, Play starts
                    // the clip.
                    if (!audioSource.isPlaying)
                    {
                        audioSource.Play();
                    }
                }
                IsPaused = false;
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error resume music: " + ex);
            }
        }

        public void FadeIn(bool isLong)
        {
            try
            {
                //Set the current volume to 0 and fade in
                if (XQContext.Settings.IsMusicOn)
                {
                    // Starts from silence; the tween's goal is the TargetVolume stored by the last
                    // PlayMusic call.
                    audioSource.volume = 0f;
                    Hashtable ht = new Hashtable();
                    ht.Add("audiosource", audioSource);
                    ht.Add("volume", TargetVolume);
                    ht.Add("looptype", iTween.LoopType.none);
                    ht.Add("easetype", iTween.EaseType.easeInExpo);
                    // A short fade lasts 3.5 s and a long one 6 s; easeInExpo keeps the sound
                    // quiet early and rises sharply near the end.
                    ht.Add("time", !isLong ? 3.5f : 6f);
                    iTween.AudioTo(transform.gameObject, ht);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error FadeIn music: " + ex);
            }
        }

        public void FadeOut(bool isLong)
        {
            try
            {
                //fade out to volume 0, then stop
                if (XQContext.Settings.IsMusicOn)
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("audiosource", audioSource);
                    ht.Add("volume", 0);
                    ht.Add("looptype", iTween.LoopType.none);
                    ht.Add("easetype", iTween.EaseType.easeOutExpo);
                    // Unlike FadeIn, the volume is not reset first, so the fade starts from the
                    // current level; a short fade lasts 2.5 s and a long one 4.5 s.
                    ht.Add("time", !isLong ? 2.5 : 4.5);
                    ht.Add("oncomplete", "FadeOutComplete");			//name of function to call when it's done
                    iTween.AudioTo(transform.gameObject, ht);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error FadeOut music: " + ex);
            }
        }

        /// <summary>
        /// iTween calls this by the name given in FadeOut, so renaming it would stop a finished
        /// fade from stopping the music.
        /// </summary>
        public void FadeOutComplete()
        {
            StopMusic();
        }

        public void StopOrFadeOut(bool isLong)
        {
            // A source that is not audibly playing is stopped at once instead of faded.
            if (IsPlaying)
            {
                FadeOut(isLong);
            }
            else
            {
                //safety call in case the iTween gets stuck
                RemoveITween();
                StopMusic();
            }
        }

        private void RemoveITween()
        {
            try
            {
                // Destroying the iTween component cancels any pending fade, so its completion
                // callback cannot stop the music later; only the first iTween found is removed.
                iTween fade = transform.gameObject.GetComponent<iTween>();
                if (fade != null)
                {
                    Destroy(fade);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }
    }

}
