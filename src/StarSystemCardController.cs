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
/// A star system's card: the colony scene where a character card has its portrait, the system's
/// name along its top, a band in the holding faction's colour along its bottom and the current
/// ruler's portrait in its lower right corner. A click raises CardClicked and then focuses the
/// system; a drag carries it. Laid out in the character card's reference space.
/// </summary>
internal class StarSystemCardController : GalaxyUpdateLinkedBehaviour, IPointerClickHandler
{
    private static readonly Rect AreaRefRect = RevisedCharacterCardController.PortraitRefRect;
    private static readonly Rect NameRefRect = new Rect(AreaRefRect.x, AreaRefRect.yMax - 24f, AreaRefRect.width, 24f);
    private static readonly Rect FactionBandRefRect = new Rect(AreaRefRect.x, 0f, AreaRefRect.width, 6f);
    private static readonly Rect RulerRefRect = new Rect(AreaRefRect.xMax - 48f, FactionBandRefRect.yMax, 48f, 48f);

    private Image Scene;
    private Image FactionBand;
    private TextRenderer NameText;
    private PortraitController RulerPortrait;
    private TooltipController TooltipController;

    private bool IsClickable;
    private bool IsTooltipped;

    private StarSystemView StarSystem;

    public EntityDragHandler DragHandler { get; private set; }

    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;

    private void Awake()
    {
        name = "Star System Card";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        DragHandler = gameObject.AddComponent<EntityDragHandler>();
        TooltipController = gameObject.AddComponent<TooltipController>();

        Scene = UIFactory.CreateWithComponent<Image>("Scene", gameObject);
        Scene.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect, AreaRefRect);

        FactionBand = UIFactory.CreateWithComponent<Image>("Faction Band", gameObject);
        FactionBand.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect, FactionBandRefRect);

        NameText = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
        NameText.ContainerObject.SetCustomStretch(RevisedCharacterCardController.RefRect, NameRefRect);

        RulerPortrait = UIFactory.CreateWithComponent<PortraitController>(gameObject);
        RulerPortrait.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect, RulerRefRect);
        RulerPortrait.PortraitClicked += RulerPortrait_PortraitClicked;
    }

    public void InitializeStarSystemCardController(GameManager gameManager, bool isTooltipped = true, bool isClickable = true)
    {
        // The entity card that owns this one sets it again on each galaxy update.
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
        DragHandler.InitializeEntityDragHandler(gameManager);
        TooltipController.InitializeTooltipController(gameManager);

        IsClickable = isClickable;
        IsTooltipped = isTooltipped;

        // Clicks on the name fall through to the card.
        NameText.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center, null, TextLinkMode.Inactive);
        RulerPortrait.InitializePortraitController(gameManager, isTooltipped, isClickable, true);

        UpdateTooltip();
    }

    public void Set(StarSystemView starSystem)
    {
        StarSystem = starSystem;

        name = starSystem == null ? "Star System Card" : "Star System Card (" + starSystem.GetName() + ")";

        DragHandler.Set(starSystem);
        UpdateTooltip();
        UpdateContents();
    }

    /// <summary>
    /// An empty or derelict system shows the scene darkened, and no ruler.
    /// </summary>
    public override void UpdateContents()
    {
        bool isPopulated = StarSystem != null && StarSystem.IsPopulated;

        Scene.SetConcise(isPopulated ? Color.white : Color.white.Darken(0.75f), MainManager.ResourceManager.GetImage("ColonyInterior"));

        FactionView faction = StarSystem == null ? null : StarSystem.FactionEvenIfEmpty;
        FactionBand.gameObject.SetActive(faction != null);
        if (faction != null)
        {
            FactionBand.SetConcise(faction.Flag.GetPrimaryColor(1f));
        }

        NameText.SetText(StarSystem == null ? LazyText.Get() : LazyText.Get(StarSystem.GetName()));

        CharacterView ruler = isPopulated ? StarSystem.CurrentRuler : null;
        RulerPortrait.gameObject.SetActive(ruler != null);
        if (ruler != null)
        {
            RulerPortrait.SetPortrait(ruler);
        }
    }

    private void UpdateTooltip()
    {
        if (IsTooltipped && StarSystem != null)
            TooltipController.SetTooltip(gameObject, StarSystem);
        else
            TooltipController.ClearTooltip(gameObject);
    }

    /// <summary>
    /// Owners see clicks on the ruler too, so they can cancel them as they cancel clicks on the
    /// card.
    /// </summary>
    private void RulerPortrait_PortraitClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && CardClicked != null)
            CardClicked(this, eventArgs);
    }

    /// <summary>
    /// Subscribers see the click first and may cancel the focus that follows.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (StarSystem == null)
            return;

        using (EntityClickedEventArgs eventArgs = EntityClickedEventArgs.Get(eventData, StarSystem))
        {
            if (CardClicked != null)
                CardClicked(this, eventArgs);

            if (IsClickable && !eventArgs.CancelRequested)
                GameManager.EntityViewManager.HandleClick(StarSystem, eventData);
        }
    }
}
