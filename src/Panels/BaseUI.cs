using Assets.Scripts.Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// Base of the plain panels and of the screens (not windows): null-safe helpers for showing objects, setting texts
    /// and loading sprites.
    /// </summary>
    public class BaseUI : MonoBehaviour
    {
        /// <summary>
        /// Shows or hides the object of a component; a null component is ignored.
        /// </summary>
        protected void SetActive(Component component, bool active)
        {
            UIHelper.SetActive(component, active);
        }

        /// <summary>
        /// Shows or hides an object; a null object is ignored.
        /// </summary>
        protected void SetActive(GameObject gameObj, bool active)
        {
            UIHelper.SetActive(gameObj, active);
        }

        /// <summary>
        /// Sets the text of a label; a null label is ignored.
        /// </summary>
        protected void SetText(Text label, string text)
        {
            UIHelper.SetText(label, text);
        }

        /// <summary>
        /// The sprite at the Resources path (a blank sprite while the art is missing).
        /// </summary>
        protected Sprite GetSprite(string path)
        {
            return Resources.Load<Sprite>(path);
        }
    }
}
