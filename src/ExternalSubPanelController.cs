using System;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rect = UnityEngine.Rect;

/// <summary>
/// One sub-panel (the content of a tab) of an entity panel: a title row over the main panel. Made
/// for an engine factory, it hands the main panel to the engine's sub-panel logic (made by
/// Game.UIManager from the factory's PanelType), whose controls it realises as the matching
/// External*Controllers; front-end tabs derive from it and fill the main panel themselves.
/// </summary>
internal class ExternalSubPanelController : PooledBehaviour, ISubPanelController
{
    private const float TitleHeight = 28f;
    private const float TitleSpacing = 6f;
    private const float IconSize = 24f;
    /// <summary>Room between the rows of an engine list.</summary>
    private const float ListRowSpacing = 2f;

    private TextRenderer Title;
    private Image TitleIcon;
    private MainPanelLayoutElement MainPanelLayout;
    private ISubPanelSubController SubPanel;

    public GameManager GameManager { get; private set; }

    public GameObject MainPanel { get; private set; }

    /// <summary>
    /// The room under the title. The main panel itself is as tall as its LayoutElement's preferred
    /// height, which the content sets.
    /// </summary>
    public Vector2 MainPanelSize { get; private set; }

    protected virtual void Awake()
    {
        name = "External Sub Panel";
        gameObject.GetAddComponent<RectTransform>();

        TitleIcon = UIFactory.CreateWithComponent<Image>("Title Icon", gameObject);
        Title = TextRenderer.CreateWithinContainer(gameObject);

        MainPanel = UIFactory.CreateEmpty("Main Panel", gameObject);
        MainPanelLayout = MainPanel.AddComponent<MainPanelLayoutElement>();
        MainPanelLayout.Owner = this;
    }

    /// <summary>
    /// Without a factory the sub-panel is a front-end tab that fills MainPanel itself.
    /// </summary>
    public void InitializeExternalSubPanelController(GameManager gameManager, EntitySubPanelFactory factory, UISize size)
    {
        GameManager = gameManager;
        MainPanelSize = new Vector2(size.Width, Math.Max(0f, size.Height - TitleHeight - TitleSpacing));

        Title.InitializeTextRenderer(GameManager, TextType.Header, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly, ColorLibrary.Header.ToColor());
        TitleIcon.gameObject.SetActive(false);
        MainPanelLayout.preferredHeight = MainPanelSize.y;

        if (factory != null)
        {
            name = "External Sub Panel (" + factory.ButtonName + ")";
            // The engine's logic builds its controls in its constructor, through AddControl.
            SubPanel = (ISubPanelSubController)GameManager.Game.UIManager.GetSubController(factory.PanelType, this);
        }
    }

    /// <summary>
    /// Called each time the factory pool hands the sub-panel out.
    /// </summary>
    public void Reset(GameManager gameManager)
    {
        GameManager = gameManager;
    }

    public virtual void SetEntity(EntityView entity)
    {
        if (SubPanel != null)
        {
            SubPanel.SetEntity(entity);
        }
        else
        {
            // Front-end tabs start from the whole room and set their own height after this.
            MainPanelLayout.preferredHeight = MainPanelSize.y;
        }
    }

    public virtual void OnDestroy()
    {
        // The engine's logic only holds this panel's controls, which go with it.
        SubPanel = null;
    }

    public void SetTitle(LazyText title, LazyText tooltip, string icon = null)
    {
        Title.SetText(title);
        Title.SetBackingTooltipText(tooltip);

        TitleIcon.gameObject.SetActive(!string.IsNullOrEmpty(icon));
        if (!string.IsNullOrEmpty(icon))
        {
            TitleIcon.SetConcise(ColorLibrary.Header.ToColor(), MainManager.ResourceManager.GetImage(icon));
        }

        Layout();
    }

    #region ISubPanelController

    UISize ISubPanelController.Size => MainPanelSize.ToUISize();

    void ISubPanelController.SetHeight(float height)
    {
        MainPanelLayout.preferredHeight = height;
    }

    public IControlSubController AddControl(Type subControllerType, UIRect rect)
    {
        return CreateControl(GameManager, MainPanel, subControllerType, rect);
    }

    #endregion

    /// <summary>
    /// Makes the front-end control that the engine's sub-controller type drives, under parent at
    /// rect (from the parent's bottom-left), with the sub-controller Game.UIManager makes for it,
    /// and returns that sub-controller.
    /// </summary>
    public static IControlSubController CreateControl(GameManager gameManager, GameObject parent, Type subControllerType, UIRect rect)
    {
        Rect targetRect = rect.ToRect();

        if (typeof(IButtonSubController).IsAssignableFrom(subControllerType))
        {
            var control = UIFactory.CreateWithComponent<ExternalButtonController>(parent);
            var subController = (IButtonSubController)gameManager.Game.UIManager.GetSubController(subControllerType, control);
            control.InitializeExternalButtonController(gameManager, subController, targetRect);
            return subController;
        }

        if (typeof(IListSubController).IsAssignableFrom(subControllerType))
        {
            var control = UIFactory.CreateWithComponent<ExternalListController>(parent);
            var subController = (IListSubController)gameManager.Game.UIManager.GetSubController(subControllerType, control);
            control.InitializeExternalListController(gameManager, subController, targetRect, ListRowSpacing);
            return subController;
        }

        if (typeof(ISliderSubController).IsAssignableFrom(subControllerType))
        {
            var control = UIFactory.CreateWithComponent<ExternalSliderController>(parent);
            var subController = (ISliderSubController)gameManager.Game.UIManager.GetSubController(subControllerType, control);
            control.InitializeExternalSliderController(gameManager, subController, targetRect);
            return subController;
        }

        if (typeof(IHorizontalBarSubController).IsAssignableFrom(subControllerType))
        {
            var control = UIFactory.CreateWithComponent<ExternalHorizontalBarController>(parent);
            var subController = (IHorizontalBarSubController)gameManager.Game.UIManager.GetSubController(subControllerType, control);
            control.InitializeExternalHorizontalBarController(gameManager, subController, targetRect);
            return subController;
        }

        if (typeof(ICharacterCardSubController).IsAssignableFrom(subControllerType))
        {
            var control = UIFactory.CreateWithComponent<ExternalCharacterCardController>(parent);
            var subController = (ICharacterCardSubController)gameManager.Game.UIManager.GetSubController(subControllerType, control);
            control.InitializeExternalCharacterCardController(gameManager, subController, targetRect);
            return subController;
        }

        if (typeof(ICharacterRibbonSubController).IsAssignableFrom(subControllerType))
        {
            var control = UIFactory.CreateWithComponent<ExternalCharacterRibbonController>(parent);
            var subController = (ICharacterRibbonSubController)gameManager.Game.UIManager.GetSubController(subControllerType, control);
            control.InitializeExternalCharacterRibbonController(gameManager, subController, targetRect);
            return subController;
        }

        if (typeof(IEntityCardSubController).IsAssignableFrom(subControllerType))
        {
            var control = UIFactory.CreateWithComponent<ExternalEntityCardController>(parent);
            var subController = (IEntityCardSubController)gameManager.Game.UIManager.GetSubController(subControllerType, control);
            control.InitializeExternalEntityCardController(gameManager, subController, targetRect);
            return subController;
        }

        throw new ArgumentException("No front-end control for " + subControllerType.Name);
    }

    /// <summary>
    /// Title row at the top, the main panel below it as tall as its preferred height; the whole
    /// sub-panel takes both, so the tab's scroll area can measure it at once.
    /// </summary>
    private void Layout()
    {
        float mainPanelHeight = Math.Max(0f, MainPanelLayout.preferredHeight);
        float height = TitleHeight + TitleSpacing + mainPanelHeight;

        gameObject.SetSize(MainPanelSize.x, height);

        float titleLeft = TitleIcon.gameObject.activeSelf ? IconSize + TitleSpacing : 0f;
        TitleIcon.gameObject.SetPositionInFixedParent(new Rect(0f, height - TitleHeight + (TitleHeight - IconSize) / 2f, IconSize, IconSize));
        Title.ContainerObject.SetPositionInFixedParent(new Rect(titleLeft, height - TitleHeight, MainPanelSize.x - titleLeft, TitleHeight));
        MainPanel.SetPositionInFixedParent(new Rect(0f, 0f, MainPanelSize.x, mainPanelHeight));
    }

    /// <summary>
    /// The main panel's LayoutElement: a new preferred height resizes the sub-panel at once, as a
    /// layout pass would, so the tab measures the new height in the same frame.
    /// </summary>
    private class MainPanelLayoutElement : LayoutElement
    {
        public ExternalSubPanelController Owner;

        public override float preferredHeight
        {
            get { return base.preferredHeight; }
            set
            {
                base.preferredHeight = value;

                if (Owner != null)
                {
                    Owner.Layout();
                }
            }
        }
    }
}
