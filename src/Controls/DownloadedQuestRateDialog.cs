/*
 * Shows a rating dialog for a downloaded quest and reports the chosen rating once the window has
 * finished hiding. A rating button stores its value and hides the window, and the Hidden
 * transition then raises DownloadedQuestRateDialogClosed with that value. Each Shown transition
 * resets the rating to 0, so a hide that did not come from a rating button reports 0.
 */
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Quest;
using UnityEngine;
using UnityEngine.UI;

/* ===========================================================================
 * DownloadedQuestRateDialog
 * ---------------------------------------------------------------------------
 * 
 * Log of modifications:
 *  - 2018-07-07 Creada versión 1.14 (XQ4.7)
 *   
 * ===========================================================================*/
namespace Zenvodor.XQuest1.Controls
{
    public class DownloadedQuestRateDialog : Panels.BaseUIWindow
    {
        public delegate void DownloadedQuestRateDialogClosedDelegate(DownloadedQuestRateDialog dlg, int rating);

        private DownloadedQuestRateDialogClosedDelegate onDownloadedQuestRateDialogClosed;


        /// <summary>
        /// Subscribers are added and removed with a compare-and-swap loop: if another thread
        /// changed the delegate between the read and the exchange, the loop retries against the
        /// newer value so no subscription is lost.
        /// </summary>
        public event DownloadedQuestRateDialogClosedDelegate DownloadedQuestRateDialogClosed
        {
            add
            {
                DownloadedQuestRateDialogClosedDelegate tmp = onDownloadedQuestRateDialogClosed;
                DownloadedQuestRateDialogClosedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<DownloadedQuestRateDialogClosedDelegate>(ref onDownloadedQuestRateDialogClosed, comparand + value, comparand);
                } while ((object)tmp != (object)comparand);
            }
            remove
            {
                DownloadedQuestRateDialogClosedDelegate tmp = onDownloadedQuestRateDialogClosed;
                DownloadedQuestRateDialogClosedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<DownloadedQuestRateDialogClosedDelegate>(ref onDownloadedQuestRateDialogClosed, comparand - value, comparand);
                } while ((object)tmp != (object)comparand);
            }
        }

        public Text txtTitle;
        public Text txtBody;

        private int rating;

        /// <summary>
        /// The event is raised only when the Hidden transition completes, so subscribers see the
        /// window already closed.
        /// </summary>
        public void WindowTransitionCompleted(UIWindow win, UIWindow.VisualState state)
        {
            if (state == UIWindow.VisualState.Hidden)
            {
                if (this.onDownloadedQuestRateDialogClosed != null)
                    this.onDownloadedQuestRateDialogClosed(this, this.rating);
            }
            else if (state == UIWindow.VisualState.Shown)
            {
                // The reset runs on every show, so a rating from an earlier opening never leaks
                // into the next close.
                this.rating = 0;
            }
        }

        /// <summary>
        /// The value is stored as given, with no range check, and is only reported after Hide
        /// finishes its transition.
        /// </summary>
        public void ButtonRatingClicked(int rating)
        {
            this.rating = rating;

            this.Hide();
        }

    }
}
