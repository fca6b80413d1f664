/*
 * Edits a character name in an input field and reports the outcome when the window has finished
 * hiding. SetCurrentCharName fills the field and sets the defaults: not confirmed, name unchanged.
 * Confirm and cancel both capture the field's current text and hide the window, and only the
 * result flag tells them apart. The Hidden transition raises EditCharNameDialogClosed with the
 * flag and the captured name.
 */
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using UnityEngine;
using UnityEngine.UI;

/* ===========================================================================
 * EditCharNameDialog
 * ---------------------------------------------------------------------------
 * 
 * Log of modifications:
 *  - 2018-08-11 Creada versión 1.15 (XQ4.8)
 *   
 * ===========================================================================*/
namespace Zenvodor.XQuest1.Controls
{
    public class EditCharNameDialog : Panels.BaseUIWindow
    {
        public delegate void EditCharNameDialogClosedDelegate(EditCharNameDialog dlg, bool result, string newCharName);

        private EditCharNameDialogClosedDelegate onEditCharNameDialogClosed;


        /// <summary>
        /// Same compare-and-swap loop as the other dialogs: the add or remove is retried until no
        /// other thread has replaced the delegate in between.
        /// </summary>
        public event EditCharNameDialogClosedDelegate EditCharNameDialogClosed
        {
            add
            {
                EditCharNameDialogClosedDelegate tmp = onEditCharNameDialogClosed;
                EditCharNameDialogClosedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<EditCharNameDialogClosedDelegate>(ref onEditCharNameDialogClosed, comparand + value, comparand);
                } while ((object)tmp != (object)comparand);
            }
            remove
            {
                EditCharNameDialogClosedDelegate tmp = onEditCharNameDialogClosed;
                EditCharNameDialogClosedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<EditCharNameDialogClosedDelegate>(ref onEditCharNameDialogClosed, comparand - value, comparand);
                } while ((object)tmp != (object)comparand);
            }
        }

        public InputField txtEditName;

        private bool result;
        private string newCharName;


        /// <summary>
        /// Call this before showing the dialog; nothing resets the state on Shown, so otherwise the
        /// values from the previous use are reported.
        /// </summary>
        public void SetCurrentCharName(string name)
        {
            txtEditName.text = name;

            // These defaults are what gets reported if the window is hidden without either button
            // being pressed.
            this.result = false;
            this.newCharName = name;
        }

        /// <summary>
        /// Raises the event only after the Hidden transition completes, passing whatever the last
        /// button press or SetCurrentCharName left behind.
        /// </summary>
        public void WindowTransitionCompleted(UIWindow win, UIWindow.VisualState state)
        {
            if (state == UIWindow.VisualState.Hidden)
            {
                if (this.onEditCharNameDialogClosed != null)
                    this.onEditCharNameDialogClosed(this, this.result, this.newCharName);
            }

        }

        public void ButtonConfirmClicked()
        {
            this.result = true;
            this.newCharName = this.txtEditName.text;

            this.Hide();
        }

        public void ButtonCancelClicked()
        {
            this.result = false;
            // The edited text is reported even on cancel, so subscribers must check the result
            // flag before using the name.
            this.newCharName = this.txtEditName.text;

            this.Hide();
        }

    }
}
