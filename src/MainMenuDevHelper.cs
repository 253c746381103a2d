/*
 * Adds a developer console to the main menu, drawn with Unity's immediate-mode GUI and toggled by
 * the backquote or period key when both dev-tools settings are on. Awake builds two profiler
 * objects and leaves them inactive. InitializeMainMenuDevHelper then adds a transparent click
 * blocker that is active exactly while the console is shown. Each console button hides the console
 * and then starts a debug game, activates one profiler, dumps global stats, or switches the colour
 * palette by copying a .pal file over Config/colors.csv and relaunching the executable. The
 * palette names come from a scan of Config/ that runs once, in the static constructor.
 */
using Assets.Scripts.Profiling;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

class MainMenuDevHelper : ExtendedBehaviour
{
    #region Static Aspects

    static readonly string ConfigPath = "Config/";
    static readonly Color PanelBackgroundTint = new Color(0, 0, 0, 0.7f);
    static readonly Color GeneralPanelTitleBackgroundColor = new Color(0.3f, 0.3f, 0.3f);
    static readonly Color PanelTitleColor = Color.yellow;

    static readonly Color EntityPanelButtonContent = Color.yellow;
    static readonly Color EntityPanelButtonBackgroundContent = Color.white;

    /// <summary>
    /// Palette names for the console buttons, filled once per run by the static constructor.
    /// </summary>
    static readonly List<string> PaletteList = new List<string>();

    /// <summary>
    /// Strips "Config/color_" and ".pal" from each found path, so a file not named that way keeps
    /// the rest of its path; for example "Config/other.pal" becomes "Config/other". If Config/ does
    /// not exist, Directory.GetFiles throws and the type fails to initialize. Sorting gives the
    /// buttons a stable order.
    /// </summary>
    static MainMenuDevHelper()
    {
        string[] file = Directory.GetFiles(ConfigPath, "*.pal");

        for (int i = 0; i < file.Length; ++i)
            PaletteList.Add(file[i].Replace("Config/color_", string.Empty).Replace(".pal", string.Empty));
        PaletteList.Sort();
    }

    /// <summary>
    /// Fills width * height pixels with one colour and uploads them with Apply; the 2 by 2 white
    /// texture gives the GUI boxes a plain background that GUI.backgroundColor can tint.
    /// </summary>
    static Texture2D MakeTex(int width, int height, Color col)
    {
        Color[] pix = new Color[width * height];

        for (int i = 0; i < pix.Length; ++i)
            pix[i] = col;

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }
    #endregion

    #region Private Fields

    private MainMenuController MainMenuController;

    /// <summary>
    /// True while the console is drawn; ShowDevGUI and HideDevGUI keep the click blocker's active
    /// state in step with it.
    /// </summary>
    bool IsShowingDevGUI = false;

    private UnityEngine.UI.Image BackgroundImage;
    private GUIStyle SolidBoxStyle;
    private Texture2D WhiteTexture;

    private SimulationProfilerAsync SimulationProfilerAsync;
    private SimulationProfilerBlocking SimulationProfilerBlocking;
    #endregion

    #region Unity Event Methods

    /// <summary>
    /// Each profiler lives on its own child object, is initialized with null and is then
    /// deactivated; the console buttons later reactivate these objects.
    /// </summary>
    private void Awake()
    {
        name = "Main Menu Dev Helper";
        WhiteTexture = MakeTex(2, 2, Color.white);

        GameObject simulationProfilerAsyncGameObject = new GameObject("Simulation Profiler Async");
        simulationProfilerAsyncGameObject.SetParent(gameObject);
        SimulationProfilerAsync = simulationProfilerAsyncGameObject.GetAddComponent<SimulationProfilerAsync>();
        SimulationProfilerAsync.InitializeSimulationProfilerAsync(null);
        simulationProfilerAsyncGameObject.SetActive(false);

        GameObject simulationProfilerBlockingGameObject = new GameObject("Simulation Profiler Blocking");
        simulationProfilerBlockingGameObject.SetParent(gameObject);
        SimulationProfilerBlocking = simulationProfilerBlockingGameObject.GetAddComponent<SimulationProfilerBlocking>();
        SimulationProfilerBlocking.InitializeSimulationProfilerBlocking(null);
        simulationProfilerBlockingGameObject.SetActive(false);
    }

    public void InitializeMainMenuDevHelper(MainMenuController mainMenuController)
    {
        this.MainMenuController = mainMenuController;

        gameObject.SetCustomStretch(0, 0, 1, 1);

        BackgroundImage = UIFactory.CreateWithComponent<UnityEngine.UI.Image>("Click Blocker", gameObject);
        BackgroundImage.gameObject.SetCustomStretch(0, 0, 1, 1);
        // Fully transparent, so the blocker covers the menu while the console is up without
        // darkening it.
        BackgroundImage.SetConcise(new Color(0, 0, 0, 0));
        BackgroundImage.gameObject.SetActive(false);

        // Starts hidden; BackgroundImage must already exist because HideDevGUI sets its active
        // state.
        HideDevGUI();
    }

    protected void Update()
    {
        // Both dev-tools settings must be on; then each press of either key flips the console.
        if (Settings.IsDevToolsEnabled && Settings.IsDevToolsShowingInternal)
        {
            if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Period))
            {
                if (IsShowingDevGUI)
                    HideDevGUI();
                else
                    ShowDevGUI();
            }
        }
    }

    protected void OnGUI()
    {
        if (IsShowingDevGUI)
        {
            // Built lazily here because GUI.skin can only be read inside OnGUI.
            if (SolidBoxStyle == null)
            {
                SolidBoxStyle = new GUIStyle(GUI.skin.box);
                SolidBoxStyle.normal.background = WhiteTexture;
            }

            float Size = 300;
            float ScreenHeight = Screen.height;
            // Centres the 300-wide panel; on a 1920-wide screen, myX = 960 - 150 = 810.
            float myX = Screen.width / 2f - Size / 2;
            float titleHeight = 24;

            GUI.backgroundColor = PanelBackgroundTint;
            GUI.Box(new Rect(myX, 0, Size, ScreenHeight), string.Empty, SolidBoxStyle);

            GUI.backgroundColor = GeneralPanelTitleBackgroundColor;
            GUI.contentColor = PanelTitleColor;
            // The 24-high title box draws over the top of the full-height panel, and the button
            // layout area starts just below it.
            GUI.Box(new Rect(myX, 0, Size, titleHeight), "Development Console", SolidBoxStyle);

            // These colours stay set for every button drawn in the area below.
            GUI.contentColor = EntityPanelButtonContent;
            GUI.backgroundColor = EntityPanelButtonBackgroundContent;

            GUILayout.BeginArea(new Rect(myX, titleHeight, Size, ScreenHeight - titleHeight));

            if (GUILayout.Button("Start Debug Game"))
                StartDebugGame();

            if (GUILayout.Button("Profiling Async"))
                ProfilingAsync();

            if (GUILayout.Button("Profiling Block"))
                ProfilingBlock();

            if (GUILayout.Button("Dump Global Stats"))
                SteamManager.Wrapper.DumpGlobalStats();

            // One button per palette found at startup, shown only when ChooseColorPalette is
            // enabled.
            if (FeatureToggles.ChooseColorPalette)
                for(int i=0; i < PaletteList.Count; ++i)
                    if (GUILayout.Button("Switch palette to " + PaletteList[i]))
                        SwitchToPalette(PaletteList[i]);

            GUILayout.EndArea();
        }
    }
    #endregion

    #region Private - Command Methods - Simple

    private void ShowDevGUI()
    {
        IsShowingDevGUI = true;
        BackgroundImage.gameObject.SetActive(IsShowingDevGUI);
    }

    private void HideDevGUI()
    {
        IsShowingDevGUI = false;
        BackgroundImage.gameObject.SetActive(IsShowingDevGUI);
    }

    #endregion

    #region Private - Command Methods - Complex

    private void StartDebugGame()
    {
        HideDevGUI();

        // Random().Next(5) yields 0 to 4, which is cast to HouseRole, so the role is picked at
        // random among the HouseRole values 0 through 4.
        MainMenuController.NewGame(Settings.NewGame_Difficulty,
                                   (HouseRole)new System.Random().Next(5),
                                   true);
    }

    private void ProfilingAsync()
    {
        // Hiding first also deactivates the click blocker before the profiler object is activated.
        HideDevGUI();

        SimulationProfilerAsync.gameObject.SetActive(true);
    }

    private void ProfilingBlock()
    {
        HideDevGUI();

        SimulationProfilerBlocking.gameObject.SetActive(true);
    }
    #endregion

    #region Private - Palette Methods
    private void SwitchToPalette(string filename)
    {
        // "dark" is turned back into "Config/color_dark.pal", the reverse of the name trimming in
        // the static constructor.
        filename = "Config/color_" + filename + ".pal";

        // Overwrites Config/colors.csv with the chosen palette file.
        File.Copy(filename, "Config/colors.csv", true);

        // Turns the data folder path into the executable path, for example ".../Game_Data" into
        // ".../Game.exe", starts that program and quits this instance.
        Process.Start(Application.dataPath.Replace("_Data",".exe"));
        Application.Quit();
    }
    #endregion
}
