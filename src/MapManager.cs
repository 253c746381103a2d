using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Map;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The galaxy map, on the Game prefab's "Map" object: a star per star system on a world-space
/// canvas, a lane per pair of linked systems, and over them, on the game's map overlay canvas, a
/// decorator per star (name, the map mode's symbols and text, unread-updates badge). It keeps the
/// map mode, the star sizes and whether undiscovered systems show, and refreshes what depends on
/// them.
/// </summary>
internal class MapManager : ExtendedBehaviour
{
    /// <summary>
    /// Passed to the engine with each new game's settings: check the generated map before play.
    /// </summary>
    public static readonly bool ValidateMap = true;

    private const float StartCameraZ = -750f;
    private const float BoundsMargin = 200f;

    private const float DecoratorWidth = 200f;
    private const float LabelHeight = 20f;
    private const float SymbolSize = 24f;

    [Header("Parameters")]
    [Tooltip("Radius, in world units, of stars that are the capital systems of their faction")]
    public float CapitalStarRadius;

    [Tooltip("Radius, in world units, of colonized stars")]
    public float ColonizedStarRadius;

    [Tooltip("Radius, in world units, of non-colonized stars")]
    public float EmptyStarRadius;

    [Tooltip("Show the systems and lanes the player has not discovered")]
    public bool ShowNonVisible;

    private GameManager GameManager;
    private GameObject SymbolPrefab;
    private UpdateContextPanelController NotificationPanel;

    private readonly List<StarController> StarList = new List<StarController>();
    private readonly List<StarLaneController> LaneList = new List<StarLaneController>();
    private readonly List<StarDecoratorController> DecoratorList = new List<StarDecoratorController>();

    public Camera Camera => GameManager.MapCameraMovement.Camera;

    /// <summary>
    /// What the decorators show under each star's name. Set by the map-mode panel; refreshed by
    /// UpdateMap.
    /// </summary>
    public MapModeView MapMode { get; set; }

    /// <summary>
    /// The unread-updates panel a star's badge opened. One at a time: setting a new one closes
    /// the one still open.
    /// </summary>
    public UpdateContextPanelController SharedNotificationPanelController
    {
        get
        {
            return NotificationPanel;
        }
        set
        {
            if (NotificationPanel != null && NotificationPanel != value)
            {
                Destroy(NotificationPanel.gameObject);
            }
            NotificationPanel = value;
        }
    }

    public void InitializeMapManager(GameManager gameManager)
    {
        GameManager = gameManager;
        // The decorators read a mode from the start; the map-mode panel picks the same first one.
        MapMode = GameManager.Game.MapModes[0];

        // The decorators place themselves in scaled screen units.
        GameManager.MapOverlayCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

        List<StarSystemView> starSystems = FindStarSystems();
        FitCamera(starSystems);

        SymbolPrefab = CreateSymbolPrefab();

        GameObject lanes = new GameObject("Star Lanes");
        lanes.SetParent(gameObject);

        Canvas stars = UIFactory.CreateWithComponent<Canvas>("Stars", gameObject);
        stars.renderMode = RenderMode.WorldSpace;
        stars.worldCamera = Camera;
        stars.gameObject.AddComponent<GraphicRaycaster>();

        for (int i = 0; i < starSystems.Count; i++)
        {
            // Each lane once: from the system found first to the one found later.
            foreach (StarSystemView linkedSystem in starSystems[i].LinkedSystems)
            {
                if (starSystems.IndexOf(linkedSystem) > i)
                {
                    LaneList.Add(CreateStarLane(lanes, starSystems[i], linkedSystem));
                }
            }
        }

        foreach (StarSystemView starSystem in starSystems)
        {
            StarController star = UIFactory.CreateWithComponent<StarController>(starSystem.GetName(), stars.gameObject);
            star.InitializeStarController(GameManager, this, starSystem);
            StarList.Add(star);

            DecoratorList.Add(CreateStarDecorator(starSystem, star));
        }
    }

    private void OnDestroy()
    {
        if (GameManager != null)
        {
            MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
        }
    }

    /// <summary>
    /// Refreshes everything on the map from the galaxy: stars, lanes and decorators.
    /// </summary>
    public void UpdateContents()
    {
        foreach (StarController star in StarList)
        {
            star.UpdateContents();
        }
        foreach (StarLaneController lane in LaneList)
        {
            lane.UpdateContents();
        }
        UpdateMap();
    }

    /// <summary>
    /// Refreshes what the map mode and the focused entity decide: the decorators.
    /// </summary>
    public void UpdateMap()
    {
        foreach (StarDecoratorController decorator in DecoratorList)
        {
            decorator.UpdateContents();
        }
    }

    /// <summary>
    /// Rings the stars of the systems HighlightedSystemsController holds.
    /// </summary>
    public void UpdateHighlighting()
    {
        foreach (StarController star in StarList)
        {
            star.UpdateHighlighting();
        }
    }

    /// <summary>
    /// Every system the lanes reach from the player's home, which is the whole galaxy: the engine
    /// checks that (ValidateMap).
    /// </summary>
    private List<StarSystemView> FindStarSystems()
    {
        List<StarSystemView> starSystems = new List<StarSystemView> { GameManager.Game.GalaxyView.PlayerHomeSystem };

        for (int i = 0; i < starSystems.Count; i++)
        {
            foreach (StarSystemView linkedSystem in starSystems[i].LinkedSystems)
            {
                if (!starSystems.Contains(linkedSystem))
                {
                    starSystems.Add(linkedSystem);
                }
            }
        }

        return starSystems;
    }

    /// <summary>
    /// Keeps the camera over the stars, and starts it over the player's home.
    /// </summary>
    private void FitCamera(List<StarSystemView> starSystems)
    {
        Vector2 min = starSystems[0].GetPosition();
        Vector2 max = min;

        foreach (StarSystemView starSystem in starSystems)
        {
            Vector3 position = starSystem.GetPosition();
            min = new Vector2(Mathf.Min(min.x, position.x), Mathf.Min(min.y, position.y));
            max = new Vector2(Mathf.Max(max.x, position.x), Mathf.Max(max.y, position.y));
        }

        GameManager.MapCameraMovement.SetMapBounds(min - Vector2.one * BoundsMargin, max + Vector2.one * BoundsMargin);

        Vector3 home = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(home.x, home.y, StartCameraZ), 0f);
    }

    private StarLaneController CreateStarLane(GameObject parent, StarSystemView starSystem, StarSystemView otherStarSystem)
    {
        GameObject laneObject = new GameObject("Star Lane");
        laneObject.SetParent(parent);

        StarLaneController lane = laneObject.AddComponent<StarLaneController>();
        lane.Texture = MainManager.ResourceManager.GetTexture("starlane");
        lane.Width = 2f;
        lane.Alpha = 0.6f;
        lane.NonFactionColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        lane.InitializeStarLaneController(GameManager, this, starSystem, otherStarSystem);
        return lane;
    }

    /// <summary>
    /// The object each decorator copies for a map-mode symbol. It sits under a hidden group that
    /// takes no pointer input; the copies are moved out of it.
    /// </summary>
    private GameObject CreateSymbolPrefab()
    {
        GameObject holder = UIFactory.CreateEmpty("Symbol Prefab", gameObject);
        holder.AddCanvasGroup(0f, false, false, false);

        Image symbol = UIFactory.CreateWithComponent<Image>("Symbol", holder);
        symbol.gameObject.SetSize(SymbolSize, SymbolSize);
        return symbol.gameObject;
    }

    /// <summary>
    /// Builds what a decorator prefab would hold (canvas group, background panel, name label,
    /// symbol row) and its settings, then hands it the star. It places itself each frame,
    /// measured from the screen's bottom-left corner.
    /// </summary>
    private StarDecoratorController CreateStarDecorator(StarSystemView starSystem, StarController star)
    {
        GameObject decoratorObject = UIFactory.CreateEmpty(starSystem.GetName() + " Decorator", GameManager.MapOverlayCanvas.gameObject);
        RectTransform rect = decoratorObject.transform.AsRectTransform();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.zero;
        decoratorObject.SetSize(DecoratorWidth, LabelHeight);
        decoratorObject.AddComponent<CanvasGroup>();

        // Hangs from the label's top edge; the decorator stretches it over the label, the symbol
        // row and the map-mode text.
        Image background = UIFactory.CreateWithComponent<Image>("Background Panel", decoratorObject);
        background.SetConcise(new Color(0f, 0f, 0f, 0.5f));
        background.raycastTarget = false;
        background.transform.AsRectTransform().pivot = new Vector2(0.5f, 1f);
        background.transform.AsRectTransform().anchoredPosition = new Vector2(0f, LabelHeight / 2f);

        TextMeshProUGUI label = UIFactory.CreateWithComponent<TextMeshProUGUI>("Label", decoratorObject);
        label.font = TextRenderer.FontConfigMap[TextType.Exo2Bold14Pt].Font;
        label.raycastTarget = false;
        label.gameObject.SetSize(DecoratorWidth, LabelHeight);

        GameObject symbols = UIFactory.CreateEmpty("Symbols", decoratorObject);
        symbols.SetSize(DecoratorWidth, SymbolSize);

        StarDecoratorController decorator = decoratorObject.AddComponent<StarDecoratorController>();
        decorator.StarNameLabelGameObject = label.gameObject;
        decorator.BackgroundPanelGameObject = background.gameObject;
        decorator.SymbolCollectionGameObject = symbols;
        decorator.SymbolPrefab = SymbolPrefab;
        // Camera distances: empty systems' labels fade in between 900 and 800, colonised ones'
        // between 1400 and 1300.
        decorator.FadeInDistanceNonColonized = 900f;
        decorator.FadeInDistanceColonized = 1400f;
        decorator.FadeInOutOverDistance = 100f;
        decorator.StarLabelOffsetInPixels = 4f;
        decorator.EmptyStarLabelFontSize = 12f;
        decorator.ColonizedStarLabelFontSize = 14f;
        decorator.CapitalStarLabelFontSize = 16f;
        decorator.ColonizedFlagSize = 20f;
        decorator.CapitalFlagSize = 24f;
        decorator.BackgroundPanelPaddingPixels = 6f;
        decorator.InitializeStarDecoratorController(GameManager, this, starSystem, star);
        return decorator;
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        GameManager.MapOverlayCanvas.scaleFactor = scaleMultiplier;
    }
}
