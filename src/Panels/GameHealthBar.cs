/*
 * Shows a value/max label and sizes a fill bar to pct, which is clamped to 0 to 100 percent of the
 * background width.
 */
using Zenvodor.XQuest1.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GameHealthBar : MonoBehaviour
    {
        public Text txtValue;
        public Image barBg;
        public Image barFill;

        public void SetValue(int value, int max, float pct)
        {
            try
            {
                if (pct > 100f)
                {
                    pct = 100f;
                }
                if (pct < 0f)
                {
                    pct = 0f;
                }
                this.txtValue.text = value + "/" + max;
                float num = this.barBg.rectTransform.rect.width;

                // The fill's sizeDelta.x is set to minus the width to remove. With a 200-wide
                // background, 25 percent gives 50, so x is -150; 100 percent gives x of 0.
                float num2 = num * pct / 100f;
                float x = num2 - num;
                this.barFill.rectTransform.sizeDelta = new Vector2(x, this.barFill.rectTransform.sizeDelta.y);
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error updating HP/MP bar: " + ex);
            }
        }
    }
}
