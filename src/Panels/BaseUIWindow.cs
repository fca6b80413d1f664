using Assets.Scripts.Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// Base of the windows and dialogs (shown and hidden through UIWindow): null-safe helpers for
    /// showing objects and setting texts.
    /// </summary>
    public class BaseUIWindow : UIWindow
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
        /// Sets the text of a label and shows the label only when the text is not empty.
        /// </summary>
        protected void SetTextAndActive(Text label, string text)
        {
            SetText(label, text);
            SetActive(label, !string.IsNullOrEmpty(text));
        }
    }
}
