/*
 * Shows the settings dialog, fills its toggles from XQContext.Settings and writes them back after
 * the window has hidden. Start initialises XQContext and runs InitGUI once while playing. Music,
 * sound and language changes take effect at once through the toggle handlers. Dice, speed, camera,
 * quality and anti-aliasing choices are read back by LoadUISettings only inside SaveSettings.
 * WindowTransitionCompleted saves and then raises SettingsDialogClosed when the window reaches
 * Hidden, so each way of closing the dialog saves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenvodor.XQuest1.Common;
using Assets.Scripts.Engine;

namespace Zenvodor.XQuest1.Panels
{	
	public class SettingsDialog : BaseUIWindow
	{
		public delegate void SettingsDialogClosedDelegate(bool result);
	 	public event SettingsDialogClosedDelegate SettingsDialogClosed;

		//Components
		public Button btnClose;

		public Toggle chkMusic;
		public Toggle chkSfx;
		
		public Toggle chkGameplayDiceNone;
		public Toggle chkGameplayDiceNormal;
		public Toggle chkGameplayDiceLong;
		public Toggle chkGameplayCameraControls;
		public Toggle chkGameplayStaticEnemyCamera;
		public Toggle chkQualityLow;
		public Toggle chkQualityAANone;
		public Toggle chkQualityAA2X;
		public Toggle chkQualityAA4x;
		public Toggle chkGameplaySpeedNormal;
		public Toggle chkGameplaySpeedFast;
		public Toggle chkGameplaySpeedSuper;
		public Toggle chkLanguageEnglish;
		public Toggle chkLanguageItalian;
		public Toggle chkLanguageFrench;
		public Toggle chkLanguageGerman;
		public Toggle chkLanguageSpanish;
		public GameObject grpGameSpeed;
		public GameObject grpLanguage;

		//Members
		bool result = false;
		/// <summary>
		/// True while InitGUI assigns toggle values. Setting Toggle.isOn fires its value-changed
		/// handlers, and this flag lets the music and language handlers skip their side effects.
		/// </summary>
		private bool isLoadingUI = false;
		public bool IsSfxChanged = false;
		public bool IsHighlightChanged = false;

		protected override void Start()
		{
			base.Start();
			// Keeps XQContext initialisation and UI filling out of edit mode.
			if (Application.isPlaying)
			{
				XQContext.Initialize();
				InitGUI();
			}
		}
		
		private void InitGUI()
		{
			try
			{
				isLoadingUI = true;
				chkMusic.isOn = XQContext.Settings.IsMusicOn;
				chkSfx.isOn = XQContext.Settings.IsSoundOn;
				// Two flags are shown as three toggles; Normal is on only when neither flag is
				// set. Example: hidden false and long true turns on only Long.
				chkGameplayDiceNone.isOn = XQContext.Settings.IsDiceHidden;
				chkGameplayDiceLong.isOn = XQContext.Settings.IsDiceLongDisplay;
				chkGameplayDiceNormal.isOn = !XQContext.Settings.IsDiceHidden && !XQContext.Settings.IsDiceLongDisplay;
				chkGameplayCameraControls.isOn = XQContext.Settings.IsGameCameraControlsEnabled;
				chkGameplayStaticEnemyCamera.isOn = XQContext.Settings.IsEnemyCameraStaticGet();
				// Low quality is on only for level 0. The anti-aliasing toggles match 0, 2 or 4;
				// any other level leaves all three off.
				chkQualityLow.isOn = XQContext.Settings.QualityLevel == 0;
				chkGameplaySpeedFast.isOn = (XQContext.Settings.IsMovementsFast);
				chkGameplaySpeedSuper.isOn = (XQContext.Settings.IsMovementsSuper);
				chkGameplaySpeedNormal.isOn = (!(XQContext.Settings.IsMovementsFast) && !(XQContext.Settings.IsMovementsSuper));
				chkQualityAANone.isOn = XQContext.Settings.QualityAALevel == 0;
				chkQualityAA2X.isOn = XQContext.Settings.QualityAALevel == 2;
				chkQualityAA4x.isOn = XQContext.Settings.QualityAALevel == 4;
				chkLanguageEnglish.isOn = XQContext.Settings.AppLanguage == "en";
				chkLanguageItalian.isOn = XQContext.Settings.AppLanguage == "it";
				chkLanguageGerman.isOn = XQContext.Settings.AppLanguage == "de";
				chkLanguageFrench.isOn = XQContext.Settings.AppLanguage == "fr";
				chkLanguageSpanish.isOn = XQContext.Settings.AppLanguage == "es";

				SetActive(grpGameSpeed, true);
				// The language group shows only if SetFromMainMenu ran before Start.
				SetActive(grpLanguage, isFromMainMenu);
			}
			catch (Exception ex)
			{
				LogHelper.LogException(ex);
			}
			finally
			{
				// Reset in finally so an exception cannot leave the handlers muted.
				isLoadingUI = false;
			}
		}

		private bool isFromMainMenu = false;
		/// <summary>
		/// Must be called before the dialog is shown. Show applies the group visibility again
		/// because InitGUI runs only once.
		/// </summary>
		public void SetFromMainMenu()
		{
			isFromMainMenu = true;
		}

		public override void Show()
		{
			base.Show();
			SetActive(grpLanguage, isFromMainMenu);
		}

		public void WindowTransitionCompleted(UIWindow win, UIWindow.VisualState state)
		{
			if (state == UIWindow.VisualState.Hidden)
			{
				SaveSettings();
				if (SettingsDialogClosed != null)
				{
					SettingsDialogClosed(result);
				}
			}
		}

		private void SaveSettings()
		{
			try
			{
				// Toggle states are copied into the settings before saving, and quality settings
				// are applied afterwards.
				LoadUISettings();
				XQContext.Settings.Save();
				XQContext.ApplyQualitySettings();
			}
			catch (Exception ex)
			{
				LogHelper.LogException(ex);
			}
		}

		/// <summary>
		/// Each group is read by priority: dice None before Long, speed Fast before Super,
		/// anti-aliasing 2X before 4x. A group with none of these toggles on falls to its default:
		/// normal dice, normal speed, quality 1 and anti-aliasing 0. Music, sound and language are
		/// not written here.
		/// </summary>
		private void LoadUISettings()
		{
			XQContext.Settings.IsGameCameraControlsEnabled = chkGameplayCameraControls.isOn;
			XQContext.Settings.IsEnemyCameraStatic = chkGameplayStaticEnemyCamera.isOn;

			if (chkGameplayDiceNone.isOn)
			{
				XQContext.Settings.IsDiceHidden = true;
				XQContext.Settings.IsDiceLongDisplay = false;
			}
			else if (chkGameplayDiceLong.isOn)
			{
				XQContext.Settings.IsDiceHidden = false;
				XQContext.Settings.IsDiceLongDisplay = true;
			}
			else
			{
				XQContext.Settings.IsDiceHidden = false;
				XQContext.Settings.IsDiceLongDisplay = false;
			}

			if (chkGameplaySpeedFast.isOn)
			{
				XQContext.Settings.IsMovementsFast = true;
				XQContext.Settings.IsMovementsSuper = false;
			}
			else if (chkGameplaySpeedSuper.isOn)
			{
				XQContext.Settings.IsMovementsFast = false;
				XQContext.Settings.IsMovementsSuper = true;
			}
			else
			{
				XQContext.Settings.IsMovementsFast = false;
				XQContext.Settings.IsMovementsSuper = false;
			}

			if (chkQualityLow.isOn)
			{
				XQContext.Settings.QualityLevel = 0;
			}
			else
			{
				XQContext.Settings.QualityLevel = 1;
			}

			if (chkQualityAA2X.isOn)
			{
				XQContext.Settings.QualityAALevel = 2;
			}
			else if (chkQualityAA4x.isOn)
			{
				XQContext.Settings.QualityAALevel = 4;
			}
			else
			{
				XQContext.Settings.QualityAALevel = 0;
			}
		}

		/// <summary>
		/// Checks Italian, French, German and Spanish in that order, otherwise English. The chosen
		/// code also becomes XQContext.CurrentCulture.
		/// </summary>
		private void LoadLanguageUI()
		{
			if (chkLanguageItalian.isOn)
			{
				XQContext.Settings.AppLanguage = "it";
			}
			else if (chkLanguageFrench.isOn)
			{
				XQContext.Settings.AppLanguage = "fr";
			}
			else if (chkLanguageGerman.isOn)
			{
				XQContext.Settings.AppLanguage = "de";
			}
			else if (chkLanguageSpanish.isOn)
			{
				XQContext.Settings.AppLanguage = "es";
			}
			else
			{
				XQContext.Settings.AppLanguage = "en";
			}
			XQContext.CurrentCulture = XQContext.Settings.AppLanguage;
		}

		//################
		//## EVENT       #
		//################
		#region EVENT
		public void ToggleMusicValueChanged(bool value)
		{
			try
			{
				// Turning music off stops game music when a GameScene instance exists, otherwise
				// the MusicManager's music; turning it on plays the matching one.
				if (!isLoadingUI)
				{
					XQContext.Settings.IsMusicOn = chkMusic.isOn;
					//Play/stop music
					if (!XQContext.Settings.IsMusicOn)
					{
						if (GameScene.Instance != null)
						{
							GameScene.Instance.StopGameMusic();
						}
						else
						{
							MusicManager.Instance.StopMusic();
						}
					}
					else
					{
						if (GameScene.Instance != null)
						{
							GameScene.Instance.PlayGameMusic();
						}
						else
						{
							MusicManager.Instance.PlaySceneMusic();
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogException(ex);
			}
		}

		public void ToggleSfxValueChanged(bool value)
		{
			try
			{
				// Unlike the other handlers, this one has no isLoadingUI check. It applies the
				// sound setting to the scene at once and records the change in IsSfxChanged.
				XQContext.Settings.IsSoundOn = chkSfx.isOn;
				UIHelper.InitSceneSfx();
				IsSfxChanged = true;
			}
			catch (Exception ex)
			{
				LogHelper.LogException(ex);
			}
		}

		public void ToggleLanguageValueChanged(bool value)
		{
			try
			{
				if (!isLoadingUI)
				{
					// Only the toggle being switched on acts; the off event of the previous
					// language is ignored.
					if (value)
					{
						string prevCulture = XQContext.CurrentCulture;
						LoadLanguageUI();
						// Culture resources reload only when the code actually changes, and a null
						// previous culture counts as a change.
						if (prevCulture == null || prevCulture != XQContext.CurrentCulture)
						{
							XQContext.CultureChanged();
							UIHelper.LoadCurrentSceneLanguageResources();
							LogHelper.LogDebug ("Culture changed to: " + XQContext.CurrentCulture);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogException(ex);
			}
		}		

		/// <summary>
		/// Hiding leads to WindowTransitionCompleted, which still saves the settings.
		/// </summary>
		public void ButtonCancelClicked()
		{
			result = false;
			Hide();
		}

		#endregion
	}
}
