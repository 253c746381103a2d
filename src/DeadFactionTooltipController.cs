using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip for a faction that no longer exists: a window titled with its name, holding its faded
/// emblem and a line on what became of it and of the house that led it.
/// </summary>
internal class DeadFactionTooltipController : PooledBehaviour
{
    private const float Width = 400f;
    private const float Scale = 0.875f;
    private const float Margin = 8f;
    private const float EmblemSize = 64f;

    private static readonly Rect EmblemRect = new Rect(Margin, Margin, EmblemSize, EmblemSize);
    private static readonly Rect TextRect = new Rect(EmblemRect.xMax + Margin, Margin, Width - EmblemRect.xMax - Margin * 2f, EmblemSize);
    private static readonly float Height = EmblemRect.yMax + Margin + WindowController.HeaderHeight;

    private WindowController Window;
    private Image EmblemBackground;
    private Image Emblem;
    private TextRenderer Text;

    private GameManager GameManager;

    private void Awake()
    {
        name = "Dead Faction Tooltip";

        RectTransform rectTransform = gameObject.AddComponent<RectTransform>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        EmblemBackground = UIFactory.CreateWithComponent<Image>("Emblem Background", Window.Content);
        UIFactory.SetPositionInFixedParent(EmblemBackground.gameObject, EmblemRect);
        EmblemBackground.SetConcise(ColorLibrary.Disabled.ToColor().Darken(0.5f));

        Emblem = UIFactory.CreateWithComponent<Image>("Emblem", EmblemBackground.gameObject);
        Emblem.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);

        Text = TextRenderer.CreateWithinContainer(Window.Content);
        UIFactory.SetPositionInFixedParent(Text.ContainerObject, TextRect);

        UIFactory.SetSize(gameObject, Width, Height);

        // Drawn smaller than its layout, as the other entity tooltips are.
        rectTransform.localScale = new Vector3(Scale, Scale, 1);
    }

    public void InitializeDeadFactionTooltipController(GameManager gameManager)
    {
        GameManager = gameManager;

        Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Window);
        Text.InitializeTextRenderer(gameManager, TextType.Explanatory, TextAlignmentOptions.TopLeft, null, TextLinkMode.TooltipOnly);
    }

    public void Set(FactionView faction)
    {
        name = "Dead Faction Tooltip (" + faction.GetName() + ")";
        Window.Set(faction.GetName());

        Emblem.SetConcise(faction.Flag.GetPrimaryColor(0.5f).Darken(0.5f), MainManager.ResourceManager.GetImage(faction.Flag.EmblemID));

        // The house that led the faction may live on as a noble house.
        Text.SetText(GameManager.Game.GetText("DeadFactionTooltip.Description", "Faction", faction, "House", faction.LeadingHouse));
    }
}
