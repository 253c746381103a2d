using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// Tooltip for a star system: a window titled with the system's name, holding the system's data
/// card (faction, economy, tax, ruler and heir).
/// </summary>
internal class RevisedStarSystemTooltipController : PooledBehaviour
{
    private const float Width = 400f;
    private const float Scale = 0.875f;
    private const float Margin = 8f;

    private static readonly Rect DataRect = new Rect(Margin, Margin, Width - Margin * 2f, 140f);
    private static readonly float Height = DataRect.yMax + Margin + WindowController.HeaderHeight;

    private WindowController Window;
    private StarSystemSummaryDataController Data;

    /// <summary>
    /// The data card's portraits subscribe to the game when initialized, so it is initialized once
    /// per game rather than on every reuse from the pool.
    /// </summary>
    private GameManager InitializedFor;

    private void Awake()
    {
        name = "Star System Tooltip";

        RectTransform rectTransform = gameObject.AddComponent<RectTransform>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        Data = UIFactory.CreateWithComponent<StarSystemSummaryDataController>(Window.Content);
        UIFactory.SetPositionInFixedParent(Data.gameObject, DataRect);

        UIFactory.SetSize(gameObject, Width, Height);

        // Drawn smaller than its layout, as the other entity tooltips are.
        rectTransform.localScale = new Vector3(Scale, Scale, 1);
    }

    public void InitializeRevisedStarSystemTooltipController(GameManager gameManager)
    {
        Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Window);

        if (InitializedFor != gameManager)
        {
            InitializedFor = gameManager;
            Data.InitializeStarSystemSummaryDataController(gameManager, DataRect.size, 20f, new Vector2(4f, 4f));
        }
    }

    public void Set(StarSystemView starSystem)
    {
        name = "Star System Tooltip (" + starSystem.GetName() + ")";
        Window.Set(starSystem.GetName());

        Data.Set(starSystem);
    }
}
