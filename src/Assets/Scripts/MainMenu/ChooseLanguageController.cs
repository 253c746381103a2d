/*
 * Shows an English and a German toggle in a small panel and, when either is clicked, stores that
 * language for the next start and relaunches the program. Awake builds the panel and subscribes to
 * scale changes. InitializeChooseLanguageController must run after Awake, because it reads the
 * toggles and stores the MainMenuController that ConfirmRestart later dereferences. If a game is
 * running, the relaunch waits for the shared confirmation sub menu; otherwise it happens at once.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.MainMenu
{
    class ChooseLanguageController : ExtendedBehaviour
    {
        private ToggleController EngToggle;
        private ToggleController DeToggle;

        private MainMenuController MainMenuController;

        /// <summary>
        /// Reads the executable path before asking Unity to quit, then starts a new process from
        /// that path, so the program comes back up and picks the language set for the next start.
        /// </summary>
        private static void Restart()
        {
            Process process = Process.GetCurrentProcess();
            string fileName = process.MainModule.FileName;
            Application.Quit();
            Process.Start(fileName);
        }

        /// <summary>
        /// Initializes <see cref="ChooseLanguageController"/>.
        /// </summary>
        void Awake()
        {
            // Create Container
            Image background = gameObject.AddComponent<Image>();
            // The panel's own Image carries the menu background material; the container created
            // next draws the black sliced border over it.
            background.material = MainManager.ResourceManager.GetMaterial("Menu Background");

            Image container = UIFactory.CreateWithComponent<Image>(gameObject);
            // Anchors 0,0 to 1,1 make the bordered container fill the whole 100x64 panel that
            // Resize places.
            UIFactory.SetCustomStretch(container.gameObject, 0f, 0f, 1f, 1f);
            container.SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);

            // Create English Toggle
            EngToggle = ToggleController.CreateText(gameObject);
            EngToggle.SetText(LazyText.Get("English"));
            EngToggle.RestyleMenu();
            EngToggle.ValueChanged += EngToggle_ValueChanged;
            // English gets y 36 and German gets y 4, so with heights of 24 the two rows are 8
            // units apart inside the 64-unit panel.
            UIFactory.SetPositionInFixedParent(EngToggle.gameObject, new Rect(4, 36, 100, 24));

            // Create German Toggle
            DeToggle = ToggleController.CreateText(gameObject);
            DeToggle.SetText(LazyText.Get("Deutsch"));
            DeToggle.RestyleMenu();
            DeToggle.ValueChanged += DeToggle_ValueChanged;
            UIFactory.SetPositionInFixedParent(DeToggle.gameObject, new Rect(4, 4f, 100, 24));

            // Resize
            Resize();
            // Each scale change reruns Resize, which keeps the panel against the far screen corner
            // in scaled units.
            MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
        }

        #region Initialization

        /// <summary>
        /// Initializes <see cref="ChooseLanguageController"/>.
        /// </summary>
        public void InitializeChooseLanguageController(MainMenuController mainMenuController)
        {
            // References
            MainMenuController = mainMenuController;

            // Default Settings
            EngToggle.SetCheckedSilent(false);
            // Both toggles are cleared first so that exactly one ends up checked; any language
            // other than German shows English.
            DeToggle.SetCheckedSilent(false);
            if (Main.Language == Language.German)
            {
                DeToggle.SetCheckedSilent(true);
            }
            else
            {
                EngToggle.SetCheckedSilent(true);
            }
        }

        #endregion

        #region Event Callbacks

        /// <summary>
        /// Raised when the English Toggle changes state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isOn"></param>
        private void EngToggle_ValueChanged(object sender, bool isOn)
        {
            // The isOn value is ignored, so any change starts the restart flow. The clicked toggle
            // is unchecked silently, and it is checked again only if SetEnglishLanguage actually
            // runs.
            EngToggle.SetCheckedSilent(false);
            ConfirmRestart(SetEnglishLanguage);
        }

        /// <summary>
        /// Raised when the German Toggle changes state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isOn"></param>
        private void DeToggle_ValueChanged(object sender, bool isOn)
        {
            // Mirrors the English handler: the German toggle stays unchecked unless
            // SetGermanLanguage runs after confirmation.
            DeToggle.SetCheckedSilent(false);
            ConfirmRestart(SetGermanLanguage);
        }

        #endregion

        private void UIScaleManager_ScaleChanged(float scaleMultiplier)
        {
            Resize();
        }

        #region Resolution Resizing

        /// <summary>
        /// Resizes window in response to changing Unity res.
        /// </summary>
        private void Resize()
        {
            // Places the 100x64 panel flush with the far corner of the scaled screen; for example,
            // a scaled size of 1920x1080 gives the rect (1820, 1016, 100, 64).
            UIFactory.SetPositionInFixedParent(gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - 100, MainManager.UIScaleManager.ScaledScreenHeight - 64, 100, 64));
        }

        #endregion

        /// <summary>
        /// Set the game language to English after the next start.
        /// </summary>
        private void SetEnglishLanguage()
        {
            // The language only takes effect on the next start. The toggles are set silently so
            // that ValueChanged does not fire again and loop back into ConfirmRestart.
            Main.SetLanguageOnNextStart(Language.English);
            EngToggle.SetCheckedSilent(true);
            DeToggle.SetCheckedSilent(false);
        }

        /// <summary>
        /// Set the game language to German after the next start.
        /// </summary>
        private void SetGermanLanguage()
        {
            Main.SetLanguageOnNextStart(Language.German);
            EngToggle.SetCheckedSilent(false);
            DeToggle.SetCheckedSilent(true);
        }

        private void ConfirmRestart(Action setLanguage)
        {
            // With no game running there is nothing to lose, so the language is stored and the
            // program relaunches at once.
            if (MainMenuController.CurrentGameManager == null)
            {
                setLanguage();
                Restart();
            }
            else
            {
                // Passing true closes the dialog before the action runs. The null cancel action
                // means No only hides the dialog, leaving the clicked toggle unchecked.
                MainMenuController.ConfirmCloseSubMenu.Open(() =>
                {
                    setLanguage();
                    Restart();
                },
                true,
                null,
                LazyText.Get(Parameters.GetString("Menu.ConfirmCloseSubMenu.DefaultTitle")),
                LazyText.Get(Parameters.GetString("Menu.ConfirmCloseSubMenu.DefaultBody")));
            }
        }
    }
}
