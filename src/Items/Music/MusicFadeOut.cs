using Zenvodor.XQuest1.Common;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Zenvodor.XQuest1.Items.Music
{
    //this class is used to fade a musicplayer
    public class MusicFadeOut : MonoBehaviour
    {
        public AudioSource source;
        /// <summary>
        /// At 0.2 per second, a fade from 1 to 0 takes 5 s.
        /// </summary>
        private const float TIME_FACTOR = 0.2f;	//making it smaller for slower movement and greater - for faster movement

        void Awake() 
        {
            source = transform.GetComponent<AudioSource> ();
            if (source == null)
            {
                Debug.LogError("NO AUDIO SOURCE ATTACHED TO MusicFadeIn!!!!"); 
            }
        }


        void Update() 
        {
            if (source != null) 
            {
                float delta = Time.deltaTime * TIME_FACTOR;
                // Max keeps the volume from going negative.
                source.volume = Mathf.Max(source.volume - delta, 0);
                if (source.volume <= 0) 
                {
                    source.volume = 0;
                    // Only the component is removed; the source is not stopped.
                    Destroy(this);
                }
            }
        }
    }
}
