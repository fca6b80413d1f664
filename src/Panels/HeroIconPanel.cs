/*
 * Drives one character portrait tile whose look and behaviour depend on a mode chosen through
 * SetMode. SetMode must run before SetCharacter because it stores the mode, fetches the Animator
 * and, in Game mode only, collects the effect slots that UpdateStats fills. SetCharacter stores
 * the character and rebuilds the whole tile: sprite, name, race, skull overlay, health bar, effect
 * slots, duration counter, action icons, disabled overlay and highlight. The IsSelected and
 * IsDisabled setters redraw only when the value changes. Clicks on the tile or on an effect slot
 * are forwarded to subscribers through the two events.
 */
using Zenvodor.XQuest1.Common;
using Assets.Scripts.Domain.Database;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class HeroIconPanel : BaseUI
    {

	#region Events

	public delegate void CharIconClickedDelegate(HeroIconPanel sender);
        private CharIconClickedDelegate _CharIconClicked;
        /// <summary>
        /// The add and remove accessors wrap a private delegate field, which ButtonClicked invokes
        /// with this tile.
        /// </summary>
        public event CharIconClickedDelegate CharIconClicked
        {
            add { _CharIconClicked += value; }
            remove { _CharIconClicked -= value; }
        }

        public delegate void CharIconEffectClickedDelegate(LevelCharacter character, bool isSpell, Domain.Cards.GameCard card);

        private CharIconEffectClickedDelegate _CharIconEffectClicked;
        /// <summary>
        /// Subscribers receive the character, whether the slot holds a spell or an item, and the
        /// card from the clicked slot.
        /// </summary>
        public event CharIconEffectClickedDelegate CharIconEffectClicked
        {
            add { _CharIconEffectClicked += value; }
            remove { _CharIconEffectClicked -= value; }
        }


        #endregion

        #region Public Properties

        public Image iconHighlight;

        public Image iconDisabled;

        /// <summary>
        /// Testo in sovraimpressione all'icona in caso di disabilitazione
        /// </summary>
        public Text txtDisabled;

        public Image iconDead;

        public Image icon;

        public GameHealthBar hpBar;

        public Transform stepsPanel;

        public Text txtStepsCount;

        public Transform durationPanel;

        public Text txtDurationTurns;

        public Transform namePanel;

        public Text txtCharName;

        public Text txtCharRace;

        public GameObject CharEffectsRightPanel;   

        /// <summary>
        /// Stays null unless SetMode ran in Game mode, so UpdateStats fills no effect slots in the
        /// other modes.
        /// </summary>
        private GameCharInfoEffectPanel[] effectsIcons;

        public LevelCharacter CurrentChar;

        public Image ActionAttackIcon;

        public Image ActionMoveIcon;

        public AudioSource ClickAudio;

        /// <summary>
        /// Fetched in SetMode; until then PlaySelectionAnimation has no Animator and does nothing.
        /// </summary>
        Animator SelectionAnimator;

        #endregion

        #region Private members

        private bool _isDisabled;  
        /// <summary>
        /// Disabilita visivamente l'icona con un effetto grafico e previene l'interazione
        /// </summary>
        public bool IsDisabled
        {
            get
            {
                return _isDisabled;
            }
            set
            {
                // Assigning the current value again skips the redraw.
                if (_isDisabled != value)
                {
                    _isDisabled = value;
                    UpdateIsDisabled();
                }
            }
        }

        private bool _isSelected;
        /// <summary>
        /// Se true, esegue le animazioni di highlight dell'icona
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    UpdateIsSelected();
                }
            }
        }

        /// <summary>
        /// Read by UpdateIsSelected, UpdateIsDisabled, InitGUI and UpdateActionIcons; before
        /// SetMode it holds the enum default, HeroesManagement.
        /// </summary>
        CharIconPanelModes mode;

        #endregion


        /// <summary>
        /// Init del pannello dell'icona per la modalità specificata
        /// </summary>
        /// <param name="mode"></param>
        public void SetMode(CharIconPanelModes mode)
        {
            this.mode = mode;
            SelectionAnimator = transform.GetComponent<Animator>();
            // Only Game mode collects effect slots; the other modes hide the effects panel and the
            // health bar.
            switch (mode)
            {
                case CharIconPanelModes.HeroesManagement:
                    SetActive(namePanel, false);
                    SetActive(hpBar.transform, false);
                    CharEffectsRightPanel.SetActive(false);
                    if (SelectionAnimator != null)
                    {
                        SelectionAnimator.enabled = true;
                    }
                    break;
                case CharIconPanelModes.TeamSelection:
                    SetActive(namePanel, false);
                    if (hpBar != null)
                    {
                        SetActive(hpBar.transform, false);
                    }
                    if (CharEffectsRightPanel != null)
                    {
                        CharEffectsRightPanel.SetActive(false);
                    }
                    if (SelectionAnimator != null)
                    {
                        SelectionAnimator.enabled = false;
                    }
                    break;
                case CharIconPanelModes.Game:
                    // In Game mode the highlight is drawn at alpha 0.85 and the portrait at 0.8,
                    // so both are slightly see-through.
                    iconHighlight.color = new Color(1, 1, 1, 0.85f);
                    icon.color = new Color(1, 1, 1, 0.8f);
                    SetActive(namePanel, false);

                    LoadEffectsIcons(CharEffectsRightPanel);

                    if (SelectionAnimator != null)
                    {
                        SelectionAnimator.enabled = false;
                    }
                    break;
                case CharIconPanelModes.ShopFilters:
                    SetActive(namePanel, false);
                    SetActive(hpBar.transform, false);
                    CharEffectsRightPanel.SetActive(false);
                    if (SelectionAnimator != null)
                    {
                        SelectionAnimator.enabled = true;
                    }
                    break;
                default:
                    break;
            }

            // Every mode starts with the action icons, the steps counter and the duration counter
            // hidden; UpdateActionIcons and UpdateStats show them again when the character needs
            // them.
            SetActive(ActionAttackIcon, false);
            SetActive(ActionMoveIcon, false);
            SetActive(stepsPanel, false);
            SetActive(durationPanel, false);
            // In ShopFilters mode the click sound object keeps whatever state it already had.
            if (mode != CharIconPanelModes.ShopFilters)
            {
                SetActive(ClickAudio, XQContext.Settings.IsSoundOn);

            }
        }

        /// <summary>
        /// Carica le icone degli effetti in gioco sovrimpresse all'immagine dell'eroe
        /// </summary>
        private void LoadEffectsIcons(GameObject panel)
        {
           
            // Unity's GetComponentsInChildren returns only active children by default. Each slot
            // found is emptied so that no old effect stays visible before UpdateStats refills the
            // slots.
            effectsIcons = panel.GetComponentsInChildren<GameCharInfoEffectPanel>();
            if (effectsIcons != null)
            {
                for (int i = 0; i < effectsIcons.Length; i++)
                {
                    effectsIcons[i].ClearEffect();
                }
            }

        }

        /// <summary>
        /// Init del personaggio
        /// </summary>
        public void SetCharacter(CharIconDatabase iconsDb, LevelCharacter character)
        {
            // The character has to be set before InitGUI, because every update step reads
            // CurrentChar.
            CurrentChar = character;
            InitGUI(iconsDb);
        }
        /// <summary>
        /// Gestisce l'hightlight dell'icona in stato selezionato
        /// </summary>
        private void UpdateIsSelected()
        {
            // The highlight follows the selection in every mode, but the zoom animation plays only
            // outside Game mode.
            iconHighlight.gameObject.SetActive(_isSelected);
            if (mode == CharIconPanelModes.TeamSelection || mode == CharIconPanelModes.HeroesManagement || mode == CharIconPanelModes.ShopFilters)
            {
                PlaySelectionAnimation();
            }
        }

        /// <summary>
        /// Avvia l'animazione di selezione sull'eroe 
        /// </summary>
        private void PlaySelectionAnimation()
        {
            try
            {
                if (SelectionAnimator != null)
                {
                    // Plays the "ZoomIn" state when selected and the "ZoomOut" state otherwise. An
                    // error from Play is logged and not thrown.
                    SelectionAnimator.Play(IsSelected ? "ZoomIn" : "ZoomOut");
                }
            }
            catch (Exception ex) { Debug.LogError("Error: " + ex.ToString()); }
        }

        private void UpdateIsDisabled()
        {
            // Only the two roster modes show the disabled overlay and its text. In other modes the
            // overlay is forced off and txtDisabled is left as it was.
            if (mode == CharIconPanelModes.TeamSelection || mode == CharIconPanelModes.HeroesManagement)
            {
                SetActive(iconDisabled, _isDisabled);
                SetActive(txtDisabled, _isDisabled);
            }
            else
            {
                SetActive(iconDisabled, false);
            }


        }

        #region GUI Update

        private void InitGUI(CharIconDatabase iconsDb)
        {
            try
            {
                // Icona
                CharIconDbItem dbItem = iconsDb.GetByImageName(CurrentChar.GetIconFileNoPath());
                // The database is searched by the icon file name without its path. If no entry
                // matches, the sprite becomes null.
                icon.sprite = dbItem == null ? null : dbItem.Icon;

                // Name
                if (txtCharName != null)
                {
                    txtCharName.text = CurrentChar.Name;
                }

                // Race
                if (CurrentChar is Hero && mode == CharIconPanelModes.TeamSelection)
                {
                    // The race label is filled only for heroes in TeamSelection mode.
                    Hero hero = (Hero)CurrentChar;
                    if (txtCharRace != null)
                    {
                        txtCharRace.text = HeroStatsHelper.GetHeroRaceName(hero.HeroType);
                    }
                }

                // Skull Icon
                if (iconDead != null)
                {
                    if (mode == CharIconPanelModes.HeroesManagement)
                    {
                        // The skull shows only in HeroesManagement mode, and only for a character
                        // that is not currently playing.
                        iconDead.gameObject.SetActive(!CurrentChar.IsPlaying);
                    }
                    else
                    {
                        iconDead.gameObject.SetActive(false);
                    }
                }
                // These run in order inside one try block, so an exception stops the later steps
                // and is only logged.
                UpdateStats();
                UpdateActionIcons();
                UpdateIsDisabled();

                if (iconHighlight != null)
                {
                    // Highlight follows _isSelected on every rebind.
                    iconHighlight.gameObject.SetActive(_isSelected);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Update the healthbar
        /// </summary>
        public void UpdateStats()
        {
            try
            {
                if (CurrentChar != null)
                {
                    if (hpBar != null)
                    {
                        hpBar.SetValue(
                            CurrentChar.CurrentHealthPoints,
                            CurrentChar.GetMaxHealthPoints(), CurrentChar.GetCurrentHealthPct());
                    }

                    // Slots are filled in priority order: active spell effects first, then the
                    // low-health passive, then item effects, and any slot left over is cleared.
                    // Example with 5 slots, 2 spell effects, the passive active and 3 item
                    // effects: slots 0 and 1 get the spells, slot 2 gets the passive, slots 3 and
                    // 4 get items 0 and 1, and item 2 is not shown.
                    if (effectsIcons != null)
                    {
                        int iconIndex = 0;
                        // Update Spell Effect Icons
                        if (CurrentChar.SpellEffects != null && CurrentChar.SpellEffects.Count > 0)
                        {
                            for (int i = 0; i < CurrentChar.SpellEffects.Count; i++)
                            {
                                if (iconIndex < effectsIcons.Length)
                                {
                                    var spell = CurrentChar.SpellEffects[i];
                                    var key = spell.GetImageFileNameNoPath();
                                    // The last argument is the index in the source list, not the
                                    // slot index. A missing database entry gives a null icon.
                                    effectsIcons[iconIndex].SetEffect(spellsDb.GetByImageName(key)?.Icon, true, spell, i);
                                }
                                else
                                {
                                    break;
                                }
                                iconIndex++;
                            }
                        }

                        // Passiva attiva ?
                        if (iconIndex < effectsIcons.Length)
                        {
                            // E' passiva ?
                            var spell = CurrentChar.Spells.Where(x => x.Effect.IncreaseAttackDiceUnder30PctHP > 0).FirstOrDefault();
                            // The first spell with a positive IncreaseAttackDiceUnder30PctHP bonus
                            // counts as active only while health is at or below 30 percent. It is
                            // passed with index 0 because it is not taken from SpellEffects.
                            if (spell != null && CurrentChar.GetCurrentHealthPct() <= 30f)
                            {
                                var key = spell.GetImageFileNameNoPath();
                                effectsIcons[iconIndex].SetEffect(spellsDb.GetByImageName(key)?.Icon, true, spell, 0);
                                iconIndex++;
                            }
                        }

                      // Update Item Effect Icons
                        if (CurrentChar.ItemEffects != null && CurrentChar.ItemEffects.Count > 0)
                        {
                            for (int i = 0; i < CurrentChar.ItemEffects.Count; i++)
                            {
                                if (iconIndex < effectsIcons.Length)
                                {
                                    var item = CurrentChar.ItemEffects[i];
                                    var key = item.GetImageFileNameNoPath();
                                    effectsIcons[iconIndex].SetEffect(itemsDb.GetByImageName(key)?.Icon, false, item, i);
                                }
                                else
                                {
                                    break;
                                }
                                iconIndex++;
                            }
                        }

                        // Empties the slots left over from a previous update that had more
                        // effects.
                        for (int i = iconIndex; i < effectsIcons.Length; i++)
                        {
                            effectsIcons[i].ClearEffect();
                        }
                    }

                    // A summoned non-hero's remaining turns take precedence over transformation
                    // turns. If neither applies, the counter is hidden.
                    if (!CurrentChar.IsHero && CurrentChar.EvocationTurns > 0)
                    {
                        SetActive(durationPanel, true);
                        txtDurationTurns.text = CurrentChar.EvocationTurns.ToString();
                    }
                    else if (CurrentChar.IsTransformed && CurrentChar.TransformationTurns > 0)
                    {
                        SetActive(durationPanel, true);
                        txtDurationTurns.text = CurrentChar.TransformationTurns.ToString();
                    }
                    else
                    {
                        SetActive(durationPanel, false);
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Update the action icons and the steps count
        /// </summary>
        public void UpdateActionIcons()
        {
            try
            {
                if ((CurrentChar != null) && (mode == CharIconPanelModes.Game))
                {
                    // Only in Game mode, and only for heroes and hero creatures. For other
                    // characters these icons stay as SetMode left them, which is hidden.
                    if (CurrentChar.IsHero || CurrentChar.IsHeroCreature)
                    {
                        bool isMovementAllowed = CurrentChar.IsMovementAllowed();
                        int stepscount = CurrentChar.CurrentMovementSteps;

                        SetActive(ActionAttackIcon, CurrentChar.HasAttackOrSearchActions());
                        SetActive(ActionMoveIcon, isMovementAllowed);

                        // The steps panel appears together with the move icon. The count text is
                        // written even when the panel is hidden.
                        SetActive(stepsPanel, isMovementAllowed);
                        if (txtStepsCount != null)
                        {
                            txtStepsCount.text = stepscount.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Notifica al panel manager che l'utente ha cliccato sull'icona
        /// </summary>
        public void ButtonClicked()
        {
            // Does nothing when no handler is subscribed.
            if (_CharIconClicked != null)
            {
                _CharIconClicked(this);
            }
        }

        /// <summary>
        /// Notifica al panel manager che l'utente ha cliccato sull'icona di un effetto
        /// </summary>
        public void EffectsIconClicked(GameCharInfoEffectPanel effect)
        {
            if (_CharIconEffectClicked != null)
            {
                // Reads IsSpell and Card from the clicked slot and passes them on with the current
                // character.
                _CharIconEffectClicked(CurrentChar, effect.IsSpell, effect.Card);
            }
        }

        /// <summary>
        /// I tipi di icone 
        /// </summary>
        public enum CharIconPanelModes
        {
            /// <summary>
            /// This first member is also the value of mode before SetMode is called.
            /// </summary>
            HeroesManagement,
            TeamSelection,
            Game,
            ShopFilters
        }


        #region DAO

        /// <summary>
        /// Looked up by image file name in UpdateStats to find the icons for spell and item
        /// effects.
        /// </summary>
        public SpellsDatabase spellsDb;
        public ItemsDatabase itemsDb;

        #endregion
    }
}
