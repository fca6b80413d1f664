using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Controls
{
    /// <summary>
    /// Yes/No question dialog (also used as a one-button alert). The screens create it through
    /// BaseUIScene.CreateConfirmDialog and get the answer from ConfirmDialogClosed, raised once
    /// when the window has finished hiding; a handler may destroy the dialog.
    /// </summary>
    public class ConfirmDialog : Panels.BaseUIWindow
    {
        public delegate void ConfirmDialogClosedDelegate(ConfirmDialog dlg, bool result);

        /// <summary>
        /// Raised once per closing, after the hide transition, with true when Yes was pressed.
        /// </summary>
        public event ConfirmDialogClosedDelegate ConfirmDialogClosed;

        public Text txtTitle;
        public Text txtMessage;
        public RectTransform dialogPanel;
        public Button btnNo;

        private bool result;
        private bool isShown;

        /// <summary>
        /// Sets the title (hidden when empty), the message and the size of the dialog panel.
        /// </summary>
        public void SetDialog(string title, string message, float width, float height)
        {
            SetTextAndActive(txtTitle, title);
            SetText(txtMessage, message);

            if (dialogPanel != null)
            {
                dialogPanel.sizeDelta = new Vector2(width, height);
            }
        }

        /// <summary>
        /// Hides the No button, making the dialog a one-button alert.
        /// </summary>
        public void SetAlert()
        {
            SetActive(btnNo, false);
        }

        /// <summary>
        /// The Yes (or OK) button: closes the dialog with the result true.
        /// </summary>
        public void ButtonYesClicked()
        {
            if (IsOpen)
            {
                result = true;
                Hide();
            }
        }

        /// <summary>
        /// The No button: closes the dialog with the result false (as the back key does).
        /// </summary>
        public void ButtonNoClicked()
        {
            if (IsOpen)
            {
                result = false;
                Hide();
            }
        }

        /// <summary>
        /// Window transition callback: a hide that follows a show raises ConfirmDialogClosed.
        /// </summary>
        public void WindowTransitionCompleted(UIWindow win, UIWindow.VisualState state)
        {
            if (state == UIWindow.VisualState.Shown)
            {
                isShown = true;
                result = false;
            }
            else if (state == UIWindow.VisualState.Hidden && isShown)
            {
                isShown = false;
                ConfirmDialogClosedDelegate handler = ConfirmDialogClosed;
                if (handler != null)
                {
                    handler(this, result);
                }
            }
        }
    }
}
