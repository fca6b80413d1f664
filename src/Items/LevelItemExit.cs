/*
 * Shows a disabled-state object while the exit is off and hides it when the exit is enabled.
 */
using UnityEngine;

namespace Zenvodor.XQuest1.Items
{
    public class LevelItemExit : MonoBehaviour
    {
        public GameObject DisabledObject;

        public void SetExitEnabled(bool enabled)
        {
            DisabledObject.SetActive(!enabled);
        }
    }
}
