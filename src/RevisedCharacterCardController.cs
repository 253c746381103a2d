using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// Pooled character card: the decorated portrait (approval bar and state icons) in a square on the
/// right, and a vertical happiness bar in a 16-unit strip on its left. Layout is given in a 144×128
/// reference space and stretched to the real size, so owners size the card by AspectRatio and line
/// things up with the portrait through PortraitRefRect.
/// </summary>
internal class RevisedCharacterCardController : PooledGalaxyUpdateLinkedBehaviour
{
    public static readonly Vector2 RefSize = new Vector2(144f, 128f);
    public static readonly float AspectRatio = RefSize.x / RefSize.y;
    public static readonly Rect RefRect = new Rect(0f, 0f, RefSize.x, RefSize.y);
    public static readonly Rect PortraitRefRect = new Rect(RefSize.x - RefSize.y, 0f, RefSize.y, RefSize.y);
    /// <summary>
    /// The bar is 8 wide and centred in the strip left of the portrait.
    /// </summary>
    private static readonly Rect HappinessBarRefRect = new Rect(4f, 0f, 8f, RefSize.y);

    private DecoratedPortraitController Portrait;
    private BarController HappinessBar;
    private TooltipController TooltipController;

    private CharacterView Character;
    private WorldTime AtTime;

    /// <summary>
    /// The portrait's handler: drags start on the portrait, so its handler is the card's.
    /// </summary>
    public EntityDragHandler DragHandler => Portrait.DragHandler;

    public event DisposableEventHandler<EntityClickedEventArgs> PortraitClicked;

    private void Awake()
    {
        name = "Revised Character Card";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        TooltipController = gameObject.AddComponent<TooltipController>();

        Portrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(gameObject);
        Portrait.gameObject.SetCustomStretch(RefRect, PortraitRefRect);
        Portrait.PortraitClicked += Portrait_PortraitClicked;

        // Happiness runs from -1 to 1, so the bar grows up or down from its middle.
        HappinessBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
        HappinessBar.gameObject.SetCustomStretch(RefRect, HappinessBarRefRect);
        HappinessBar.IsVertical = true;
        HappinessBar.ZeroPoint = BarController.ZeroPointEnum.Middle;
    }

    /// <summary>
    /// The flags are the decorated portrait's: tooltip and click of the portrait, highlight on
    /// hover, approval bar, and hover target without a tooltip.
    /// </summary>
    public void InitializeRevisedCharacterCardController(GameManager gameManager, bool isTooltipped = true, bool isClickable = true, bool isHoverSensitive = true, bool isShowingApproval = true, bool isHoverTargetWhenUntooltipped = false)
    {
        InitializePooledGalaxyUpdateLinkedBehaviour(gameManager);
        TooltipController.InitializeTooltipController(gameManager);

        Portrait.InitializeDecoratedPortraitController(gameManager, isTooltipped, isClickable, isHoverSensitive, isShowingApproval, isHoverTargetWhenUntooltipped);
    }

    /// <summary>
    /// A reused card must not raise events to its previous owner.
    /// </summary>
    public override void OnPoolRelease()
    {
        PortraitClicked = null;
        DragHandler.ClearSubscribers();

        Character = null;
        AtTime = null;

        base.OnPoolRelease();
    }

    public override void OnDestroy()
    {
        if (HappinessBar != null)
        {
            MainManager.GlobalObjectPool.Release(HappinessBar);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// A null contrast leaves the choice to the contrast manager; a null atTime means the present.
    /// </summary>
    public void Set(CharacterView character, CharacterView contrastCharacter = null, WorldTime atTime = null)
    {
        Character = character;
        AtTime = atTime;

        name = character == null ? "Revised Character Card" : "Revised Character Card (" + character.GetName() + ")";

        Portrait.Set(character, contrastCharacter, atTime);

        UpdateContents();
    }

    public void SetCharacter(CharacterView character, CharacterView contrastCharacter)
    {
        Set(character, contrastCharacter);
    }

    /// <summary>
    /// Happiness is only known of the present, and only of visible living characters.
    /// </summary>
    public override void UpdateContents()
    {
        bool isShowingHappiness = Character != null && Character.IsVisible && Character.IsAlive && (AtTime == null || AtTime == GameManager.Game.GalaxyView.CurrentTime);

        HappinessBar.gameObject.SetActive(isShowingHappiness);

        if (isShowingHappiness)
        {
            HappinessBar.Value = Character.Happiness;
            TooltipController.SetTooltipText(HappinessBar.gameObject, LazyText.Get(Parameters.GetString("CharacterPanel.DetailsSubPanel.Happiness.Title"), ": <cv>", Character.MappedHappiness().ToString("n0"), "</cv>"));
        }
    }

    /// <summary>
    /// Passed on only when no handler has cancelled it; the sender becomes this card.
    /// </summary>
    private void Portrait_PortraitClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && PortraitClicked != null)
            PortraitClicked(this, eventArgs);
    }
}
