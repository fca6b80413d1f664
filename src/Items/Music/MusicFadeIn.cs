/*
 * Raises the volume of the AudioSource on the same object by 0.1 per second until it reaches
 * TargetVolume, then removes only this component and leaves the source playing.
 */
using Zenvodor.XQuest1.Common;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Zenvodor.XQuest1.Items.Music
{
	public class MusicFadeIn : MonoBehaviour
	{
	    public AudioSource source;
        public float TargetVolume;
	    private const float TIME_FACTOR = 0.1f;	//making it smaller for slower movement and greater - for faster movement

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
			    // Min caps the step so the volume never overshoots; for example, going from 0 to
			    // 0.5 takes 5 seconds.
			    source.volume = Mathf.Min(source.volume + delta, TargetVolume);

				if (source.volume >= TargetVolume) 
				{
					source.volume = TargetVolume;
			        Destroy(this);
				}
			}
		}
	}

}
