using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// Base of every screen script (one per Unity scene; the scene is named after the class).
    /// Start sets up the shared context, the texts, the sounds and the music of the screen; the back
    /// key (Escape) calls ButtonBackClicked unless something already acted on it this frame
    /// (InputContext.IsEscKeyConsumed).
    /// <para>
    /// Navigation keeps the way back in XQContext.ScenesStack. NavigateTo(scene, true) opens a
    /// screen that Back leaves again: the current screen is pushed as the place to return to.
    /// NavigateTo(scene, false) goes on to the next step of a flow and records nothing, so Back from
    /// there returns to the screen that opened the flow. NavigateBack pops that screen (the main
    /// menu, the root, when the stack is empty); reaching the main menu clears the stack. So the
    /// ways back are: QuestList, QuestLoadGame, Marketplace, Achievements, Info, ModeSelection,
    /// TeamSelection and QuestHub (after its confirmation) lead to MainMenu; OnlineDownloadQuests
    /// to QuestList; OnlineInfo to OnlineDownloadQuests; HeroesManagement and ShopEquipment to
    /// QuestHub; QuestEnd to the screen recorded before the game started (MainMenu when the game
    /// was opened from the hub or a saved slot, both of which record nothing). TeamSelection's
    /// RemoveScenesFromStack("QuestListScene") therefore finds nothing to remove on the normal
    /// path; it only guarantees that Back from the hub never returns to the quest list.
    /// </para>
    /// </summary>
    public class BaseUIScene : BaseUI, ISceneBuiltHandler
    {
        /// <summary>
        /// The root screen.
        /// </summary>
        private const string MAIN_MENU_SCENE = "MainMenuScene";

        /// <summary>
        /// The screen that loads the game scene.
        /// </summary>
        private const string LOADING_GAME_SCENE = "LoadingGameScene";

        /// <summary>
        /// Spell categories a hero can choose from (the choices of SpellsCategoriesSelectionWindow).
        /// </summary>
        private const int SPELL_CATEGORIES_COUNT = 5;

        /// <summary>
        /// Equipment slots of the heroes screen, one per equipment category.
        /// </summary>
        private const int EQUIP_SLOTS_COUNT = 6;

        /// <summary>
        /// The screen's fader, if it has one.
        /// </summary>
        public SceneFader sceneFader;

        /// <summary>
        /// The panel that shows the help pages (CheckGameHelp), if the screen has one.
        /// </summary>
        public HelpPanel helpPanel;

        /// <summary>
        /// The prefab of the confirm and alert dialogs.
        /// </summary>
        public GameObject confirmDialogPrefab;

        /// <summary>
        /// The alert dialog while one is open (null otherwise).
        /// </summary>
        protected ConfirmDialog alertDlg;

        /// <summary>
        /// True once the screen has asked to leave; further navigation is ignored.
        /// </summary>
        protected bool isInTransition;

        /// <summary>
        /// The music track of the screen; null keeps whatever music is playing.
        /// </summary>
        protected virtual string SceneMusic
        {
            get { return null; }
        }

        /// <summary>
        /// Loads the shared context (once), the texts in the current language, the sound setting of
        /// the buttons and the screen music, then fades the screen in.
        /// </summary>
        public virtual void Start()
        {
            try
            {
                XQContext.Initialize();
                UIHelper.LoadCurrentSceneLanguageResources();
                UIHelper.InitSceneSfx();

                string music = SceneMusic;
                if (!string.IsNullOrEmpty(music))
                {
                    MusicManager.Instance.PlaySceneMusic(music);
                }

                // The fader's FadeOut clears its cover, revealing the screen.
                if (sceneFader != null)
                {
                    sceneFader.FadeOut();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Lays out the lists of the screen's data (the scene builder leaves lists empty): a panel
        /// with its icon per spell category in the category selection, and the equipment slots of
        /// the heroes screen.
        /// </summary>
        void ISceneBuiltHandler.OnSceneBuilt()
        {
            foreach (SpellsCategoriesSelectionWindow win in GetComponentsInChildren<SpellsCategoriesSelectionWindow>(true))
            {
                var icons = new List<ItemSelectableIconPanel>(win.categoriesIcons);
                FillSceneList(icons, SPELL_CATEGORIES_COUNT, win.transform, "CategoryPanel");
                win.categoriesIcons = icons.ToArray();
                win.categoriesPanels = icons.ConvertAll(icon => icon.transform).ToArray();
            }

            foreach (HeroDetailsEquipmentPanel panel in GetComponentsInChildren<HeroDetailsEquipmentPanel>(true))
            {
                FillSceneList(panel.equippedItemsPanels, EQUIP_SLOTS_COUNT, panel.transform, "EquipSlot");
            }
        }

        /// <summary>
        /// Adds blank children carrying a T to a list of the scene data until it holds count.
        /// </summary>
        protected static void FillSceneList<T>(List<T> list, int count, Transform parent, string name) where T : Component
        {
            for (int i = list.Count; i < count; i++)
            {
                list.Add(CreateSceneChild<T>(parent, name + i));
            }
        }

        /// <summary>
        /// A blank child object of the scene data carrying a T.
        /// </summary>
        protected static T CreateSceneChild<T>(Transform parent, string name) where T : Component
        {
            GameObject child = GameObject.CreatePlaceholder(name);
            child.transform.SetParent(parent, false);
            return child.GetComponent<T>();
        }

        /// <summary>
        /// Handles the back key once per press.
        /// </summary>
        protected virtual void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !InputContext.IsEscKeyConsumed)
            {
                ButtonBackClicked();
            }
        }

        /// <summary>
        /// The back button and key: by default goes back to the previous screen.
        /// </summary>
        public virtual void ButtonBackClicked()
        {
            NavigateBack();
        }

        /// <summary>
        /// Loads a screen. With addToStack the current screen is recorded, so Back from the new
        /// screen returns here; without it nothing is recorded.
        /// </summary>
        public void NavigateTo(string sceneName, bool addToStack)
        {
            if (isInTransition)
            {
                return;
            }

            if (addToStack)
            {
                XQContext.ScenesStack.Push(GetType().Name);
            }

            LoadScene(sceneName);
        }

        /// <summary>
        /// Loads the last recorded screen, or the main menu when none is recorded.
        /// </summary>
        public void NavigateBack()
        {
            if (isInTransition)
            {
                return;
            }

            string sceneName = MAIN_MENU_SCENE;
            if (XQContext.ScenesStack.Count > 0)
            {
                sceneName = XQContext.ScenesStack.Pop();
            }

            LoadScene(sceneName);
        }

        /// <summary>
        /// Starts the game through the loading screen, which loads "GameScene"; addToStack as in
        /// NavigateTo.
        /// </summary>
        public void NavigateToGameScene(bool addToStack)
        {
            NavigateTo(LOADING_GAME_SCENE, addToStack);
        }

        /// <summary>
        /// Removes every record of the screens from the way back.
        /// </summary>
        public void RemoveScenesFromStack(params string[] sceneNames)
        {
            foreach (string sceneName in sceneNames)
            {
                XQContext.ScenesStack.Remove(sceneName);
            }
        }

        /// <summary>
        /// Leaves the screen: shows the interstitial ad a screen asked for on leaving, then loads the
        /// scene.
        /// </summary>
        private void LoadScene(string sceneName)
        {
            isInTransition = true;

            if (sceneName == MAIN_MENU_SCENE)
            {
                XQContext.ScenesStack.Clear();
            }

            if (XQContext.IsInterstitialRequested)
            {
                XQContext.IsInterstitialRequested = false;
                AdsEngine.Instance.ShowInterstitial();
            }

            SceneManager.LoadScene(sceneName);
        }

        /// <summary>
        /// Fades the music out (before the game, which plays its own).
        /// </summary>
        protected void MusicFadeOut()
        {
            MusicManager.Instance.FadeOutMusic();
        }

        /// <summary>
        /// After the delay, shows the help pages of the codes the player has not seen yet, in order,
        /// and records them as seen.
        /// </summary>
        protected void CheckGameHelp(float delay, params string[] helpCodes)
        {
            try
            {
                List<string> newCodes = new List<string>();
                foreach (string code in helpCodes)
                {
                    if (!XQContext.HelpMsgs.IsMessageShown(code) && !newCodes.Contains(code))
                    {
                        newCodes.Add(code);
                    }
                }

                if (newCodes.Count > 0 && helpPanel != null)
                {
                    StartCoroutine(ShowGameHelp(delay, newCodes.ToArray()));
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private IEnumerator ShowGameHelp(float delay, string[] helpCodes)
        {
            yield return new WaitForSeconds(delay);

            try
            {
                helpPanel.Show(helpCodes);
                foreach (string code in helpCodes)
                {
                    XQContext.HelpMsgs.SetMessageShown(code);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Creates and shows a Yes/No dialog; the answer comes with its ConfirmDialogClosed event,
        /// whose handler should DestroyDialog it.
        /// </summary>
        public ConfirmDialog CreateConfirmDialog(string title, string message, float width, float height)
        {
            ConfirmDialog dlg = CreateDialog(title, message, width, height);
            dlg.Show();
            return dlg;
        }

        /// <summary>
        /// Creates and shows a one-button message; alertDlg holds it until it closes, then it is
        /// destroyed.
        /// </summary>
        public ConfirmDialog CreateAlertDialog(string title, string message, float width = 600f, float height = 400f)
        {
            ConfirmDialog dlg = CreateDialog(title, message, width, height);
            dlg.SetAlert();
            dlg.ConfirmDialogClosed += AlertDlg_ConfirmDialogClosed;
            alertDlg = dlg;
            dlg.Show();
            return dlg;
        }

        private void AlertDlg_ConfirmDialogClosed(ConfirmDialog dlg, bool result)
        {
            if (alertDlg == dlg)
            {
                alertDlg = null;
            }

            DestroyDialog(dlg);
        }

        private ConfirmDialog CreateDialog(string title, string message, float width, float height)
        {
            GameObject dlgObj = Instantiate(confirmDialogPrefab);
            dlgObj.transform.SetParent(transform, false);
            ConfirmDialog dlg = dlgObj.GetComponent<ConfirmDialog>();
            dlg.SetDialog(title, message, width, height);
            return dlg;
        }

        /// <summary>
        /// Destroys a dialog (safe inside its own ConfirmDialogClosed event).
        /// </summary>
        public void DestroyDialog(ConfirmDialog dlg)
        {
            if (dlg != null)
            {
                Destroy(dlg.gameObject);
            }
        }

        /// <summary>
        /// Logs the error and, if show is set and no alert is open, tells the player in an alert
        /// (the message, or the standard error text).
        /// </summary>
        public virtual void HandleException(Exception ex, string message = null, bool show = true)
        {
            LogHelper.LogException(ex);
            if (!string.IsNullOrEmpty(message))
            {
                LogHelper.LogDebug("Error: " + message);
            }

            if (show && alertDlg == null)
            {
                try
                {
                    string text = string.IsNullOrEmpty(message) ? XRes.GetString("stdErrorMessage") : message;
                    CreateAlertDialog(XRes.GetString("stdErrorTitle"), text);
                }
                catch (Exception exAlert)
                {
                    LogHelper.LogException(exAlert);
                }
            }
        }
    }
}
