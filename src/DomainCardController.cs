using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A house's card: its domain flag where a character card has its portrait, with the house head's
/// portrait in the flag's lower right corner. A click raises CardClicked and then focuses the
/// house; a drag carries the house. Laid out in the character card's reference space, so both
/// cards line up in the same slot.
/// </summary>
internal class DomainCardController : GalaxyUpdateLinkedBehaviour, IPointerClickHandler
{
    private static readonly Rect HeadRefRect = new Rect(RevisedCharacterCardController.PortraitRefRect.xMax - 48f, 0f, 48f, 48f);

    private DomainCardBaseController Flag;
    private PortraitController HeadPortrait;
    private TooltipController TooltipController;

    private bool IsClickable;
    private bool IsTooltipped;

    private HouseView House;
    private WorldTime AtTime;

    public EntityDragHandler DragHandler { get; private set; }

    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;

    private void Awake()
    {
        name = "Domain Card";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        DragHandler = gameObject.AddComponent<EntityDragHandler>();
        TooltipController = gameObject.AddComponent<TooltipController>();

        Flag = UIFactory.CreateWithComponent<DomainCardBaseController>(gameObject);
        Flag.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect, RevisedCharacterCardController.PortraitRefRect);
        Flag.InitializeDomainCardBaseController();

        HeadPortrait = UIFactory.CreateWithComponent<PortraitController>(gameObject);
        HeadPortrait.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect, HeadRefRect);
        HeadPortrait.PortraitClicked += HeadPortrait_PortraitClicked;
    }

    public void InitializeDomainCardController(GameManager gameManager, bool isTooltipped = true, bool isClickable = true)
    {
        // The entity card that owns this one sets it again on each galaxy update.
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
        DragHandler.InitializeEntityDragHandler(gameManager);
        TooltipController.InitializeTooltipController(gameManager);

        IsClickable = isClickable;
        IsTooltipped = isTooltipped;

        // The head's portrait is a character of its own: its tooltip and click are the head's.
        HeadPortrait.InitializePortraitController(gameManager, isTooltipped, isClickable, true);

        UpdateTooltip();
    }

    /// <summary>
    /// A null atTime means the present; the head is shown as they were then.
    /// </summary>
    public void Set(HouseView house, WorldTime atTime = null)
    {
        House = house;
        AtTime = atTime;

        name = house == null ? "Domain Card" : "Domain Card (" + house.GetName() + ")";

        DragHandler.Set(house);
        UpdateTooltip();
        UpdateContents();
    }

    public override void UpdateContents()
    {
        Flag.Set(House);

        CharacterView head = House == null ? null : House.CurrentHead;
        HeadPortrait.gameObject.SetActive(head != null);
        if (head != null)
        {
            HeadPortrait.SetPortrait(head, AtTime);
        }
    }

    private void UpdateTooltip()
    {
        if (IsTooltipped && House != null)
            TooltipController.SetTooltip(gameObject, House);
        else
            TooltipController.ClearTooltip(gameObject);
    }

    /// <summary>
    /// Owners see clicks on the head too, so they can cancel them as they cancel clicks on the card.
    /// </summary>
    private void HeadPortrait_PortraitClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && CardClicked != null)
            CardClicked(this, eventArgs);
    }

    /// <summary>
    /// Subscribers see the click first and may cancel the focus that follows.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (House == null)
            return;

        using (EntityClickedEventArgs eventArgs = EntityClickedEventArgs.Get(eventData, House))
        {
            if (CardClicked != null)
                CardClicked(this, eventArgs);

            if (IsClickable && !eventArgs.CancelRequested)
                GameManager.EntityViewManager.HandleClick(House, eventData);
        }
    }
}
