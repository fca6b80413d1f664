/*
 * Shows the online information text with its placeholder filled by the stored pass code, or "????"
 * when none is stored; any failure is written to Unity's error log.
 */
using Zenvodor.XQuest1.Online;
using UnityEngine;
using UnityEngine.UI;


namespace Zenvodor.XQuest1.Scenes
{
    public class OnlineInfoScene : Zenvodor.XQuest1.Panels.BaseUIScene
    {
        public Text txtInfo;


        public override void Start()
        {
            base.Start();

            try
            {
                string param = string.Format(Engine.Language.XRes.GetString("onlineInfoText"),
                    !string.IsNullOrEmpty(PCContext.PassCode) ? PCContext.PassCode : "????");
                txtInfo.text = param;
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error:" + ex);
            }
        }
    }
}
