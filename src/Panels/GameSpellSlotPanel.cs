/*
 * Holds one spell for an action-bar slot and shows its icon, looked up in the spells database by
 * image file name; a null spell hides the icon. Lookup errors are logged, and Spell is already
 * assigned when they happen.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class GameSpellSlotPanel : MonoBehaviour
    {
        public GameCardSpell Spell;

        public Image spellIcon;
        public void SetSpell(SpellsDatabase spellsDb, GameCardSpell spell)
        {
            try
            {
                this.Spell = spell;
                if (spell != null)
                {
                    this.spellIcon.sprite = spellsDb.GetByImageName(spell.GetImageFileNameNoPath()).Icon;
                }
                this.spellIcon.gameObject.SetActive(spell != null);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
    }
}
