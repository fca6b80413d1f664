/*
 * Review prompt that records whether the player answered yes, no or later and raises
 * MainReviewDialogClosed once its hide transition has finished. Each Show resets the answer to
 * Later, and each button sets the answer before hiding, so subscribers read DialogResult after the
 * window is fully hidden, not at the moment of the click.
 */
namespace Zenvodor.XQuest1.Panels
{
    using System;
    using Common;
    using Engine.Language;
    using UnityEngine;
    using UnityEngine.UI;

    public class MainReviewDialog : BaseUIWindow
    {
        /// <summary>
        /// Stays Later after Show unless the Yes or No button is pressed.
        /// </summary>
        public MainReviewDialogResults DialogResult;

        public delegate void MainReviewDialogClosedDelegate();

        public enum MainReviewDialogResults
        {
            Later,

            No,

            Yes
        }

        private MainReviewDialogClosedDelegate mainReviewDialogClosed;

        /// <summary>
        /// Add and remove use a compare-exchange retry loop: the combined or reduced delegate is
        /// stored only if the field still holds the value just read, otherwise the loop reads the
        /// new value and tries again. This way, concurrent subscriptions do not overwrite each
        /// other.
        /// </summary>
        public event MainReviewDialogClosedDelegate MainReviewDialogClosed
        {
            add
            {
                MainReviewDialogClosedDelegate dlgt;
                MainReviewDialogClosedDelegate tmp = this.mainReviewDialogClosed;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.mainReviewDialogClosed, (MainReviewDialogClosedDelegate)Delegate.Combine(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
            remove
            {
                MainReviewDialogClosedDelegate dlgt;
                MainReviewDialogClosedDelegate tmp = this.mainReviewDialogClosed;
                do
                {
                    dlgt = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange(ref this.mainReviewDialogClosed, (MainReviewDialogClosedDelegate)Delegate.Remove(dlgt, value), tmp);
                } while (tmp != dlgt);
            }
        }

        public override void Show()
        {
            // The answer is reset after the base Show has run, on every opening.
            base.Show();

            // ReSharper disable once ArrangeMethodOrOperatorBody
            this.InitGUI();
        }

        private void InitGUI()
        {
            try
            {
                this.DialogResult = MainReviewDialogResults.Later;
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex);
            }
        }

        public void ButtonYesClicked()
        {
            this.DialogResult = MainReviewDialogResults.Yes;
            this.Hide();
        }

        public void ButtonNoClicked()
        {
            this.DialogResult = MainReviewDialogResults.No;
            this.Hide();
        }

        public void ButtonLaterClicked()
        {
            this.DialogResult = MainReviewDialogResults.Later;
            this.Hide();
        }

        /// <summary>
        /// Only a transition into Hidden raises the closed event, so showing the dialog never
        /// notifies subscribers; with no subscriber nothing happens.
        /// </summary>
        public void WindowTransitionCompleted(UIWindow win, UIWindow.VisualState state)
        {
            if (state == UIWindow.VisualState.Hidden)
            {
                // ReSharper disable once ArrangeMethodOrOperatorBody
                if (this.mainReviewDialogClosed != null)
                {
                    this.mainReviewDialogClosed();
                }
            }
        }
    }
}
