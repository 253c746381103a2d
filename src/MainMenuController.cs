/*
 * Builds and runs the main menu. Awake sizes a background and a hidden title image to the screen,
 * shows intro text and starts the intro music. The first key or mouse press seen in Update swaps
 * the intro text for the start menu, which ConstructStartMenu builds along with every sub-menu
 * component. NewGame and LoadGame hide the menu and pass control to a GameLoadingControl.
 * GameLoaded then stores the resulting GameManager and deactivates this object until BackToMenu
 * reactivates it. While a game exists, starting or loading another goes through
 * ConfirmCloseSubMenu and destroys the running game first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Assets.Scripts.MainMenu;

/// <summary>
/// The canvases are found as children of this transform, and every sub-menu controller is added as
/// a component on this GameObject. Deactivating it therefore hides the whole menu and stops its
/// Update.
/// </summary>
internal class MainMenuController : ExtendedBehaviour
{
    /// <summary>
    /// Public, so Unity serializes it and it is set from the Inspector; Awake starts it
    /// immediately.
    /// </summary>
    public AudioClip IntroMusicClip;
    public AudioClip TutorialMusicClip;

    private GameObject Background;
    private Sprite BackgroundSprite;

    private GameObject Title;
    private Sprite TitleSprite;

    private GameObject InteractionGateObject;

    /// <summary>
    /// True from the end of ShowIntroText until the first key press, and it makes Update build the
    /// start menu exactly once.
    /// </summary>
    private bool IsShowingIntroText;
    private TextRenderer IntroTextRenderer;

    private GameObject Menu;
    private GameObject TopLevelMenu;
    private GameObject LoadGameMenu;

    /// <summary>
    /// These three buttons change visibility in BackToMenu depending on whether a game is paused
    /// behind the menu or has ended.
    /// </summary>
    private ButtonController SaveGameButton;
    private ButtonController ResumeGameButton;
    private ButtonController ContinueGameButton;

    /// <summary>
    /// Every sub-menu field below stays null until ConstructStartMenu runs, so anything that
    /// touches them must wait until the intro text has been dismissed.
    /// </summary>
    private SaveSubMenuController SaveGameMenu;
    private RevisedNewGameSubMenuController RevisedNewGameSubMenu;
    private LoadGameSubMenuController LoadGameSubMenu;
    private OptionsSubMenuController OptionsSubMenu;
    private GeneralNoticeSubMenuController WelcomeSubMenu;
    private CreditsSubMenuController CreditsSubMenu;
    private ReleaseNotesSubMenuController ReleaseNotesSubMenu;
    private GeneralNoticeSubMenuController GeneralNoticeSubMenu;
    private UploaderSubMenuController UploaderSubMenu;
    private SocialMediaLinksController SocialMediaLinks;
    private LogosController DevLogos;
    private WishlistLinkController WishlistLinkController;
    /// <summary>
    /// Because this is a static readonly false, the wishlist widget is never created and
    /// WishlistLinkController stays null, which is why the scale handler checks it.
    /// </summary>
    private static readonly bool IsShowingWishlistLink = false;
    private MainMenuDevHelper DevHelper;
    private ChooseLanguageController ChooseLanguageController;

    /// <summary>
    /// The spacers and the developer buttons are shown or hidden together by
    /// ShowOrUnshowEditorButton; UploaderButton is created only when Steam is in use, so it may be
    /// null.
    /// </summary>
    private GameObject SpacingAboveEditorButton;
    private ButtonController EditorButton;
    private ButtonController UploaderButton;
    private GameObject SpacingBelowEditorButton;

    /// <summary>
    /// Its scaleFactor tracks UIScaleManager, and layout code divides screen pixels by it to get
    /// canvas units.
    /// </summary>
    internal Canvas Canvas
    {
        get;
        private set;
    }

    internal Canvas TooltipCanvas
    {
        get;
        private set;
    }

    /// <summary>
    /// Non-null while a game is running or paused behind the menu. It decides whether new or loaded
    /// games need confirmation, and whether Escape returns to the game.
    /// </summary>
    public GameManager CurrentGameManager
    {
        get;
        private set;
    }

    /// <summary>
    /// Passed to the new-game sub-menu when it opens.
    /// </summary>
    public GameObject TooltipCanvasObject
    {
        get;
        private set;
    }

    /// <summary>
    /// Created in ConstructStartMenu and used to confirm actions that would discard the running
    /// game.
    /// </summary>
    public ConfirmCloseSubMenuController ConfirmCloseSubMenu
    {
        get;
        private set;
    }

    /// <summary>
    /// Subscribes before any layout so later scale changes reach this object; OnDestroy removes the
    /// subscription.
    /// </summary>
    public void Awake()
    {
        // register scale manager event
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

        // grab canvases
        Canvas = transform.Find("Main Canvas").gameObject.GetComponent<Canvas>();
        TooltipCanvasObject = transform.Find("Tooltip Canvas").gameObject;
        TooltipCanvas = TooltipCanvasObject.GetComponent<Canvas>();

        // The background is centred on the canvas midpoint, so oversizing it in
        // RepositionBackgroundAndTitle crops it evenly on both sides.
        Background = UIFactory.CreateEmpty("Background", Canvas.gameObject);
        BackgroundSprite = MainManager.ResourceManager.GetImage("background");
        Background.AddComponent<Image>().sprite = BackgroundSprite;
        UIFactory.SetAtMidpoint(Background, 0f, 0f);

        Title = UIFactory.CreateEmpty("Title", Canvas.gameObject);
        TitleSprite = MainManager.ResourceManager.GetImage("logolandscape");
        Title.AddComponent<Image>().sprite = TitleSprite;

        // Both scale factors must be set before RepositionBackgroundAndTitle, because it divides
        // screen sizes by Canvas.scaleFactor.
        Canvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        TooltipCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

        RepositionBackgroundAndTitle();

        // The title stays hidden while the intro text shows, and ConstructStartMenu reveals it.
        Title.gameObject.SetActive(false);

        ShowIntroText();

        MainManager.AudioManager.StartMusicImmediately(IntroMusicClip);
    }

    /// <summary>
    /// Runs on every enable, including each time BackToMenu reactivates this object, so the stat is
    /// set again on every return to the menu.
    /// </summary>
    private void OnEnable()
    {
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TIMES_CAMPAIGN_MENU_OPENED, true);
    }

    private void Update()
    {
        // Input.anyKey also counts held mouse buttons, so a click dismisses the intro as well.
        if (IsShowingIntroText && Input.anyKey)
        {
            IsShowingIntroText = false;
            Destroy(IntroTextRenderer.ContainerObject);

            // Clearing IsShowingIntroText first means later frames with keys held never build a
            // second menu.
            ConstructStartMenu();
        }

        // Update only runs while this object is active, so Escape returns to the game only when
        // the menu is showing over a paused game.
        if (CurrentGameManager != null && Input.GetKeyDown(KeyCode.Escape))
        {
            BackToGame();
        }
    }


    /// <summary>
    /// Unhooks from the scale manager so it no longer calls into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    }

    /// <summary>
    /// Repositions the corner widgets with the same rects ConstructStartMenu uses; change both
    /// places together. This reads DevLogos and SocialMediaLinks, which exist only after the start
    /// menu has been built.
    /// </summary>
    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        Canvas.scaleFactor = scaleMultiplier;
        TooltipCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

        RepositionBackgroundAndTitle();

        // Pins the logos 8 units in from the right edge at y = 8. For example, a scaled width of
        // 1920 and a logo width of 200 gives x = 1712.
        UIFactory.SetPositionInFixedParent(DevLogos.gameObject,
            new Rect(
                MainManager.UIScaleManager.ScaledScreenWidth - LogosController.Size.x - 8,
                8,
                LogosController.Size.x,
                LogosController.Size.y
                ));

        // Sits under the logos. Its y is the logo height plus two 8-unit margins, one above the
        // logos and one between the two widgets.
        UIFactory.SetPositionInFixedParent(SocialMediaLinks.gameObject,
            new Rect(
                MainManager.UIScaleManager.ScaledScreenWidth
                    - SocialMediaLinksController.Size.x - 8,
                LogosController.Size.y + 2 * 8,
                SocialMediaLinksController.Size.x,
                SocialMediaLinksController.Size.y
                ));

        if (WishlistLinkController != null)
        {
            // Uses the same 8-unit inset from the right edge, with y set to the scaled height
            // minus 8 minus the widget height.
            UIFactory.SetPositionInFixedParent(WishlistLinkController.gameObject,
                new Rect(
                    MainManager.UIScaleManager.ScaledScreenWidth
                        - WishlistLinkController.Size.x - 8,
                    MainManager.UIScaleManager.ScaledScreenHeight
                            - 8
                            - WishlistLinkController.Size.y,
                    WishlistLinkController.Size.x,
                    WishlistLinkController.Size.y
                ));
        }
    }

    /// <summary>
    /// Scales the background to cover the screen while keeping its aspect ratio. The axis whose
    /// ratio is smaller is matched exactly, and the other axis overflows.
    /// </summary>
    private void RepositionBackgroundAndTitle()
    {
        float screenRatio = (float)Screen.width / Screen.height;
        float backgroundRatio = BackgroundSprite.rect.width / BackgroundSprite.rect.height;

        // ensure background spans at least screen dimension

        if (screenRatio < backgroundRatio)
        {
            UIFactory.SetSize(Background,
                Screen.height * backgroundRatio / Canvas.scaleFactor,
                Screen.height / Canvas.scaleFactor);
        }
        else
        {
            // Here the screen is relatively wider, so the width matches the screen and the height
            // is width / ratio, which is at least the screen height.
            UIFactory.SetSize(Background,
                Screen.width / Canvas.scaleFactor,
                Screen.width / (backgroundRatio * Canvas.scaleFactor));
        }

        float titleRatio = TitleSprite.rect.width / TitleSprite.rect.height;

        // The title sits 5% of the screen height down from the top centre, at 35% of the screen
        // width, with its height set from its aspect ratio. At 1920 pixels wide and scale 1 it is
        // 672 wide; with a ratio of 4 it is 168 tall.
        UIFactory.SetPositionFromTopMiddle(Title, 0f, Screen.height * -0.05f / Canvas.scaleFactor);
        UIFactory.SetSize(Title, Screen.width * 0.35f / Canvas.scaleFactor, Screen.width * 0.35f / (titleRatio * Canvas.scaleFactor));
    }

    /// <summary>
    /// The Save button is visible only when BackToMenu(false) marks a paused game, so
    /// CurrentGameManager is set here.
    /// </summary>
    private void SaveGameButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        SaveGameMenu.Save(CurrentGameManager);
    }

    private void ResumeGameButton_Clicked(object sender, PointerEventData eventData)
    {
        BackToGame();
    }

    private void ContinueGameButton_Clicked(object sender, PointerEventData eventData)
    {
        // Does nothing if no save exists. LoadGame closes the sub-menus again and handles
        // confirmation if a game is running.
        if (MainManager.ResourceManager.SaveFileManager.MostRecentSave != null)
        {
            CloseAllSubMenus();
            LoadGame(MainManager.ResourceManager.SaveFileManager.GetFilename(
                MainManager.ResourceManager.SaveFileManager.MostRecentSave));
        }
    }

    private void CreditsMenu_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        CreditsSubMenu.Open();
    }

    private void RevisedNewGameButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        // The new-game sub-menu receives the tooltip canvas object.
        RevisedNewGameSubMenu.Open(TooltipCanvasObject);
    }

    private void ChangeLogButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        ReleaseNotesSubMenu.Open();
    }

    private void UploaderButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        UploaderSubMenu.Open();
    }

    /// <summary>
    /// Each menu handler calls this before opening its own sub-menu, so the sub-menus opened from
    /// here do not stack. Every field it touches is null until ConstructStartMenu has run.
    /// </summary>
    private void CloseAllSubMenus()
    {
        ReleaseNotesSubMenu.Close();
        RevisedNewGameSubMenu.Close();
        OptionsSubMenu.Close();
        LoadGameSubMenu.Close();
        SaveGameMenu.Close();
        CreditsSubMenu.Close();
        ConfirmCloseSubMenu.Close();
        GeneralNoticeSubMenu.Close();
        UploaderSubMenu.Close();
    }

    private void OptionsController_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        OptionsSubMenu.Open();
    }

    private void LoadGameButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        LoadGameSubMenu.Open();
    }

    /// <summary>
    /// Callers pass skill second, but InitializeGameLoadingControl takes it after traitList; keep
    /// that order when adding parameters.
    /// </summary>
    public void NewGame(
        Difficulty difficulty,
        HouseRole skill,
        bool isDebugLoad = false,
        HouseFlag flag = null,
        string houseName = null,
        string factionName = null,
        LanguageGender factionNameGender = LanguageGender.Neuter,
        IPortrait portrait = null,
        string charName = null,
        IList<IStartingTrait> traitList = null,
        bool isUsingTutorial = false)
    {
        CloseAllSubMenus();
        // With no game in progress, loading starts straight away: the menu and language chooser
        // are hidden and a loading control is created under the main canvas.
        if (CurrentGameManager == null)
        {
            Menu.SetActive(false);
            
            // ChooseLanguageController exists only when this toggle is on, so every access to it
            // is guarded the same way.
            if(FeatureToggles.CanChangeLanguage)
                ChooseLanguageController.gameObject.SetActive(false);

            GameObject loadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
            GameLoadingControl loadingControl = loadingControlObject.AddComponent<GameLoadingControl>();
            loadingControl.InitializeGameLoadingControl(this, difficulty, isDebugLoad, flag, houseName, factionName, factionNameGender, portrait, charName, traitList, skill, isUsingTutorial);
        }
        else
        {
            // With a game running, the same start-up steps are handed to the confirm dialog as a
            // callback. The lambda captures all the arguments for that later run.
            ConfirmCloseSubMenu.Open(() =>
            {
                Menu.SetActive(false);

                if (FeatureToggles.CanChangeLanguage)
                    ChooseLanguageController.gameObject.SetActive(false);

                // The old game is destroyed and the reference cleared, so later checks of
                // CurrentGameManager see no game until GameLoaded stores the new one.
                Destroy(CurrentGameManager.gameObject);
                CurrentGameManager = null;

                GameObject loadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
                GameLoadingControl loadingControl = loadingControlObject.AddComponent<GameLoadingControl>();
                loadingControl.InitializeGameLoadingControl(this, difficulty, isDebugLoad, flag, houseName, factionName, factionNameGender, portrait, charName, traitList, skill, isUsingTutorial);
            });
        }
    }

    /// <summary>
    /// Used by the load sub-menu's GameLoadRequested event, the Continue button and LoadTutorial,
    /// and follows the same confirm-then-replace pattern as NewGame.
    /// </summary>
    public void LoadGame(string filename)
    {
        CloseAllSubMenus();
        if (CurrentGameManager == null)
        {
            Menu.SetActive(false);

            if (FeatureToggles.CanChangeLanguage)
                ChooseLanguageController.gameObject.SetActive(false);

            GameObject loadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
            GameLoadingControl loadingControl = loadingControlObject.AddComponent<GameLoadingControl>();
            loadingControl.InitializeGameLoadingControl(this, filename);
        }
        else
        {
            ConfirmCloseSubMenu.Open(() =>
            {
                Menu.SetActive(false);

                if (FeatureToggles.CanChangeLanguage)
                    ChooseLanguageController.gameObject.SetActive(false);

                Destroy(CurrentGameManager.gameObject);
                CurrentGameManager = null;

                GameObject loadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
                GameLoadingControl loadingControl = loadingControlObject.AddComponent<GameLoadingControl>();
                loadingControl.InitializeGameLoadingControl(this, filename);
            });
        }
    }

    /// <summary>
    /// Looks the object up by name on each click, so an active GameObject named "UserReporting"
    /// with a UserReportingScript must be in the scene.
    /// </summary>
    private void FeedbackButton_Clicked(object sender, PointerEventData eventData)
    {
        GameObject ur = GameObject.Find("UserReporting");
        UserReportingScript ursc = ur.GetComponent<UserReportingScript>();
        ursc.CreateUserReport();
    }

    private void ExitToDesktopButtonClicked(object sender, PointerEventData eventData)
    {
        // With no game running, the app quits at once; otherwise the quit is deferred to the
        // confirm dialog.
        if (CurrentGameManager == null)
        {
            Application.Quit();
        }
        else
        {
            ConfirmCloseSubMenu.Open(() =>
            {
                Application.Quit();
            }, false);
        }
    }

    /// <summary>
    /// Reactivates this object, which GameLoaded or BackToGame deactivated, and the menu, which
    /// NewGame or LoadGame hid. endGame chooses between the ended-game and paused-game button sets.
    /// </summary>
    internal void BackToMenu(bool endGame)
    {
        this.gameObject.SetActive(true);
        Menu.SetActive(true);

        if (FeatureToggles.CanChangeLanguage)
            ChooseLanguageController.gameObject.SetActive(true);

        if (endGame)
        {
            // The guard allows ending when no game manager is present, and the reference is
            // cleared in either case.
            if (CurrentGameManager != null)
                Destroy(CurrentGameManager.gameObject);
            CurrentGameManager = null;

            SaveGameButton.gameObject.SetActive(false);
            ResumeGameButton.gameObject.SetActive(false);
            // After a game ends, Continue is offered only if a most recent save exists.
            ContinueGameButton.gameObject.SetActive(MainManager.ResourceManager.SaveFileManager.MostRecentSave != null);
        }
        else
        {
            // When the game is only paused, Save and Resume are offered and Continue is hidden,
            // since Resume covers it.
            SaveGameButton.gameObject.SetActive(true);
            ResumeGameButton.gameObject.SetActive(true);
            ContinueGameButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Requires CurrentGameManager to be set. Update and the Resume button reach this only while a
    /// game is paused.
    /// </summary>
    internal void BackToGame()
    {
        CloseAllSubMenus();

        this.gameObject.SetActive(false);

        CurrentGameManager.gameObject.SetActive(true);
        CurrentGameManager.ResumeGame();
    }

    /// <summary>
    /// Takes ownership of the new GameManager, removes the loading control's object and hides the
    /// menu. Menu stays inactive until BackToMenu.
    /// </summary>
    internal void GameLoaded(GameLoadingControl gameLoadingControl, GameManager gameManager)
    {
        CurrentGameManager = gameManager;
        Destroy(gameLoadingControl.gameObject);

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sizes a centred box with a fixed 2:1 aspect, 60% of whichever screen dimension limits it.
    /// </summary>
    private void ShowIntroText()
    {
        LazyText text = LazyText.Get(Parameters.GetString("Menu.IntroScreenText"));

        Vector2 size;
        float ratio = MainManager.UIScaleManager.ScaledScreenWidth / MainManager.UIScaleManager.ScaledScreenHeight;
        // For example, 1920x1080 (ratio 1.78) gives 1152x576. A 3440x1440 screen (ratio 2.39)
        // takes the else branch and gives 1728x864.
        if (ratio < 2)
        {
            size = new Vector2(
                MainManager.UIScaleManager.ScaledScreenWidth * 0.6f,
                MainManager.UIScaleManager.ScaledScreenWidth * 0.6f / 2);
        }
        else
        {
            size = new Vector2(
                MainManager.UIScaleManager.ScaledScreenHeight * 0.6f * 2,
                MainManager.UIScaleManager.ScaledScreenHeight * 0.6f);
        }

        IntroTextRenderer = TextRenderer.CreateWithinContainer(Canvas.gameObject);

        // The outer rect is the whole scaled screen, and the inner rect places the box so its
        // margins are equal on each side.
        UIFactory.SetCustomStretch(IntroTextRenderer.ContainerObject,
            new Rect(
                0, 0,
                MainManager.UIScaleManager.ScaledScreenWidth,
                MainManager.UIScaleManager.ScaledScreenHeight),
            new Rect(
                (MainManager.UIScaleManager.ScaledScreenWidth - size.x) / 2.0f,
                (MainManager.UIScaleManager.ScaledScreenHeight - size.y) / 2.0f,
                size.x,
                size.y));
        IntroTextRenderer.InitializeTextRenderer(null, TextType.PromptButtonText, TMPro.TextAlignmentOptions.MidlineJustified, text, TextLinkMode.Inactive, Color.white);
        // Auto sizing lets the text shrink or grow to fill the computed box at any resolution.
        IntroTextRenderer.enableAutoSizing = true;
        IntroTextRenderer.characterSpacing = 1f;
        IntroTextRenderer.wordSpacing = 1f;

        IsShowingIntroText = true;
    }

    /// <summary>
    /// Build order matters: the buttons must exist before ShowOrUnshowEditorButton runs, and the
    /// sub-menus and language chooser before the first-load tutorial, because LoadGame closes and
    /// hides them.
    /// </summary>
    private void ConstructStartMenu()
    {
        Title.gameObject.SetActive(true);

        Menu = UIFactory.CreateEmpty("Menu", Canvas.gameObject);
        Menu.AddComponent<Image>().material = UIFactory._NormalBlur;
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(Menu,
            null,
            TextAnchor.UpperLeft,
            false,
            true,
            true,
            true,
            -2);
        // The menu spans the screen height, and the content size fitter below sets its width to
        // the preferred width of its children.
        UIFactory.SetSize(Menu, 0, Screen.height);
        UIFactory.SetPositionFromTopLeft(Menu, 0, 0, -1, -1);
        UIFactory.SetCustomStretch(Menu, 0, 0, 0, 1);
        UIFactory.AddContentSizeFitter(Menu, ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.Unconstrained);


        TopLevelMenu = UIFactory.CreateEmpty("Top Level Menu", Menu);
        TopLevelMenu.AddComponent<Image>().SetConcise(
            Color.black,
            UIFactory._BorderSprite,
            null,
            Image.Type.Sliced);
        UIFactory.AddLayoutElement(TopLevelMenu, 0, 0, 200, 0, 0, 0);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(TopLevelMenu,
            null,
            TextAnchor.MiddleCenter,
            true,
            true,
            true,
            true,
            0);

        GameObject buttonsParent = UIFactory.CreateEmpty("Main Menu Contents", TopLevelMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(buttonsParent,
            null,
            TextAnchor.UpperLeft,
            true,
            true,
            true,
            true,
            -2);
        UIFactory.AddContentSizeFitter(buttonsParent, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        // Resume and Save start hidden because no game exists yet; BackToMenu(false) shows them
        // later.
        ResumeGameButton = AddButton(buttonsParent, Parameters.GetString("Menu.ResumeGameButton"));
        ResumeGameButton.gameObject.SetActive(false);
        ResumeGameButton.Clicked += ResumeGameButton_Clicked;

        SaveGameButton = AddButton(buttonsParent, Parameters.GetString("Menu.SaveGameButton"));
        SaveGameButton.SetStatus(FeatureToggles.SaveGame);
        SaveGameButton.gameObject.SetActive(false);
        SaveGameButton.Clicked += SaveGameButton_Clicked;

        ContinueGameButton = AddButton(buttonsParent, Parameters.GetString("Menu.ContinueGameButton"));
        ContinueGameButton.SetStatus(FeatureToggles.ContinueGame);
        // Continue appears only if a most recent save exists when the menu is built.
        ContinueGameButton.gameObject.SetActive(MainManager.ResourceManager.SaveFileManager.MostRecentSave != null);
        ContinueGameButton.Clicked += ContinueGameButton_Clicked;

        UIFactory.CreateEmpty("Spacing", buttonsParent).AddComponent<LayoutElement>().SetConcise(0, 16, 0, 0, 0, 0);

        AddButton(buttonsParent, Parameters.GetString("Menu.GuidedScenarioButton")).Clicked += GuidedScenarioButton_Clicked;
        // New Game and Load Game are created disabled when their feature toggles are off.
        AddButton(buttonsParent, Parameters.GetString("Menu.NewGameButton"), FeatureToggles.NewGame).Clicked += RevisedNewGameButton_Clicked;
        AddButton(buttonsParent, Parameters.GetString("Menu.LoadGameButton"), FeatureToggles.LoadGame).Clicked += LoadGameButton_Clicked;

        UIFactory.CreateEmpty("Spacing", buttonsParent).AddComponent<LayoutElement>().SetConcise(0, 16, 0, 0, 0, 0);

        AddButton(buttonsParent, Parameters.GetString("Menu.OptionsButton")).Clicked += OptionsController_Clicked;
        AddButton(buttonsParent, Parameters.GetString("Menu.ChangeLogButton")).Clicked += ChangeLogButton_Clicked;
        AddButton(buttonsParent, Parameters.GetString("Menu.FeedbackButton")).Clicked += FeedbackButton_Clicked;
        AddButton(buttonsParent, Parameters.GetString("Menu.CreditsButton")).Clicked += CreditsMenu_Clicked;

        SpacingAboveEditorButton = UIFactory.CreateEmpty("Spacing", buttonsParent);
        SpacingAboveEditorButton.AddComponent<LayoutElement>().SetConcise(0, 16, 0, 0, 0, 0);

        // The editor button is always created, and its visibility follows the dev-tools setting.
        EditorButton = AddButton(buttonsParent, "EDITOR");
        EditorButton.Clicked += EditorButton_Clicked;

        if (FeatureToggles.UseSteam)
        {
            UploaderButton = AddButton(buttonsParent, "UPLOADER");
            UploaderButton.Clicked += UploaderButton_Clicked;
        }

        SpacingBelowEditorButton = UIFactory.CreateEmpty("Spacing", buttonsParent);
        SpacingBelowEditorButton.AddComponent<LayoutElement>().SetConcise(0, 16, 0, 0, 0, 0);

        // Must run after both spacers and EditorButton exist, because it dereferences them.
        ShowOrUnshowEditorButton();

        AddButton(buttonsParent, Parameters.GetString("Menu.ExitButton")).Clicked += ExitToDesktopButtonClicked;

        UIFactory.CreateEmpty("Spacing", buttonsParent).AddComponent<LayoutElement>().SetConcise(0, 16, 0, 0, 0, 0);

        TextRenderer buildTextRenderer = TextRenderer.CreateWithinContainer(Menu);
        buildTextRenderer.InitializeTextRenderer(null, TextType.SmallText, TMPro.TextAlignmentOptions.BottomLeft,
            LazyText.Get(string.Format(Parameters.GetString("Menu.GameVersionLabel"), Main.Version.ToString())));
        // Taken out of the layout so it can be placed at a fixed spot; clicking it opens the
        // latest release notes.
        buildTextRenderer.ContainerLayoutElement.ignoreLayout = true;
        UIFactory.SetPositionInFixedParent(buildTextRenderer.ContainerObject, new UnityEngine.Rect(2, 2, 150, 20));
        buildTextRenderer.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += VersionRenderer_PointerClicked;


        // Excluded from the layout and positioned with the same rect that
        // UIScaleManager_ScaleChanged reapplies.
        SocialMediaLinks = UIFactory.CreateWithComponent<SocialMediaLinksController>(Menu);
        SocialMediaLinks.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionInFixedParent(SocialMediaLinks.gameObject,
            new Rect(
                MainManager.UIScaleManager.ScaledScreenWidth - SocialMediaLinksController.Size.x - 8,
                LogosController.Size.y + 2 * 8,
                SocialMediaLinksController.Size.x,
                SocialMediaLinksController.Size.y
                ));

        DevLogos = UIFactory.CreateWithComponent<LogosController>(Menu);
        DevLogos.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionInFixedParent(DevLogos.gameObject,
            new Rect(
                MainManager.UIScaleManager.ScaledScreenWidth - LogosController.Size.x - 8,
                8,
                LogosController.Size.x,
                LogosController.Size.y
                ));

        // Each sub-menu is a component on this GameObject and builds its UI under Menu, so it
        // shares the menu's lifetime and visibility.
        SaveGameMenu = gameObject.AddComponent<SaveSubMenuController>();
        SaveGameMenu.InitializeSaveSubMenuController(this, Menu);

        RevisedNewGameSubMenu = gameObject.AddComponent<RevisedNewGameSubMenuController>();
        RevisedNewGameSubMenu.InitializeRevisedNewGameSubMenuController(Menu, this);

        LoadGameSubMenu = gameObject.AddComponent<LoadGameSubMenuController>();
        LoadGameSubMenu.InitializeLoadGameSubMenuController(Menu, this);
        // The load sub-menu reports its chosen file through this event, which feeds the same
        // confirm-and-replace flow as Continue.
        LoadGameSubMenu.GameLoadRequested += LoadGame;

        // ReloadOptionsMenu always leaves the options open, so it is closed straight away here.
        ReloadOptionsMenu();
        OptionsSubMenu.Close();

        ReleaseNotesSubMenu = gameObject.AddComponent<ReleaseNotesSubMenuController>();
        ReleaseNotesSubMenu.InitializeReleaseNotesSubMenuController(Menu, this);

        CreditsSubMenu = gameObject.AddComponent<CreditsSubMenuController>();
        CreditsSubMenu.InitializeCreditsSubMenuController(Menu, this);

        UploaderSubMenu = gameObject.AddComponent<UploaderSubMenuController>();
        UploaderSubMenu.InitializeUploaderSubMenuController(Menu, this);

        ConfirmCloseSubMenu = gameObject.AddComponent<ConfirmCloseSubMenuController>();
        ConfirmCloseSubMenu.InitializeConfirmCloseSubMenuController(Menu);

        GeneralNoticeSubMenu = gameObject.AddComponent<GeneralNoticeSubMenuController>();
        GeneralNoticeSubMenu.InitializeWelcomeSubMenuController(Menu);

        bool wasFirstEverLoad = Settings.IsFirstEverLoad;
        // Release notes open automatically only for returning players who have not yet seen the
        // current ones; first-time players go to the tutorial instead.
        if (!Settings.IsFirstEverLoad && !Settings.HasSeenCurrentReleaseNotes)
        {
            ReleaseNotesSubMenu.OpenLast();
            Settings.HasSeenCurrentReleaseNotes = true;
        }

        Settings.IsFirstEverLoad = false;

        if (IsShowingWishlistLink)
        {
            WishlistLinkController = UIFactory.CreateWithComponent<WishlistLinkController>(Menu);
            WishlistLinkController.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            UIFactory.SetPositionInFixedParent(WishlistLinkController.gameObject,
                new UnityEngine.Rect(
                    MainManager.UIScaleManager.ScaledScreenWidth - WishlistLinkController.Size.x - 8,
                    MainManager.UIScaleManager.ScaledScreenHeight - 8 - WishlistLinkController.Size.y,
                    WishlistLinkController.Size.x, WishlistLinkController.Size.y));
        }

        DevHelper = UIFactory.CreateWithComponent<MainMenuDevHelper>(Canvas.gameObject);
        DevHelper.InitializeMainMenuDevHelper(this);

        if (FeatureToggles.CanChangeLanguage)
        {
            ChooseLanguageController = UIFactory.CreateWithComponent<ChooseLanguageController>(Canvas.gameObject);
            ChooseLanguageController.InitializeChooseLanguageController(this);
        }

        // On the first ever run, the tutorial save loads as soon as the menu is built.
        if (wasFirstEverLoad)
        {
            LoadTutorial();
        }
    }

    /// <summary>
    /// Reads Settings.IsDevToolsEnabled each time it is called, so it can be called again after
    /// that setting changes. The null check covers builds without Steam, where UploaderButton is
    /// never created.
    /// </summary>
    public void ShowOrUnshowEditorButton()
    {
        SpacingAboveEditorButton.SetActive(Settings.IsDevToolsEnabled);
        EditorButton.gameObject.SetActive(Settings.IsDevToolsEnabled);
        if (UploaderButton != null)
            UploaderButton.gameObject.SetActive(Settings.IsDevToolsEnabled);
        SpacingBelowEditorButton.SetActive(Settings.IsDevToolsEnabled);
    }

    private void EditorButton_Clicked(object sender, PointerEventData eventData)
    {
        System.Diagnostics.Process p = new System.Diagnostics.Process();

        // Launches Creator.exe from the Creator folder under the current directory, using that
        // folder as the working directory.
        p.StartInfo = new System.Diagnostics.ProcessStartInfo(Environment.CurrentDirectory + "/Creator/Creator.exe");
        p.StartInfo.WorkingDirectory = Environment.CurrentDirectory + "/Creator";
        // The mods path is wrapped in quotes so a path containing spaces reaches the process as a
        // single argument.
        p.StartInfo.Arguments = "\"" + SteamWorkshopHandler.ModsPath + "\"";

        p.Start();
    }

    private void GuidedScenarioButton_Clicked(object sender, PointerEventData eventData)
    {
        LoadTutorial();
    }

    /// <summary>
    /// Replaces the options sub-menu with a freshly built one and leaves it open. Unity's Destroy
    /// takes effect at the end of the frame, so the old and new components briefly coexist.
    /// </summary>
    public void ReloadOptionsMenu()
    {
        if (OptionsSubMenu != null)
            Destroy(OptionsSubMenu);
        OptionsSubMenu = gameObject.AddComponent<OptionsSubMenuController>();
        OptionsSubMenu.InitializeOptionsSubMenuController(Menu, this);
        OptionsSubMenu.Open();
    }

    private void VersionRenderer_PointerClicked(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        CloseAllSubMenus();
        ReleaseNotesSubMenu.OpenLast();
    }

    /// <summary>
    /// Static, so other menus can build buttons with the same look. The enabled argument goes to
    /// SetStatus, which is how feature toggles disable buttons.
    /// </summary>
    public static ButtonController AddButton(GameObject menu, string name, bool enabled = true)
    {
        ButtonController ret = UIFactory.CreateEmpty(menu).AddComponent<ButtonController>();
        ret.SetText(name);
        UIFactory.AddLayoutElement(ret.gameObject, 0, 32, 0, 32, 0, 0);
        ret.ClearImage();
        ret.SetColors(
            new Color(1, 1, 1, 0.0625f),
            new Color(1, 0.5f, 0, 0.5f),
            new Color(1, 0.5f, 0f, 0.25f),
            new Color(0.5f, 0.5f, 0.5f, 0.5f));

        ret.SetStatus(enabled);

        // A child border image is drawn over the button with the shared sliced border sprite and a
        // canvas group of its own.
        GameObject border = UIFactory.CreateEmpty("Button Border", ret.gameObject);
        border.AddComponent<Image>().SetConcise(
            Color.black,
            UIFactory._BorderSprite,
            null,
            Image.Type.Sliced);
        UIFactory.AddCanvasGroup(border, 1, false, false, false);
        UIFactory.SetCustomStretch(border, 0, 0, 1, 1);

        return ret;
    }

    /// <summary>
    /// Goes through LoadGame, so with a game running the tutorial also asks for confirmation before
    /// replacing it.
    /// </summary>
    private void LoadTutorial()
    {
        LoadGame("tutorial.sav");
    }
}
