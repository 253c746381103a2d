using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using log4net;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full screen loading view that either creates a new game or loads a saved one, then hands the
/// result to the main menu.
/// </summary>
class GameLoadingControl : ExtendedBehaviour
{
    private GameManager GameManager;
    private MainMenuController MainMenuController;

    // Components
    private Image Background;

    private GameObject LoadingBarContainer;
    private BarController LoadingBar;
    private TextRenderer LoadingText;

    // Reference
    private Game Game;

    /// <summary>
    /// Initializes <see cref="GameLoadingControl"/>.
    /// </summary>
    void Awake()
    {
        // A plain GameObject has a Transform, not a RectTransform, and the stretch below needs a
        // RectTransform.
        if (gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }
        UIFactory.SetCustomStretch(gameObject, 0f, 0f, 1f, 1f);

        // Create Background
        Background = gameObject.AddComponent<Image>() as Image;
        Background.sprite = MainManager.ResourceManager.GetImage("ColonyInterior");

        // Create Loading Bar
        LoadingBarContainer = UIFactory.CreateEmpty("Loading Bar Container", gameObject);
        // Dividing the screen size by the scale multiplier gives scaled units: at 1920 wide and
        // scale 1 the bar starts 480 from the left and is 960 wide.
        UIFactory.SetPositionFromBottomLeft(LoadingBarContainer, Screen.width / (4f * MainManager.UIScaleManager.ScaleMultiplier), Screen.height / (4f * MainManager.UIScaleManager.ScaleMultiplier));
        UIFactory.SetSize(LoadingBarContainer, Screen.width / (2f * MainManager.UIScaleManager.ScaleMultiplier), 64f);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LoadingBarContainer, null, TextAnchor.UpperLeft, true, true, true, true);

        LoadingText = TextRenderer.CreateWithinContainer(LoadingBarContainer);
        LoadingText.ContainerLayoutElement.minHeight = 32;
        LoadingText.InitializeTextRenderer(null, TextType.TitleMedium, TextAlignmentOptions.Center, LazyText.Get("<color=#000000>", Parameters.GetString("UI.LoadingGameMessage"), "</color>"), TextLinkMode.Inactive);
        // Taken from the global pool and handed back in OnDestroy, so it must not be destroyed
        // together with this object.
        LoadingBar = MainManager.GlobalObjectPool.Get<BarController>(LoadingBarContainer);
        LoadingBar.Color = new Color(1f, 0.5f, 0f, 0.5f);
        LoadingBar.BorderColor = new Color(1, 0.5f, 0, 1);
        LoadingBar.BorderColorIfZero = new Color(1, 0.5f, 0, 1);
    }

    #region Initialization

    private static ILog Log = LogManager.GetLogger(typeof(GameLoadingControl));

    /// <summary>
    /// Initializes <see cref="GameLoadingControl"/>. Creates a background and loading bar, then calls Engine to create the <see cref="Game"/>.
    /// </summary>
    ///     /// <param name="mainMenuController">Creates from menu</param>
    /// <param name="difficulty">New game difficulty</param>
    /// <param name="isDebugLoad">Enable debug version?</param>
    public void InitializeGameLoadingControl(MainMenuController mainMenuController, Difficulty difficulty, bool isDebugLoad, HouseFlag flag, string houseName, string factionName, LanguageGender factionNameGender, IPortrait portrait, string charName, IList<IStartingTrait> traitList, HouseRole skill, bool isUsingTutorial = false)
    {
        MainMenuController = mainMenuController;

        GameLoader gameLoader = new GameLoader();
        gameLoader.GameCreationProgressed += GameLoader_GameCreationProgressed;
        gameLoader.GameCreated += GameLoader_GameCreated;

        GameConfig gameConfig = new GameConfig();
        // The seed is logged so that a generated galaxy can be reproduced.
        Log.Debug("gameConfig.Seed = " + gameConfig.Seed);
        gameConfig.ShowTutorial = isUsingTutorial;
        gameConfig.AgeOfGalaxyInYears = 0;
        gameConfig.Difficulty = difficulty;

        // House name etc
        gameConfig.Flag = flag;
        gameConfig.CharacterName = charName;
        gameConfig.HouseName = houseName;
        gameConfig.FactionName = factionName;
        gameConfig.FactionNameGender = factionNameGender;

        gameConfig.PlayerPortrait = portrait;
        gameConfig.PlayerSkillStrength = skill;
        gameConfig.ValidateMap = MapManager.ValidateMap;
        gameConfig.ModSetup = GetModSetup();

        // A null trait list leaves the default starting traits.
        if (traitList != null)
        {
            gameConfig.ChosenStartingTraitList.AddFromList(traitList);
        }

        // Creation reports back through the events subscribed above, which may arrive on another
        // thread.
        gameLoader.CreateGame(gameConfig);

        SteamManager.Wrapper.SetStat(SteamStatBoolKey.HasStartedGame, true);
    }

    /// <summary>
    /// Initializes <see cref="GameLoadingControl"/>. Creates a background and loading bar, then calls Engine to create <see cref="Game"/>.
    /// </summary>
    ///     /// <param name="mainMenuController">Creates from menu</param>
    /// <param name="filename">The path to the saved file.</param>
    public void InitializeGameLoadingControl(MainMenuController mainMenuController, string filename)
    {
        MainMenuController = mainMenuController;

        GameLoader gameLoader = new GameLoader();
        gameLoader.GameLoadingProgressed += GameLoader_GameLoadingProgressed;
        gameLoader.GameLoaded += GameLoader_GameLoaded;
        // Only the saved-game path subscribes to a failure event; the new-game path has no failure
        // handling here.
        gameLoader.GameLoadFailed += GameLoader_GameLoadFailed;

        gameLoader.LoadGame(filename);
    }

    private void GameLoader_GameLoadFailed(object sender, GameLoadFailedEventArgs e)
    {
        LoggingHelper.ErrorPause(Log, "Game Load Failed: " + e.Message + ", Exception: " + e.Exception);

        // The loading screen goes and the menu comes back, as after a game that ended.
        MainManager.ActionQueue.Add(() =>
        {
            Destroy(gameObject);
            MainMenuController.BackToMenu(true);
        });
    }

    void OnDestroy()
    {
        MainManager.GlobalObjectPool.Release(LoadingBar);
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Returns game creation progress as message asynchronously. <see cref="GameCreationProgressedEventArgs"/> is a data callback class instantiated in engine and called to update progress on new game startup.
    /// </summary>
    private void GameLoader_GameCreationProgressed(object sender, GameCreationProgressedEventArgs e)
    {
        MainManager.ActionQueue.Add(() =>
        {
            // The 0.009 factor caps progress at 0.9 (100 percent gives 0.9), leaving 0.95 and 1.0
            // for the steps done after the game exists.
            LoadingBar.Value = e.PercentComplete * 0.009f; // Percent Complete is out of 100
        });
    }

    /// <summary>
    /// Returns game loading progress as message asynchronously. <see cref="GameLoadingProgressedEventArgs"/> is a data callback class instantiated in engine and called to update progress on game loading.
    /// </summary>
    private void GameLoader_GameLoadingProgressed(object sender, GameLoadingProgressedEventArgs e)
    {
        MainManager.ActionQueue.Add(() =>
        {
            LoadingBar.Value = e.PercentComplete * 0.009f; // Percent Complete is out of 100
        });
    }

    /// <summary>
    /// Called when <see cref="GameLoader"/> has created a Game. Then enable UI.
    /// </summary>
    private void GameLoader_GameCreated(object sender, GameCreatedEventArgs e)
    {
        Game = e.Game;

        // The three steps are queued separately and run in order on the main thread: create the
        // manager, initialize it, then hand over to the menu.
        MainManager.ActionQueue.Add(() =>
        {
            GameManager = GameManager.Create();
            LoadingBar.Value = 0.95f;
        });

        MainManager.ActionQueue.Add(() =>
        {
            // True marks a new game; the saved-game path passes false.
            GameManager.Initialize(Game, MainMenuController, true);
            LoadingBar.Value = 1.0f;
        });

        MainManager.ActionQueue.Add(() =>
        {
            MainMenuController.GameLoaded(this, GameManager);
        });
    }

    /// <summary>
    /// Called when <see cref="GameLoader"/> has loaded a saved game file. Then enable UI.
    /// </summary>
    private void GameLoader_GameLoaded(object sender, GameLoadedEventArgs e)
    {
        Game = e.Game;

        MainManager.ActionQueue.Add(() =>
        {
            GameManager = GameManager.Create();
            LoadingBar.Value = 0.95f;
        });

        MainManager.ActionQueue.Add(() =>
        {
            GameManager.Initialize(Game, MainMenuController, false);
            LoadingBar.Value = 1.0f;
        });

        MainManager.ActionQueue.Add(() =>
        {
            MainMenuController.GameLoaded(this, GameManager);
        });
    }

    #endregion

    private ModSetup GetModSetup()
    {
        ModSetup modSetup = new ModSetup();
        // Mods are added in their stored order from the player preferences list.
        for (int i = 0; i < PlayerPrefsStringList.GetCount("ActiveMods"); i++)
        {
            modSetup.Add(ModLibrary.GetMod(PlayerPrefsStringList.Get("ActiveMods", i)));
        }
        return modSetup;
    }
}
