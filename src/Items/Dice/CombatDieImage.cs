/*
 * An Image that shows or hides its own game object through Enable and Disable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Items.Dice
{
    public class CombatDieImage : Image
    {
        public void Disable()
        {
            this.gameObject.SetActive(false);
        }

        public void Enable()
        {
            this.gameObject.SetActive(true);
        }
    }
}
