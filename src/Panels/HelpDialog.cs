/*
 * Window whose start runs the base window's startup, then its own GUI setup step.
 */
using UnityEngine;

// XQ: 3.0.1. #23 & #2
namespace Zenvodor.XQuest1.Panels
{
    public class HelpDialog : BaseUIWindow
    {
        protected override void Start()
        {
            base.Start();

            InitGUI();
        }


        private void InitGUI()
        {
        }
    }
}
