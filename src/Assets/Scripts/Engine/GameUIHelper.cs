/*
 * Shows a floating HUD text above a character. The effect type picks a color, and for some types a
 * localized label replaces the number. The text is then handed to the shared HudText component on
 * GameScene.Instance.
 */
using System.Text;
using UnityEngine;
using Zenvodor.XQuest1.Engine.Language;

namespace Assets.Scripts.Engine
{
    public class GameUIHelper
    {
        /// <summary>
        /// Kinds of floating text. Each one selects a color in CreateHudTextEffect, and six of them
        /// (Stun, Trap, Miss, LevelUp, Dodge, Critical) show a localized word in place of the
        /// number.
        /// </summary>
        public enum HudEffectTextTypes
        {
            Damage = 0,
            Gold,
            Heal,
            RestoreMagic,
            Stun,
            Trap,
            Miss,
            Dodge,
            Critical,
            LevelUp,
        }

        /// <summary>
        /// Builds and shows one floating text over charVisual. value is shown as a signed number
        /// unless the type swaps in a label, and a type with no matching branch keeps the starting
        /// white.
        /// </summary>
        public static void CreateHudTextEffect(HudEffectTextTypes textType, GameObject charVisual, int value)
        {
            // Colors in the branches below are written on a 0–255 scale; they only become proper
            // 0–1 Unity components after the division further down.
            Color textColor = new Color(255f, 255f, 255f);
            bool sound = false;

            if (textType == HudEffectTextTypes.Damage)
            {
                textColor = new Color(245f, 0f, 0f);
            }
            else if (textType == HudEffectTextTypes.Gold)
            {
                textColor = new Color(255f, 255f, 0f);
            }
            else if (textType == HudEffectTextTypes.Heal)
            {
                textColor = new Color(63f, 235f, 241f);
            }
            else if (textType == HudEffectTextTypes.RestoreMagic)
            {
                textColor = new Color(18f, 61f, 148f);
            }
            else if (textType == HudEffectTextTypes.Stun)
            {
                textColor = new Color(50f, 255f, 70f);
            }
            else if (textType == HudEffectTextTypes.Trap)
            {
                textColor = new Color(180f, 10f, 10f);
            }
            else if (textType == HudEffectTextTypes.Miss)
            {
                textColor = new Color(255f, 132f, 0f);
            }
            else if (textType == HudEffectTextTypes.Dodge)
            {
                textColor = new Color(10f, 251f, 33f);
            }
            else if (textType == HudEffectTextTypes.Critical)
            {
                textColor = new Color(255f, 3f, 245f);
            }
            else if (textType == HudEffectTextTypes.LevelUp)
            {
                textColor = new Color(0f, 255f, 255f);
            }

            // Scales every channel into 0–1 and forces full alpha. For example, Damage's 245, 0, 0
            // becomes about 0.96, 0, 0.
            textColor = new Color(textColor.r / 255f, textColor.g / 255f, textColor.b / 255f, 1f);

            // Only positive values get a plus sign, so 12 shows as "+12". Zero shows as "0", and a
            // negative keeps its own minus, as in "-3".
            string text = (value <= 0) ? string.Empty : "+";
            text += value.ToString();

            if (textType == HudEffectTextTypes.Damage)
                sound = true;

            // For these types the number built above is thrown away and the localized string is
            // shown instead.
            if (textType == HudEffectTextTypes.Stun)
                text = XRes.GetString("gameEffectStunned");
            else if (textType == HudEffectTextTypes.Trap)
                text = XRes.GetString("gameEffectTrap");
            else if (textType == HudEffectTextTypes.Miss)
                text = XRes.GetString("gameEffectMiss");
            else if (textType == HudEffectTextTypes.LevelUp)
                text = XRes.GetString("gameEffectLevelUp");
            else if (textType == HudEffectTextTypes.Dodge)
                text = XRes.GetString("gameEffectDodge");
            else if (textType == HudEffectTextTypes.Critical)
                text = XRes.GetString("gameEffectCritical");

            // These settings live on the one shared HudText object, so they are set again on every
            // call before NewText reads them.
            GameScene.Instance.HudText.FadeSpeed = 75f;
            GameScene.Instance.HudText.DelayStay = 0.4f;
            GameScene.Instance.HudText.CanReuse = false;
            // Damage is the only type that turns on sound. It also passes 40 rather than 35 as
            // this argument.
            GameScene.Instance.HudText.NewText(text, charVisual.transform, textColor, sound ? 40 : 35, 0.4f, 0.3f, 0.9f, bl_Guidance.Up);
        }
    }
}
