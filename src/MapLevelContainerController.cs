using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's next level down: a star system's own map (its scene and its installations), shown
/// over the galaxy map and under the game's panels when the player double-clicks a star. One
/// system at a time; the window's close button or CloseIfOpen returns to the galaxy.
/// </summary>
internal class MapLevelContainerController : ExtendedBehaviour
{
    private static readonly Vector2 WindowSize = new Vector2(720f, 520f);
    private const float Margin = 10f;
    private const float SceneHeight = 300f;

    private GameManager GameManager;
    private Canvas Canvas;
    private WindowController Window;
    private Image Scene;
    private InstallationsPanelController Installations;

    private bool IsOpen => Window.gameObject.activeSelf;

    private void Awake()
    {
        name = "Map Level Container";

        // Its own layer between the map overlay and the game's UI canvases.
        Canvas = gameObject.AddComponent<Canvas>();
        Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        Canvas.sortingOrder = 3;
        gameObject.AddComponent<GraphicRaycaster>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        Scene = UIFactory.CreateWithComponent<Image>("Scene", Window.Content);
        Installations = UIFactory.CreateWithComponent<InstallationsPanelController>(Window.Content);
        Window.gameObject.SetActive(false);
    }

    public void InitializeMapLevelContainerController(GameManager gameManager)
    {
        GameManager = gameManager;

        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None);
        Window.IsDarkBackground = true;
        Window.Closed += CloseIfOpen;
        Window.gameObject.SetSize(WindowSize);

        Scene.SetConcise(Color.white, MainManager.ResourceManager.GetImage("ColonyInterior"));
        Scene.gameObject.SetPositionInFixedParent(new Rect(Margin, WindowSize.y - WindowController.HeaderHeight - Margin - SceneHeight,
            WindowSize.x - 2f * Margin, SceneHeight));
        Installations.InitializeInstallationsPanelController(GameManager, WindowSize.x - 2f * Margin);

        Canvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
    }

    private void OnDestroy()
    {
        if (GameManager != null)
        {
            MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
        }
    }

    /// <summary>
    /// Shows the system's map in place of whatever system was open. While open it keeps the
    /// pointer's drags and wheel off the galaxy map beneath.
    /// </summary>
    public void Open(StarSystemView starSystem)
    {
        // Shown first: the installation cards made below wake only under active parents.
        Window.gameObject.SetActive(true);
        Window.Set(starSystem.GetName());
        Scene.color = starSystem.IsPopulated ? Color.white : Color.white.Darken(0.75f);

        Installations.gameObject.SetActive(true);
        Installations.Set(starSystem);
        Installations.gameObject.SetActive(Installations.Size.y > 0f);
        Installations.gameObject.SetPositionInFixedParent(new Rect(Margin, Margin, WindowSize.x - 2f * Margin,
            Mathf.Min(Mathf.Max(0f, Installations.Size.y), WindowSize.y - WindowController.HeaderHeight - 3f * Margin - SceneHeight)));

        GameManager.MapCameraMovement.RegisterBlockingCanvas(Canvas);
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Tutorial_Enter_MapLevel1);
    }

    public void CloseIfOpen()
    {
        if (IsOpen)
        {
            Window.gameObject.SetActive(false);
            GameManager.MapCameraMovement.UnregisterBlockingCanvas(Canvas);
        }
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        Canvas.scaleFactor = scaleMultiplier;
    }
}
