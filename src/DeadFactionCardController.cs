using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The card of a faction that no longer exists: its emblem faded on grey where a character card has
/// its portrait, and its name along the top. A click raises CardClicked and then focuses the
/// faction. It cannot be dragged, as nothing can be done with a dead faction. Laid out in the
/// character card's reference space.
/// </summary>
internal class DeadFactionCardController : GalaxyUpdateLinkedBehaviour, IPointerClickHandler
{
    private static readonly Rect AreaRefRect = RevisedCharacterCardController.PortraitRefRect;
    private static readonly Rect NameRefRect = new Rect(AreaRefRect.x, AreaRefRect.yMax - 24f, AreaRefRect.width, 24f);
    private static readonly Rect EmblemRefRect = new Rect(AreaRefRect.x + 16f, AreaRefRect.y + 8f, AreaRefRect.width - 32f, AreaRefRect.height - 32f);

    private Image Background;
    private Image Emblem;
    private TextRenderer NameText;
    private TooltipController TooltipController;

    private bool IsClickable;
    private bool IsTooltipped;

    private FactionView Faction;

    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;

    private void Awake()
    {
        name = "Dead Faction Card";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        TooltipController = gameObject.AddComponent<TooltipController>();

        Background = UIFactory.CreateWithComponent<Image>("Background", gameObject);
        Background.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect, AreaRefRect);
        Background.SetConcise(ColorLibrary.Disabled.ToColor().Darken(0.5f));

        Emblem = UIFactory.CreateWithComponent<Image>("Emblem", gameObject);
        Emblem.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect, EmblemRefRect);
        Emblem.raycastTarget = false;

        NameText = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
        NameText.ContainerObject.SetCustomStretch(RevisedCharacterCardController.RefRect, NameRefRect);
    }

    public void InitializeDeadFactionCardController(GameManager gameManager, bool isTooltipped = true, bool isClickable = true)
    {
        // The entity card that owns this one sets it again on each galaxy update.
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
        TooltipController.InitializeTooltipController(gameManager);

        IsClickable = isClickable;
        IsTooltipped = isTooltipped;

        // Clicks on the name fall through to the card.
        NameText.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center, null, TextLinkMode.Inactive, ColorLibrary.Disabled.ToColor());

        UpdateTooltip();
    }

    public void Set(FactionView faction)
    {
        Faction = faction;

        name = faction == null ? "Dead Faction Card" : "Dead Faction Card (" + faction.GetName() + ")";

        UpdateTooltip();
        UpdateContents();
    }

    /// <summary>
    /// The emblem keeps a faint trace of the faction's colour.
    /// </summary>
    public override void UpdateContents()
    {
        Emblem.gameObject.SetActive(Faction != null);
        if (Faction != null)
        {
            Emblem.SetConcise(Faction.Flag.GetPrimaryColor(0.5f).Darken(0.5f), MainManager.ResourceManager.GetImage(Faction.Flag.EmblemID));
        }

        NameText.SetText(Faction == null ? LazyText.Get() : LazyText.Get(Faction.GetName()));
    }

    private void UpdateTooltip()
    {
        if (IsTooltipped && Faction != null)
            TooltipController.SetTooltip(gameObject, Faction);
        else
            TooltipController.ClearTooltip(gameObject);
    }

    /// <summary>
    /// Subscribers see the click first and may cancel the focus that follows.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (Faction == null)
            return;

        using (EntityClickedEventArgs eventArgs = EntityClickedEventArgs.Get(eventData, Faction))
        {
            if (CardClicked != null)
                CardClicked(this, eventArgs);

            if (IsClickable && !eventArgs.CancelRequested)
                GameManager.EntityViewManager.HandleClick(Faction, eventData);
        }
    }
}
