using System;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An entity panel fixed to one side of the main canvas, from the top down to the toolbars: a
/// header with the entity's name and the navigation buttons, a data card that each kind of panel
/// fills, and the entity's tabs (TabbedSubPanelsController) below. The left panel shows the focused
/// entity, the right one the contrasted character.
/// </summary>
internal abstract class FixedEntityPanel : EntityPanel, ISubTabbableEntityPanel
{
    private const float Width = 400f;
    /// <summary>Room left under the panels for the bottom toolbars and the quickbar.</summary>
    private const float BottomReserve = 190f;
    private const float HeaderHeight = 40f;
    private const float ButtonSize = 32f;
    private const float ButtonSpacing = 4f;
    private const float Margin = 10f;

    private Image Background;
    private GameObject Header;
    private TextRenderer Title;
    private IconStyledButtonController BackButton;
    private IconStyledButtonController ForwardButton;
    private IconStyledButtonController CloseButton;
    private LayoutElement TabsLayoutElement;
    private bool IsLeft;
    private bool IsTabsInitialized;

    /// <summary>Where each kind of panel puts its data card, between the header and the tabs.</summary>
    protected GameObject Summary { get; private set; }

    protected TabbedSubPanelsController Tabs { get; private set; }

    public EntityView Entity { get; private set; }

    /// <summary>The tab shown: a factory's name, "ExtraTab" or "Actions".</summary>
    public string LastSelectedTab => Tabs.LastSelectedTab;

    /// <summary>The data card's height; the data card is as wide as the panel less its margins.</summary>
    protected abstract float SummaryHeight { get; }

    protected override void Awake()
    {
        base.Awake();
        name = "Fixed Entity Panel";

        // EntityPanel stacks its children in a vertical layout: the header, the data card and the
        // tabs each say their height; the background lies under them all.
        Background = UIFactory.CreateWithComponent<Image>("Background", gameObject).SetConcise(ColorLibrary.WindowBackground.ToColor());
        UIFactory.SetCustomStretch(Background.gameObject);
        Background.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;

        Header = UIFactory.CreateEmpty("Header", gameObject);
        Header.AddLayoutElement(Width, HeaderHeight);
        Title = TextRenderer.CreateWithinContainer(Header);
        Title.ContainerObject.SetPositionInFixedParent(new Rect(Margin, 0f, Width - 2 * Margin - 3 * (ButtonSize + ButtonSpacing), HeaderHeight));
        BackButton = AddHeaderButton("window_back_button", (sender, eventData) => GameManager.EntityViewManager.NavigateBack());
        ForwardButton = AddHeaderButton("window_forward_button", (sender, eventData) => GameManager.EntityViewManager.NavigateForward());
        CloseButton = AddHeaderButton("window_close_button", CloseButton_Clicked);

        Summary = UIFactory.CreateEmpty("Summary", gameObject);
        Summary.AddLayoutElement(Width - 2 * Margin, SummaryHeight);

        Tabs = UIFactory.CreateWithComponent<TabbedSubPanelsController>(gameObject);
        TabsLayoutElement = Tabs.gameObject.AddLayoutElement(Width);
    }

    /// <summary>
    /// Once per panel; the panel manager keeps it and shows it again for the next entity.
    /// </summary>
    public void InitializeFixedEntityPanel(GameManager gameManager, bool isLeft)
    {
        InitializeEntityPanel(gameManager);
        IsLeft = isLeft;
        name = (isLeft ? "Left " : "Right ") + GetType().Name;

        Title.InitializeTextRenderer(GameManager, TextType.Title, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly, ColorLibrary.WindowHeaderText.ToColor());

        // Navigation goes through the focus history, which only the left panel follows.
        BackButton.gameObject.SetActive(isLeft);
        ForwardButton.gameObject.SetActive(isLeft);

        InitializeSummary(new Vector2(Width - 2 * Margin, SummaryHeight));
    }

    public void Show(EntityView entity)
    {
        Entity = entity;
        gameObject.SetActive(true);

        if (!IsTabsInitialized)
        {
            Tabs.InitializeTabbedSubPanelsController(GameManager);
            IsTabsInitialized = true;
        }

        UpdateContents();
    }

    /// <summary>
    /// Hands the tabs' own panels back to the pool; the next Show starts on the first tab.
    /// </summary>
    public void Hide()
    {
        Entity = null;
        Tabs.Clear();
        IsTabsInitialized = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the entity again from the galaxy's present state, the open tab included.
    /// </summary>
    public override void UpdateContents()
    {
        base.UpdateContents();

        if (Entity == null)
        {
            return;
        }

        float height = MainManager.UIScaleManager.ScaledScreenHeight - BottomReserve;
        float left = IsLeft ? 0f : MainManager.UIScaleManager.ScaledScreenWidth - Width;
        gameObject.SetPositionInFixedParent(new Rect(left, BottomReserve, Width, height));

        Header.SetPositionInFixedParent(new Rect(0f, height - HeaderHeight, Width, HeaderHeight));
        Title.SetText(LazyText.Get(Entity));
        BackButton.IsButtonEnabled = GameManager.EntityViewManager.CanNavigateBack;
        ForwardButton.IsButtonEnabled = GameManager.EntityViewManager.CanNavigateForward;

        float tabsHeight = height - HeaderHeight - SummaryHeight;
        Summary.SetPositionInFixedParent(new Rect(Margin, tabsHeight, Width - 2 * Margin, SummaryHeight));
        SetSummary(Entity);

        TabsLayoutElement.preferredHeight = tabsHeight;
        Tabs.gameObject.SetPositionInFixedParent(new Rect(0f, 0f, Width, tabsHeight));
        SetTabs(new Vector2(Width, tabsHeight));
    }

    public void SetSubPanel(string buttonName)
    {
        Tabs.SetTab(buttonName);
    }

    public void SetSubPanel(Type subPanelType)
    {
        Tabs.SetTab(subPanelType);
    }

    /// <summary>Builds the data card in Summary, once.</summary>
    protected abstract void InitializeSummary(Vector2 size);

    protected abstract void SetSummary(EntityView entity);

    /// <summary>
    /// The engine's tabs for the entity; panels with a front-end tab of their own pass it here.
    /// </summary>
    protected virtual void SetTabs(Vector2 size)
    {
        Tabs.Set(size, Entity, isFirstTabSet: true);
    }

    /// <summary>
    /// Header buttons sit right to left from the header's right end: close, forward, back.
    /// </summary>
    private IconStyledButtonController AddHeaderButton(string icon, PointerEventHandler clicked)
    {
        int index = Header.transform.childCount - 1;

        IconStyledButtonController button = UIFactory.CreateWithComponent<IconStyledButtonController>("Button (" + icon + ")", Header);
        button.Icon.sprite = MainManager.ResourceManager.GetImage(icon);
        button.Clicked += clicked;

        float x = Width - Margin - ButtonSize - (2 - index) * (ButtonSize + ButtonSpacing);
        button.gameObject.SetPositionInFixedParent(new Rect(x, (HeaderHeight - ButtonSize) / 2f, ButtonSize, ButtonSize));
        return button;
    }

    /// <summary>
    /// Closing the left panel drops the focus; closing the right one drops the contrast it shows.
    /// </summary>
    private void CloseButton_Clicked(object sender, PointerEventData eventData)
    {
        if (IsLeft)
        {
            GameManager.EntityViewManager.ClearFocused(false);
        }
        else
        {
            GameManager.Quickbar.Contrast(null);
        }
    }
}
