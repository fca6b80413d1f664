/*
 * Holds one effect icon together with the card and index it stands for. SetEffect fills and shows
 * it; ClearEffect drops the card, resets the index to zero and hides it, keeping the last sprite.
 */
using Zenvodor.XQuest1.Domain.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GameCharInfoEffectPanel : MonoBehaviour
    {
        public Image Icon;
        public bool IsSpell;
        public GameCard Card;
        public int CardIdx;
        public void ClearEffect()
        {
            this.Card = null;
            this.CardIdx = 0;
            base.gameObject.SetActive(false);
        }

        public void SetEffect(Sprite sprite, bool isSpell, GameCard card, int cardIdx)
        {
            this.Icon.sprite = sprite;
            this.IsSpell = isSpell;
            this.Card = card;
            this.CardIdx = cardIdx;
            base.gameObject.SetActive(true);
        }
    }
}
