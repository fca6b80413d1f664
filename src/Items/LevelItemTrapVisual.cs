/*
 * Plays the trap animation, then after two seconds destroys the enclosing level item's object.
 */
using UnityEngine;

namespace Zenvodor.XQuest1.Items
{
    public class LevelItemTrapVisual : MonoBehaviour
    {
        private const float ANIMTION_LENGTH_SEC = 2.0f;

        public void PlayAnimationAndDestroy()
        {
            this.gameObject.GetComponent<Animator>().Play("Trap");
            // Invoke calls DestroySelf by name after the fixed animation length.
            Invoke("DestroySelf", ANIMTION_LENGTH_SEC);
        }

        private void DestroySelf()
        {
            try
            {
                // The parent search includes this object itself. If nothing is found, nothing is
                // destroyed, and any exception is swallowed.
                LevelItemVisual levelItem = this.GetComponentInParent<LevelItemVisual>();
                if (levelItem != null)
                {
                    Destroy(levelItem.gameObject);
                }
            }
            catch
            {
                // accepted
            }
        }
    }
}
