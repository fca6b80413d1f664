/*
 * Shows a progress bar and a percentage label while GameScene loads asynchronously, then
 * deactivates its own object once loading is done.
 */
namespace Zenvodor.XQuest1.Scenes
{
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Panels;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class LoadingGameScene : BaseUIScene
    {
        public Image barFill;
        public Image barBg;
        public Text labelProgress;

        public override void Start()
        {
            base.Start();
            base.StartCoroutine(this.LoadGameScene());
        }

        /// <summary>
        /// The empty override means Back or Escape does nothing while the game scene loads.
        /// </summary>
        public override void ButtonBackClicked()
        {
        }

        private IEnumerator LoadGameScene()
        {
            yield return new WaitForSeconds(0.1f);
            // Starts after a 0.1 s delay; LoadSceneAsync activates the new scene when loading
            // ends, by default.
            AsyncOperation operation = SceneManager.LoadSceneAsync("GameScene");
            while (!operation.isDone)
            {
                // Adds 0.1 to the reported progress, and UpdateFillBar clamps the result to 1;
                // yield return 0 then waits one frame.
                this.UpdateFillBar(operation.progress + 0.1f);
                yield return 0;
            }
            base.gameObject.SetActive(false);
        }

        private void UpdateFillBar(float pct)
        {
            try
            {
                if (pct > 1f)
                {
                    pct = 1f;
                }
                // Example: pct 0.6 with an 800-unit background gives the label 60%, x 480 and
                // sizeDelta.x -320, so the fill is 320 units narrower than its anchored size.
                this.labelProgress.text = (pct * 100f).ToString("0") + "%";
                float width = this.barBg.rectTransform.rect.width;
                float x = width * pct;
                float y = x - width;
                this.barFill.rectTransform.sizeDelta = new Vector2(y, this.barFill.rectTransform.sizeDelta.y);
            }
            catch
            {
            }
        }
    }
}
