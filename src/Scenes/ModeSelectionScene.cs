/*
 * Lets the player pick the normal or hardcore game mode. On start, both descriptions are filled
 * from localised strings. Either button stores its mode number in XQContext.TmpGameMode and then
 * moves on to TeamSelectionScene.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Panels;
using UnityEngine;
using UnityEngine.UI;


namespace Zenvodor.XQuest1.Scenes
{
    public class ModeSelectionScene : BaseUIScene
    {
        public Text txtNormalDesc, txtHardcoreDesc;


        public override void Start()
        {
            base.Start();

            InitGUI();
        }


        private void InitGUI()
        {
            try
            {
                SetText(txtNormalDesc, XUIRes.GetString("modeselectionnormaldesc"));
                // The hardcore description's format placeholder is filled with 20.
                SetText(txtHardcoreDesc, string.Format(XUIRes.GetString("modeselectionhardcoredesc"), 20));
            }
            catch (System.Exception ex)
            {
                LogHelper.LogDebug("ERROR: " + ex);
            }
        }


        public void ButtonNormalClicked()
        {
            StartGame(0);
        }


        public void ButtonHardcoreClicked()
        {
            StartGame(1);
        }


        /// <summary>
        /// Mode 0 is normal and 1 is hardcore; the mode is stored before navigating away from this
        /// scene.
        /// </summary>
        private void StartGame(int gameMode)
        {
            try
            {
                XQContext.TmpGameMode = gameMode;
                NavigateTo("TeamSelectionScene", false);
            }
            catch (System.Exception ex)
            {
                HandleException(ex);
            }
        }
    }
}
