/*
 * Finds a Light on this object or its children, stores its intensity and range, and switches it on
 * or off either at once or by fading. Switch with immediate sets the object's active state
 * directly, while a non-immediate switch keeps the object active and sets a fade direction. Update
 * steps the intensity each frame at a fixed speed until it reaches the stored intensity or zero.
 * For torches and general lights, Awake widens the range by 20% before storing it, so the stored
 * range already includes that widening.
 */
using UnityEngine;

namespace Zenvodor.XQuest1.Items.Decorations
{
    public class LevelLightSource : MonoBehaviour
    {
        /// <summary>
        /// Intensity change per second while fading; for example, a stored intensity of 1.5 fades
        /// in from 0 in 0.25 seconds.
        /// </summary>
        private const float FADE_SPEED = 6.0f;

        private Light LightObject;

        public LightSourceTypes LightType;

        public enum LightSourceTypes
        {
            Torch, Furnace, GeneralLight
        }

        private float originalIntensity;
        private float originalRange;
	
        /// <summary>
        /// Fade direction: +1 fades in, -1 fades out, and 0 means idle, in which case Update does
        /// nothing.
        /// </summary>
        private int fadingFactor;

        /// <summary>
        /// Does nothing when Awake found no Light.
        /// </summary>
        public void Switch(bool isOn, bool immediate)
        {
            if (LightObject != null)
            {
                if (immediate)
                {
                    transform.gameObject.SetActive(isOn);
                    // The stored intensity is restored even when turning off, so a later immediate
                    // switch-on shows full brightness.
                    LightObject.intensity = this.originalIntensity;
                    fadingFactor = 0;
                }
                else
                {
                    // A non-immediate switch-off keeps the object active, and the light simply
                    // fades to intensity 0.
                    transform.gameObject.SetActive(true);

                    if (isOn)
                    {
                        LightObject.intensity = 0.0f;
                        fadingFactor = 1;
                    }
                    else
                    {
                        // The fade-out starts at 1.0, whatever the stored intensity is.
                        LightObject.intensity = 1.0f;
                        fadingFactor = -1;
                    }
                }
            }
        }

        private void Awake()
        {
            LightObject = transform.gameObject.GetComponent<Light>();
            if (LightObject == null)
            {
                LightObject = transform.gameObject.GetComponentInChildren<Light>();
            }

            if (LightObject != null)
            {
                if (LightType == LightSourceTypes.Torch)
                {
                    LightObject.range = LightObject.range * 1.2f;
                }
                else if (LightType == LightSourceTypes.GeneralLight)
                {
                    LightObject.range = LightObject.range * 1.2f;
                }

                this.originalIntensity = LightObject.intensity;
                this.originalRange = LightObject.range;
            }
            else
            {
                Debug.LogError("Light Source not inside a light object!");
            }
        }

        private void Update()
        {
            if (fadingFactor != 0)
            {
                if (LightObject != null)
                {
                    LightObject.intensity = LightObject.intensity + (fadingFactor * Time.deltaTime * FADE_SPEED);

                    if ((fadingFactor > 0 && LightObject.intensity >= this.originalIntensity) ||
                            (fadingFactor < 0 && LightObject.intensity <= 0))
                    {
                        // Snaps to the exact end value so that the overshoot from a long frame
                        // does not remain.
                        LightObject.intensity = fadingFactor <= 0 ? 0.0f : this.originalIntensity;
                        fadingFactor = 0;
                    }
                }
            }
        }
    }
}
