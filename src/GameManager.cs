/*
 * Builds and runs the in-game UI layer around one Game. Awake assembles canvases, managers and
 * windows from the children of the "Game" prefab. Initialize then binds a Game, seeds the map's
 * particle effects, scales the canvases, subscribes to engine events, refreshes every registered
 * updater and starts the game. Engine event handlers do little themselves: they queue work on
 * MainManager.ActionQueue, and most of that work calls OnGalaxyUpdated, which walks the
 * IContentUpdater list. Turn starts drive Steam stats and achievements, periodic autosaves and
 * tutorial triggers. The expected order is Create, then Initialize once, with OnDestroy
 * unsubscribing and stopping the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.FrontEnd.Logging;
using UnityEngine.EventSystems;
using UnityEngine.Profiling;
using UnityEngine.UI;
using LogManager = log4net.LogManager;
using ILog = log4net.ILog;
using RenderMode = UnityEngine.RenderMode;
using Random = System.Random;
using Object = UnityEngine.Object;
using Component = UnityEngine.Component;

internal class GameManager : ExtendedBehaviour
{
	#region Static

	/// <summary>
	/// Because this is static readonly false, the per-updater trace lines in OnGalaxyUpdated never
	/// run, even when debug logging is enabled.
	/// </summary>
	public static readonly bool IsTraceDebugLogging = false;
	private static readonly ILog Log = LogManager.GetLogger(typeof(GameManager));

	/// <summary>
	/// Instantiates the "Game" prefab from Resources and returns its GameManager, which has not yet
	/// been given a Game; Initialize must be called before any game-dependent member is used.
	/// </summary>
	public static GameManager Create()
	{
		GameObject gameObject = (GameObject)Instantiate(Resources.Load<GameObject>("Game"));
		return gameObject.GetComponent<GameManager>();
	}

	#endregion

	#region Data

	public Game Game { get; private set; }
	/// <summary>
	/// Updaters refreshed in list order by OnGalaxyUpdated; SubscribeToGalaxyUpdated keeps entries
	/// unique, and null or destroyed entries are pruned during a refresh.
	/// </summary>
	private readonly List<IContentUpdater> OnGalaxyUpdateList = new List<IContentUpdater>();
	public MapManager MapManager { get; private set; }

	public GameObject MainUICanvas { get; private set; }
	public GameObject OverlayCanvas { get; private set; }
	public GameObject TopLevelWindowsCanvas { get; private set; }
	public Canvas MapOverlayCanvas { get; private set; }
	public GameObject TutorialCanvas { get; private set; }
	public Canvas TutorialUIAnnotationsCanvas { get; private set; }
	public Canvas ContextActionWindowCanvas { get; private set; }
	public PanelManager PanelManager { get; private set; }
	public EntityViewManager EntityViewManager { get; private set; }
	public HoveredEntityManager HoveredEntityManager { get; private set; }
	public ContrastedCharacterManager ContrastedCharacterManager { get; private set; }
	public SuggestedInfoDispatcher SuggestedInfoDispatcher { get; private set; }
	public MapCameraMovement MapCameraMovement { get; private set; }
	public GameObject TooltipCanvas { get; private set; }
    public MainMenuController MainMenuController { get; private set; }
	public UpdatePanelsManager UpdatePanelsManager { get; private set; }
	public ActionManager ActionManager { get; private set; }
	public DevelopmentHelper DevelopmentHelper { get; private set; }
	public PleaseWaitPanelController PleaseWait { get; private set; }
	public ChooseSystemPanelController ChooseSystemController { get; private set; }
	public RevTurnSummaryController TurnSummaryController { get; private set; }
	public QuickbarController Quickbar { get; private set; }
	public EntityDraggingController DragController { get; private set; }
	public StarSystemMetadata StarData { get; private set; }
	public MapLevelContainerController MapLevelContainer { get; private set; }
	public RevisedTextBoxController MessageBox { get; private set; }
	public TopLevelWindowsManager TopLevelWindowsManager { get; private set; }
	public CodexWindowController Codex { get; private set; }
	public ContextActionsWindow ContextActionsWindow { get; private set; }
	public TutorialDisplayManager TutorialDisplayManager { get; private set; }
	public HighlightedSystemsController HighlightedSystemsController { get; private set; }
	public CombatWindowController CombatWindow { get; private set; }
	public CombatBuildupUIController CombatBuildupController { get; private set; }

	/// <summary>
	/// Set by StartGame and cleared by the first OnPlayerTurnStarted, so the start-of-game branch
	/// runs exactly once and the achievement and autosave branch only from the next turn on.
	/// </summary>
	private bool IsFirstTurn;

	/// <summary>
	/// Full-screen "Saving Message" overlay built hidden in Awake; only AutosaveGame shows it, and
	/// only for the frames around the save call.
	/// </summary>
	private GameObject AutoSaveMessageObject;

	public int FamilyTreeDepth = 9;

	/// <summary>
	/// False before Initialize, because Game is still null; otherwise it reflects Game.IsStatic.
	/// </summary>
	public bool CanReadState
	{
		get
		{
			return (Game != null && Game.IsStatic);
		}
	}

	/// <summary>
	/// Reads the global Settings on every access, so a changed setting takes effect without
	/// notifying this object.
	/// </summary>
	public bool ShowHelpTooltips
	{
		get
		{
			return Settings.ShowHelpTooltips;
		}
	}

    /// <summary>
    /// Changed only through SetPlayerIsTyping and UnsetPlayerIsTyping.
    /// </summary>
    public bool IsPlayerTyping { get; private set; }

	#endregion

	#region Event Handlers

	/// <summary>
	/// Raised from the queued action in the matching engine handler, after OnGalaxyUpdated has
	/// refreshed the updaters and before the tutorial trigger, so subscribers see a refreshed UI.
	/// </summary>
	public event Action<PlayerUpdateSetEventArgs> PlayerUpdateSet;
	public event Action<PlayerDecisionSetEventArgs> PlayerDecisionSet;

	#endregion

	#region Setup

	/// <summary>
	/// Creation order matters here: MapManager and MainUICanvas must exist before the panels that
	/// use them, and TopLevelWindowsManager must exist before any window is registered with it.
	/// </summary>
	private void Awake()
	{
		// Found first because the Map Overlay Canvas is placed by this transform's sibling index.
		MapManager = GetComponentInTree<MapManager>("Map");

		MainUICanvas = transform.Find("Main UI Canvas").gameObject;

		DevelopmentHelper = transform.Find("Development Canvas").gameObject.GetComponent<DevelopmentHelper>();
		DevelopmentHelper.InitializeDevelopmentHelper(this);

		PanelManager = UIFactory.CreateWithComponent<PanelManager>(MainUICanvas);

		EntityViewManager = gameObject.AddComponent<EntityViewManager>();
		EntityViewManager.InitializeEntityViewManager(this, PanelManager);

		HoveredEntityManager = gameObject.AddComponent<HoveredEntityManager>();
		HoveredEntityManager.InitializeHoveredEntityManager(this);

		ContrastedCharacterManager = gameObject.AddComponent<ContrastedCharacterManager>();

		SuggestedInfoDispatcher = gameObject.AddComponent<SuggestedInfoDispatcher>();
		SuggestedInfoDispatcher.InitializeSuggestedInfoDispatcher(this);

		TooltipCanvas = transform.Find("Tooltip Canvas").gameObject;

		TutorialCanvas = transform.Find("Tutorial Canvas").gameObject;
		// This value only holds until the canvas is reordered below, where it is raised to 34.
		TutorialCanvas.GetComponent<Canvas>().sortingOrder = 32;

		OverlayCanvas = transform.Find("Overlay Canvas").gameObject;

		TopLevelWindowsCanvas = transform.Find("Top Level Window Canvas").gameObject;

		// Looked up in the whole scene rather than under this prefab, so a MapCameraMovement must
		// already exist when Awake runs.
		MapCameraMovement = FindObjectOfType<MapCameraMovement>();
		MapCameraMovement.Initialize(this);

		// Each UI canvas is registered as blocking with the camera controller; the context action
		// canvas is registered separately once it has been created.
		MapCameraMovement.RegisterBlockingCanvas(MainUICanvas.GetComponent<Canvas>());
		MapCameraMovement.RegisterBlockingCanvas(TutorialCanvas.GetComponent<Canvas>());
		MapCameraMovement.RegisterBlockingCanvas(OverlayCanvas.GetComponent<Canvas>());
		MapCameraMovement.RegisterBlockingCanvas(TopLevelWindowsCanvas.GetComponent<Canvas>());
		MapCameraMovement.RegisterBlockingCanvas(DevelopmentHelper.GetComponent<Canvas>());

		PleaseWait = UIFactory.CreateWithComponent<PleaseWaitPanelController>(MainUICanvas);
		ChooseSystemController = UIFactory.CreateWithComponent<ChooseSystemPanelController>(MainUICanvas);

		// A plain object rather than a component; the turn summary, codex and combat windows are
		// registered with it below.
		TopLevelWindowsManager = new TopLevelWindowsManager(this);

		// Placed directly after the map in sibling order, with the level container directly after
		// it. For example, if Map sits at index 3, this canvas takes 4 and MapLevelContainer takes
		// 5.
		MapOverlayCanvas = UIFactory.CreateWithComponent<Canvas>(gameObject);
		MapOverlayCanvas.transform.SetSiblingIndex(MapManager.transform.GetSiblingIndex() + 1);
		MapOverlayCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		MapOverlayCanvas.sortingOrder = 2;
		MapOverlayCanvas.gameObject.name = "Map Overlay Canvas";

		MapLevelContainer = UIFactory.CreateWithComponent<MapLevelContainerController>(gameObject);
		MapLevelContainer.transform.SetSiblingIndex(MapOverlayCanvas.transform.GetSiblingIndex() + 1);

		// SetSiblingIndex inserts and shifts later siblings. If Top Level Window Canvas sits at 5,
		// Tutorial goes to 6, the annotations canvas then takes 6 and pushes Tutorial to 7, and
		// the context window canvas takes 7 and pushes Tutorial to 8. For screen-space overlay
		// canvases the sorting orders 32, 33 and 34 decide what draws on top, so Tutorial ends up
		// above both.
		TutorialCanvas.transform.SetSiblingIndex(TopLevelWindowsCanvas.transform.GetSiblingIndex() + 1);
		TutorialCanvas.GetComponent<Canvas>().sortingOrder = 34;
		
		TutorialUIAnnotationsCanvas = UIFactory.CreateWithComponent<Canvas>(gameObject);
		TutorialUIAnnotationsCanvas.transform.SetSiblingIndex(TopLevelWindowsCanvas.transform.GetSiblingIndex() + 1);
		TutorialUIAnnotationsCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		TutorialUIAnnotationsCanvas.sortingOrder = 32;
		TutorialUIAnnotationsCanvas.gameObject.name = "Tutorial UI Annotations Canvas";

		ContextActionWindowCanvas = UIFactory.CreateWithComponent<Canvas>(gameObject);
        ContextActionWindowCanvas.transform.SetSiblingIndex(TutorialUIAnnotationsCanvas.transform.GetSiblingIndex() + 1);
		ContextActionWindowCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        ContextActionWindowCanvas.sortingOrder = 33;
		ContextActionWindowCanvas.gameObject.name = "Context Action Window Canvas";
		// The GraphicRaycaster lets this canvas's UI receive pointer events, and the CanvasScaler
		// sits beside the scaleFactor that this class sets directly.
		ContextActionWindowCanvas.gameObject.AddComponent<GraphicRaycaster>();
		ContextActionWindowCanvas.gameObject.AddComponent<CanvasScaler>();

		MapCameraMovement.RegisterBlockingCanvas(ContextActionWindowCanvas);

		// Stretched over the whole main canvas and left inactive; ShowActionManager enables and
		// initializes it from StartGame.
		ActionManager = UIFactory.CreateWithComponent<ActionManager>(MainUICanvas);
		UIFactory.SetCustomStretch(ActionManager.gameObject, 0.0f, 0.0f, 1.0f, 1.0f);
		ActionManager.gameObject.SetActive(false);

		// Created without a parent and registered as a top-level window; Initialize sets it up and
		// hides it.
		TurnSummaryController = UIFactory.CreateWithComponent<RevTurnSummaryController>(null);
		TopLevelWindowsManager.Register(TurnSummaryController);

		UpdatePanelsManager = gameObject.AddComponent<UpdatePanelsManager>();

		// A transparent root stretched over the main canvas holds a half-transparent black band
		// with the localized autosave text centred in it.
		AutoSaveMessageObject = UIFactory.CreateEmpty("Saving Message", MainUICanvas);
		AutoSaveMessageObject.AddComponent<Image>().SetConcise(new Color(0.0f, 0.0f, 0.0f, 0.0f));
		UIFactory.SetCustomStretch(AutoSaveMessageObject, 0.0f, 0.0f, 1.0f, 1.0f);

		GameObject autoSaveMessageBackground = UIFactory.CreateEmpty("Background", AutoSaveMessageObject);
		autoSaveMessageBackground.AddComponent<Image>().SetConcise(new Color(0.0f, 0.0f, 0.0f, 0.5f));
		UIFactory.SetCustomStretch(autoSaveMessageBackground, new Rect(0.0f, 0.0f, 100.0f, 100.0f), new Rect(0.0f, 40.0f, 100.0f, 20.0f));

		TextRenderer autoSaveMessage = TextRenderer.CreateWithinContainer(autoSaveMessageBackground);
		autoSaveMessage.InitializeTextRenderer(null, TextType.SmallHeader, TMPro.TextAlignmentOptions.Center,
			Telmetra.StarDynasties.Engine.Text.LazyText.Get(Parameters.GetString("UI.AutosavingMessage")));
		UIFactory.SetCustomStretch(autoSaveMessage.ContainerObject, 0.0f, 0.0f, 1.0f, 1.0f);

		AutoSaveMessageObject.SetActive(false);

		// Added to the Overlay Canvas object itself rather than created as a new child.
		DragController = OverlayCanvas.AddComponent<EntityDraggingController>();
		DragController.InitializeEntityDraggingController(this);

		// Anchored at the bottom-left and kept hidden until StartGame finds the Resources lock
		// open or ShowQuickbar is called.
		Quickbar = UIFactory.CreateWithComponent<QuickbarController>("Quickbar", MainUICanvas);
		UIFactory.SetPositionFromBottomLeft(Quickbar.gameObject, 0, 0);
		Quickbar.InitializeQuickbarController(this);
		Quickbar.gameObject.SetActive(false);

		// The message box, codex, combat and context windows are created without a parent; only
		// the codex and the combat window are registered with TopLevelWindowsManager.
		MessageBox = UIFactory.CreateWithComponent<RevisedTextBoxController>(null);
		MessageBox.InitializeRevisedTextBoxController(this);
		MessageBox.gameObject.SetActive(false);

		Codex = UIFactory.CreateWithComponent<CodexWindowController>(null);
		Codex.InitializeCodexWindowController(this);
		TopLevelWindowsManager.Register(Codex);

		CombatWindow = UIFactory.CreateWithComponent<CombatWindowController>(null);
		TopLevelWindowsManager.Register(CombatWindow);

		ContextActionsWindow = UIFactory.CreateWithComponent<ContextActionsWindow>(null);
		ContextActionsWindow.InitializeContextActionsWindow(this);

		// Constructed here, but its Initialize call waits until the end of Initialize, once the
		// game has started.
		HighlightedSystemsController = new HighlightedSystemsController(this);
	}

	/// <summary>
	/// Call once, after Awake. Engine events are subscribed before StartGame calls Game.Start, so
	/// events raised while the game starts already reach these handlers. The final queued action
	/// runs only when MainManager processes its queue.
	/// </summary>
	public void Initialize(Game game, MainMenuController mainMenuController, bool isNewGame)
	{
		MainManager.CameraPool.ClearFlags();

		Game = game;
		MainMenuController = mainMenuController;

		LoadModSprites();
		Game.ModsReloaded += Game_ModsReloaded;

		SetGamePopupImportanceSettings();

		// Seeding from the hash of Game.ID ties the map's particle and nebula randomness to the
		// game instead of the clock. The seeds drawn depend on the order GetComponentsInChildren
		// returns.
		Random random = new Random(Game.ID.GetHashCode());
		// Every particle system gets a seed, but those sharing an object with a NebulaGenerator
		// are not played here; the generators receive further values from the same Random.
		foreach (ParticleSystem particle in MapManager.gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			// Random.Next never returns a negative number, so the cast to uint keeps the value
			// unchanged.
			particle.randomSeed = (uint)random.Next();
			if (particle.gameObject.GetComponent<NebulaGenerator>() == null)
			{
				particle.Play();
			}
		}
		foreach (NebulaGenerator nebula in MapManager.gameObject.GetComponentsInChildren<NebulaGenerator>())
		{
			nebula.InitializeNebulaGenerator(random.Next());
		}

		StarData = new StarSystemMetadata(this);

		// The Map Overlay and Tutorial UI Annotations canvases are not scaled, either here or in
		// UIScaleManager_ScaleChanged.
		MainUICanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		TooltipCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		OverlayCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		TopLevelWindowsCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		TutorialCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		ContextActionWindowCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

		// Removed in OnDestroy.
		MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

		Log.Info("Initializing Game");

		MapManager.InitializeMapManager(this);
		UpdatePanelsManager.InitializeUpdatePanelsManager(this, MainUICanvas);

		PanelManager.InitializePanelManager(this);
		ContrastedCharacterManager.InitializeContrastedCharacterManager(this);
		TurnSummaryController.InitializeRevTurnSummaryController(this);
		TurnSummaryController.gameObject.SetActive(false);
		EntityViewManager.Hook();
		ChooseSystemController.InitializeChooseSystemPanelController(this);
		MapLevelContainer.InitializeMapLevelContainerController(this);
		
		// Removed both in Game_GameEnding and in OnDestroy.
		Game.PlayerTurnStarted += Game_PlayerTurnStarted;
		Game.PlayerUpdateSet += Game_CurrentPlayerUpdateSet;
		Game.PlayerDecisionSet += Game_CharacterDeciding;
		Game.Debug.DebugEventTriggered += Debug_DebugEventTriggered;
		Game.PlayerActionCompleted += Game_PlayerActionCompleted;
		Game.GameEnding += Game_GameEnding;

		CombatWindow.InitializeCombatWindowController(this);
		CombatBuildupController = new CombatBuildupUIController(this);

		// The first refresh runs before StartGame; it also hides the please-wait panel.
		OnGalaxyUpdated();

		TutorialDisplayManager = TutorialCanvas.AddComponent<TutorialDisplayManager>();
		TutorialDisplayManager.InitializeTutorialDisplayManager(this);

		StartGame();

		// The main character overview is triggered only when no tutorial message is showing and
		// the concept-messages lock is still closed.
		if (Game.TutorialStateManager.CurrentlyShownMessageType == null
			&& !Game.TutorialStateManager.IsUnlocked(TutorialLock.CompleteConceptMessages))
		{
			Game.TutorialStateManager.Trigger(TutorialEvent.MainCharacterOverview);
		}

		HighlightedSystemsController.Initialize();

		// Must be last statement within initialize
		MainManager.ActionQueue.Add(new Action(() =>
		{
			TutorialDisplayManager.ContinueTutorial();
		}));
	}

	/// <summary>
	/// If Initialize never ran, Game and CombatBuildupController are null and both blocks are
	/// skipped; otherwise the engine events are detached before Game.Stop.
	/// </summary>
	private void OnDestroy()
	{
		MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;

		if (Game != null)
		{
			Game.PlayerTurnStarted -= Game_PlayerTurnStarted;
			Game.PlayerUpdateSet -= Game_CurrentPlayerUpdateSet;
			Game.PlayerDecisionSet -= Game_CharacterDeciding;
			Game.Debug.DebugEventTriggered -= Debug_DebugEventTriggered;
			Game.PlayerActionCompleted -= Game_PlayerActionCompleted;
			Game.Stop();
		}

		if (CombatBuildupController != null)
		{
			CombatBuildupController.OnDestroy();
		}
	}

	#endregion

	#region Main Loop

	/// <summary>
	/// Pressing Escape in any frame leaves for the menu directly through QuitToMenu.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			QuitToMenu();
		}
	}

	#endregion

	#region Public

	/// <summary>
	/// Duplicate registrations are ignored; Contains scans the list linearly.
	/// </summary>
	public void SubscribeToGalaxyUpdated(IContentUpdater updater)
	{
		if (!OnGalaxyUpdateList.Contains(updater))
		{
			OnGalaxyUpdateList.Add(updater);
		}
	}

	/// <summary>
	/// Does nothing when the updater is absent.
	/// </summary>
	public void UnsubscribeFromGalaxyUpdated(IContentUpdater updater)
	{
		OnGalaxyUpdateList.Remove(updater);
	}

	/// <summary>
	/// All five conditions must hold. For example, a game on Insane difficulty, or one using more
	/// than the core mods, never unlocks achievements through this method. The SetStat calls in
	/// OnPlayerTurnStarted do not pass through these checks.
	/// </summary>
	public void UnlockAchievement(SteamAchievementKey key)
	{
		if (Game.Difficulty != Difficulty.Insane
			&& !Game.IsNoLongerWinnable
			&& !Game.CheckIfUsedDevTools()
			&& !Game.ModSetup.IsUsingMoreThanCore
			&& Game.TutorialStateManager.IsUnlocked(TutorialLock.PausedGame))
		{
			SteamManager.Wrapper.UnlockAchievement(key);
		}
	}

	/// <summary>
	/// Passes false to BackToMenu, whereas the queued return after Game_GameEnding passes true.
	/// </summary>
	public void QuitToMenu()
	{
		DevelopmentHelper.gameObject.SetActive(false);
        MainMenuController.BackToMenu(false);
	}

	/// <summary>
	/// Only re-enables DevelopmentHelper, which QuitToMenu disables.
	/// </summary>
	public void ResumeGame()
	{
		DevelopmentHelper.gameObject.SetActive(true);
	}

    #endregion

    #region Private

    internal void ShowQuickbar()
    {
        Quickbar.gameObject.SetActive(true);
    }

    public void ShowBottomLeftControl()
	{
		ActionManager.ShowBottomLeftToolbar();
	}

	public void ShowBottomRightControl()
	{
		ActionManager.ShowBottomRightToolbar();
	}

	/// <summary>
	/// Each call re-runs InitializeActionManager on the enabled object; the call is skipped when
	/// ActionManager.IsNull() reports true.
	/// </summary>
	public void ShowActionManager()
	{
		if (!ActionManager.IsNull())
		{
			ActionManager.gameObject.SetActive(true);
			ActionManager.InitializeActionManager(this);
		}
	}

	public void ShowSuggestionPanel()
	{
		ActionManager.BottomLeftToolbarController.ShowSuggestions();
	}

	/// <summary>
	/// Shows the toolbars, quickbar and suggestions according to which tutorial locks are open,
	/// then enables clicks and update panels. Game.Start comes last so that the UI is ready when
	/// the engine starts.
	/// </summary>
	private void StartGame()
	{
		IsFirstTurn = true;
		ShowActionManager();
		
		if (Game.TutorialStateManager.IsUnlocked(TutorialLock.Resources))
		{
			ShowBottomLeftControl();
            Quickbar.gameObject.SetActive(true);
            Quickbar.LoadQuickbar();
		}
		if (Game.TutorialStateManager.IsUnlocked(TutorialLock.EndTurn))
		{
			ShowBottomRightControl();
		}
		if (Game.TutorialStateManager.IsUnlocked(TutorialLock.StarSystemSuggestions))
		{
			ShowSuggestionPanel();
		}
        EntityViewManager.ClearFocused(true);
		EntityViewManager.IsAcceptingClicks = true;
		EntityViewManager.IsOpeningSubPanels = true;
		UpdatePanelsManager.IsShowingUpdates = true;

		Log.Info("Starting Game");

		Game.Start();
	}

	/// <summary>
	/// Does nothing until the popup settings have been saved at least once. In a tutorial game
	/// whose HaveFunMessage is not yet seen, all three modifiers are zeroed; otherwise they are
	/// copied from Settings.
	/// </summary>
	public void SetGamePopupImportanceSettings()
	{
		if (Settings.Popups_SettingsSetAtLeastOnce)
		{
			if (Game.TutorialStateManager.IsTutorialGame
				&& !Game.TutorialStateManager.IsSeen<HaveFunMessage>())
			{
				Game.GalaxyView.OverallImportanceModifier = 0;
				Game.GalaxyView.HouseMembersImportanceModifier = 0;
				Game.GalaxyView.KinImportanceModifier = 0;
			}
			else
			{
				Game.GalaxyView.OverallImportanceModifier = Settings.Popups_OverallImportanceModifier;
				Game.GalaxyView.HouseMembersImportanceModifier = Settings.Popups_HouseMembersImportanceModifier;
				Game.GalaxyView.KinImportanceModifier = Settings.Popups_KinImportanceModifier;
			}
		}
	}

    /// <summary>
    /// Logs only on a change of state, so repeated calls are silent.
    /// </summary>
    public void SetPlayerIsTyping()
    {
        if (IsPlayerTyping == false)
        {
			Log.Debug("Player marked as typing");
            IsPlayerTyping = true;
        }
    }

    public void UnsetPlayerIsTyping()
    {
        if (IsPlayerTyping == true)
        {
			Log.Debug("Player marked as no longer typing");
            IsPlayerTyping = false;
        }
    }

	#endregion

	#region Events

	/// <summary>
	/// Logs a memory snapshot, hides the please-wait panel, then refreshes updaters. An index loop
	/// is used so entries can be removed mid-walk, and i is decremented after RemoveAt to revisit
	/// the shifted slot. For example, with [A, null, B], the null at 1 is removed, i drops to 0,
	/// the loop increments it back to 1, and B is processed.
	/// </summary>
	public void OnGalaxyUpdated()
	{
		string snapshot = string.Concat(
			"Memory Usage Snapshot > ", "MonoHeapSize=", Profiler.GetMonoHeapSizeLong().ToString("N0"), "; ",
			"MonoUsedSize=", Profiler.GetMonoUsedSizeLong().ToString("N0"), "; ",
			"TotalAllocatedMemory=", Profiler.GetTotalAllocatedMemoryLong().ToString("N0"), "; ",
			"TotalReservedMemory=", Profiler.GetTotalReservedMemoryLong().ToString("N0"), "; ",
			"TotalUnusedReservedMemory=", Profiler.GetTotalUnusedReservedMemoryLong().ToString("N0"));
		Log.Debug(snapshot);

		Log.Debug("Galaxy Updated UI Event");

		PleaseWait.gameObject.SetActive(false);

		for (int i = 0; i < OnGalaxyUpdateList.Count; i++)
		{
			// This comparison runs on the interface type, so it catches only true null references;
			// the next check handles MonoBehaviour entries whose gameObject compares equal to
			// null.
			if (OnGalaxyUpdateList[i] == null)
			{
				LoggingHelper.ErrorPause(Log, "A reference in OnGalaxyUpdateList is null");
				OnGalaxyUpdateList.RemoveAt(i);
				i--;
				continue;
			}
            if (OnGalaxyUpdateList[i] is MonoBehaviour)
			{
				if ((OnGalaxyUpdateList[i] as MonoBehaviour).gameObject == null)
				{
					LoggingHelper.ErrorPause(Log, "A MonoBehaviour in OnGalaxyUpdateList has a null gameObject ("
						+ OnGalaxyUpdateList[i].ToString() + ")");
					OnGalaxyUpdateList.RemoveAt(i);
					i--;
					continue;
				}
			}

			// Updaters flagged AllowInactiveUpdate are always refreshed; otherwise only
			// MonoBehaviours active in the hierarchy are. A non-MonoBehaviour without the flag is
			// never refreshed.
			bool isUpdating = OnGalaxyUpdateList[i].AllowInactiveUpdate;
			if (!isUpdating)
			{
				MonoBehaviour monoBehaviour = OnGalaxyUpdateList[i] as MonoBehaviour;
				isUpdating = (monoBehaviour != null && monoBehaviour.gameObject.activeInHierarchy);
			}

			if (isUpdating)
			{
				if (GameManager.IsTraceDebugLogging && Log.IsDebugEnabled)
				{
					MonoBehaviour monoBehaviour = OnGalaxyUpdateList[i] as MonoBehaviour;
					Log.Debug("Updating " + OnGalaxyUpdateList[i].GetType().Name + " on "
						+ (monoBehaviour == null ? "NULL" : monoBehaviour.name));
				}
				// Count is read again on every pass, so updaters added during UpdateContents are
				// refreshed in this same walk.
				OnGalaxyUpdateList[i].UpdateContents();
			}
		}

		Log.Debug("Galaxy Updated UI Event Handled");
	}

	/// <summary>
	/// Only logs and queues the work; OnPlayerTurnStarted runs when MainManager processes its
	/// action queue.
	/// </summary>
	private void Game_PlayerTurnStarted(object sender, PlayerTurnStartedEventArgs e)
	{
		Log.Info("Engine Event: Player Turn Started");
		MainManager.ActionQueue.Add(OnPlayerTurnStarted);
	}

	/// <summary>
	/// Two separate queued actions, in order: first the refresh, then the tutorial trigger.
	/// </summary>
	private void Game_PlayerActionCompleted(object sender, PlayerActionCompletedEventArgs e)
	{
		Log.Info("Engine Event: Player Action Completed");
		MainManager.ActionQueue.Add(OnGalaxyUpdated);
		MainManager.ActionQueue.Add(() =>
		{
			Game.TutorialStateManager.Trigger(TutorialEvent.PlayerActionCompleted);
		});
	}

	/// <summary>
	/// The first turn either starts story mode or beeps, and never calls StartTurn. Later turns
	/// record turn milestones, check league size and then either autosave or call StartTurn. The
	/// SecondPlayerTurnStarted trigger fires on every turn, including the first.
	/// </summary>
	private void OnPlayerTurnStarted()
	{
		OnGalaxyUpdated();

		if (IsFirstTurn)
		{
			IsFirstTurn = false;
			if (Game.IsInStoryMode)
			{
				Game.StartStoryModeTurn();
			}
			else
			{
				MainManager.AudioManager.PlayEffectSeperately("progressbeep");
			}
		}
		else
		{
			if (!Game.TutorialStateManager.IsTutorialGame)
			{
				// The else-if chain matches at most one turn value. Turns 11 and 21 go through the
				// gated UnlockAchievement, while the other turns set Steam stats directly. All of
				// these are skipped in tutorial games.
				if (Game.GalaxyView.Turn == 4)
				{
					SteamManager.Wrapper.SetStat(SteamStatBoolKey.Halfway, true);
				}
				else if (Game.GalaxyView.Turn == 8)
				{
					SteamManager.Wrapper.SetStat(SteamStatBoolKey.Noviceway, true);
				}
				else if (Game.GalaxyView.Turn == 11)
				{
					UnlockAchievement(SteamAchievementKey.MakeMoney);
				}
				else if (Game.GalaxyView.Turn == 16)
				{
					SteamManager.Wrapper.SetStat(SteamStatBoolKey.Journeyway, true);
				}
				else if (Game.GalaxyView.Turn == 21)
				{
					UnlockAchievement(SteamAchievementKey.TipTheScales);
				}
				else if (Game.GalaxyView.Turn == 32)
				{
					SteamManager.Wrapper.SetStat(SteamStatBoolKey.Wayfarerway, true);
				}
				else if (Game.GalaxyView.Turn == 64)
				{
					SteamManager.Wrapper.SetStat(SteamStatBoolKey.Hardcoreway, true);
				}
			}

			// Requires a master faction. For example, a league of 22 systems unlocks SwallowUp
			// only, and a league of 30 or more also unlocks SimplePossession.
			if (Game.GalaxyView.PlayerFaction != null && Game.GalaxyView.PlayerFaction.IsMasterFaction
				&& Game.GalaxyView.PlayerLeague.NumSystems >= 15)
			{
				UnlockAchievement(SteamAchievementKey.SwallowUp);
				if (Game.GalaxyView.PlayerLeague.NumSystems >= 30)
				{
					UnlockAchievement(SteamAchievementKey.SimplePossession);
				}
			}

			// A frequency of 0 turns autosave off. With a frequency of 5, ticks 5, 10, 15 and so
			// on autosave when the ProvialFilesOnly lock is open. Either way StartTurn runs once,
			// because AutosaveGame ends by calling it after the save.
			int autoChangeFreq = Settings.AutosaveFrequency;
			if (autoChangeFreq != 0 && Game.GalaxyView.CurrentTime.Tick % autoChangeFreq == 0)
			{
				if (Game.TutorialStateManager.IsUnlocked(TutorialLock.ProvialFilesOnly))
				{
					StartCoroutine(AutosaveGame());
				}
				else
				{
					StartTurn();
				}
			}
			else
			{
				StartTurn();
			}
		}

		Game.TutorialStateManager.Trigger(TutorialEvent.SecondPlayerTurnStarted);
	}

	/// <summary>
	/// The summary is logged at once, while the refresh, the public PlayerUpdateSet event and the
	/// CharacterUpdateSet tutorial trigger run later in one queued action, in that order.
	/// </summary>
	private void Game_CurrentPlayerUpdateSet(object sender, PlayerUpdateSetEventArgs e)
	{
		Log.Info("Engine Event: Current Player Update Set (" + e.PlayerUpdate.Summary + ")");
		MainManager.ActionQueue.Add(() =>
		{
			OnGalaxyUpdated();

			if (PlayerUpdateSet != null)
			{
				PlayerUpdateSet(e);
			}

			Game.TutorialStateManager.Trigger(TutorialEvent.CharacterUpdateSet);
		});
	}

	/// <summary>
	/// Follows the same pattern as Game_CurrentPlayerUpdateSet and fires the same
	/// CharacterUpdateSet tutorial event.
	/// </summary>
	private void Game_CharacterDeciding(object sender, PlayerDecisionSetEventArgs e)
	{
		Log.Info("Engine Event: Character Deciding (" + e.DecisionUpdate.Summary + ")");
		MainManager.ActionQueue.Add(() =>
		{
			OnGalaxyUpdated();

			if (PlayerDecisionSet != null)
			{
				PlayerDecisionSet(e);
			}

			Game.TutorialStateManager.Trigger(TutorialEvent.CharacterUpdateSet);
		});
	}

	/// <summary>
	/// Detaches the engine handlers at once, so no further engine event queues UI work; the return
	/// to the menu itself is queued.
	/// </summary>
	private void Game_GameEnding(object sender, GameEndingEventArgs e)
	{
		Game.PlayerTurnStarted -= Game_PlayerTurnStarted;
		Game.PlayerUpdateSet -= Game_CurrentPlayerUpdateSet;
		Game.PlayerDecisionSet -= Game_CharacterDeciding;
		Game.Debug.DebugEventTriggered -= Debug_DebugEventTriggered;
		Game.PlayerActionCompleted -= Game_PlayerActionCompleted;
		Log.Info("Engine Event: Game Ending");
		MainManager.ActionQueue.Add(() =>
		{
			MainMenuController.BackToMenu(true);
		});
	}

	/// <summary>
	/// Queues a refresh followed by the TutorialCompleted trigger.
	/// </summary>
	private void Debug_DebugEventTriggered()
	{
		Log.Info("Engine Event: Debug Event Triggered");
		MainManager.ActionQueue.Add(OnGalaxyUpdated);
		MainManager.ActionQueue.Add(() =>
        {
            Game.TutorialStateManager.Trigger(TutorialEvent.TutorialCompleted);
        });
	}

	/// <summary>
	/// Ignores its argument and reads ScaleMultiplier again, applying it to the same six canvases
	/// as Initialize.
	/// </summary>
	private void UIScaleManager_ScaleChanged(float scaleMultiplier)
	{
		MainUICanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		TooltipCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		TopLevelWindowsCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		OverlayCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		TutorialCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
		ContextActionWindowCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
	}

	/// <summary>
	/// Each yield return null waits one frame, so the saving message renders before the Autosave
	/// call runs and stays up for a frame after it; StartTurn follows only once the overlay is
	/// hidden.
	/// </summary>
	private IEnumerator AutosaveGame()
	{
		AutoSaveMessageObject.SetActive(true);
		yield return null;
		MainManager.ResourceManager.SaveFileManager.Autosave(Game);
		yield return null;
		AutoSaveMessageObject.SetActive(false);
		StartTurn();
	}

	/// <summary>
	/// The popup settings notice appears at most once per game, tracked by the "PopupsNotice" UI
	/// setting. It needs a non-tutorial game or a finished tutorial, the notice not dismissed for
	/// good, at least 16 updates shown, and either the prototyping flag off or a non-negative
	/// overall importance modifier. When it is shown, the tutorial's FirstPlayerTurnStarted trigger
	/// is skipped for that turn; the beep always plays.
	/// </summary>
	private void StartTurn()
	{
		bool isShowingNotice = false;

		if (!Game.TutorialStateManager.IsTutorialGame || Game.TutorialStateManager.IsSeen<HaveFunMessage>())
		{
            if (!Settings.DoNotShowPopupsSettingsNoticeAgain
				&& Game.NumUpdatesShown >= 16)
			{
				if (!Settings.Prototyping_NewEventSystem_SideEvent || Game.GalaxyView.OverallImportanceModifier >= 0)
				{
					if (!Game.UISettings.IsTrue("PopupsNotice"))
					{
						Settings.NumTimesPopupsNoticeShown++;
                        Game.UISettings.Set("PopupsNotice", true);
						ActionManager.BottomRightToolbarController.ShowPopupSettingsNotification();
						isShowingNotice = true;
					}
				}
			}
        }

        if (!isShowingNotice && Game.TutorialStateManager.IsTutorialGame)
		{
			Game.TutorialStateManager.Trigger(TutorialEvent.FirstPlayerTurnStarted);
		}

		MainManager.AudioManager.PlayEffectSeperately("progressbeep");
	}

	/// <summary>
	/// Clears the dynamic sprite roots, then adds one root per mod path, in the order AppendMods
	/// fills the pooled list. The using block returns the list when the loop ends.
	/// </summary>
	private void LoadModSprites()
	{
		MainManager.ResourceManager.ResetDynamicSprites();
		using (PooledList<ModMetadata> mods = PooledList<ModMetadata>.Get(1000))
		{
			Game.ModSetup.AppendMods(mods);
			for (int i = 0; i < mods.Count; i++)
			{
				MainManager.ResourceManager.AddDynamicSpriteRootPath(mods[i].Path);
			}
		}
	}

	/// <summary>
	/// Reloading sprites is queued rather than done inside the engine event.
	/// </summary>
	private void Game_ModsReloaded()
	{
		MainManager.ActionQueue.Add(LoadModSprites);
	}

	#endregion
}
