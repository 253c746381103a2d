/*
 * Shows a floating window of actions that can be taken on a chosen entity, placed next to the
 * mouse pointer. Awake builds the child controls once, and InitializeContextActionsWindow must run
 * before Show because Show and the click handlers read the stored GameManager. Show swaps a
 * faction or league for its house, toggles the contrast button, picks either the action list or a
 * cannot-act message, sizes the window to what is visible and then places it on screen. The window
 * hides when the pointer leaves it or an action is picked, and each close fires a tutorial event.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


internal class ContextActionsWindow : ExtendedBehaviour, IPointerExitHandler
{
    public const float WindowWidth = 400.0f;
    public const float MaxWindowHeight = 718f;
    public const float CannotActNowMessageHeight = 64f;

    public static readonly Vector2 Spacing = new Vector2(8f, 8f);
    static readonly Vector4 ContentMargin = new Vector4(6f, 6f, 6f, 6f);
    static readonly Vector2 MinMouseOverlap = new Vector2(10f, 24f);

    /// <summary>
    /// Cells are 400 - 6 - 20 = 374 wide. Resize adds the 20 back, giving a list rect 394 wide.
    /// </summary>
    static readonly float ListCellWidth = WindowWidth - ContentMargin.x - 20f;
    /// <summary>
    /// The button row spans the window between both side margins: 400 - 6 - 6 = 388 wide and 44
    /// tall.
    /// </summary>
    static Vector2 ButtonSize = new Vector2(WindowWidth - ContentMargin.x - ContentMargin.z, 44f);


    WindowController Window;
    TextStyledButtonController CentreInMapButton;
    TextStyledButtonController ContrastButton;
    RevisedActionListController ActionListController;
    TextRenderer CannotActNowMessage;

    GameManager GameManager;

    Telmetra.StarDynasties.Engine.Views.Views.EntityView Entity;


    void Awake()
    {
        name = "Context Actions Window";

        gameObject.GetAddComponent<RectTransform>();


        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        Window.IsDarkBackground = true;
        UIFactory.SetCustomStretch(Window.gameObject);

        CentreInMapButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
        CentreInMapButton.Clicked += CentreInMapButton_Clicked;

        ContrastButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
        ContrastButton.Clicked += ContrastButton_Clicked;

        ActionListController = UIFactory.CreateWithComponent<RevisedActionListController>(Window.Content);
        ActionListController.ActionSelected += ActionListController_ActionSelected;

        CannotActNowMessage = TextRenderer.CreateWithinContainer(Window.Content);
        CannotActNowMessage.InitializeTextRenderer(null, Telmetra.StarDynasties.Engine.UI.TextType.ContextActionsCantActNowMessage, TextAlignmentOptions.Center, Telmetra.StarDynasties.Engine.Text.LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.GetString("ContextActionsWindow.CantActNowMessage")), TextLinkMode.Inactive);
        // The message sits under the button row, at y = 6 + 44 + 8 = 58, and is 388 wide and 64
        // tall.
        UIFactory.SetPositionInFixedParent(CannotActNowMessage.ContainerObject, new Rect(ContentMargin.x, ContentMargin.y + ButtonSize.y + Spacing.y, WindowWidth - ContentMargin.x - ContentMargin.z, CannotActNowMessageHeight));
    }

    public void InitializeContextActionsWindow(GameManager gameManager)
    {
        GameManager = gameManager;

        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, headerType: WindowController.HeaderType.None);

        // The window stays hidden until Show runs.
        gameObject.SetParent(GameManager.ContextActionWindowCanvas.gameObject);
        gameObject.SetActive(false);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        Close();
    }

    void CentreInMapButton_Clicked(object sender, PointerEventData eventData)
    {
        if (Entity != null)
        {
            GameManager.EntityViewManager.MoveCamera(Entity);
        }
    }

    void ContrastButton_Clicked(object sender, PointerEventData eventData)
    {
        var characterEntity = Entity as Telmetra.StarDynasties.Engine.Views.CharacterView;
        GameManager.Quickbar.Contrast(characterEntity);
    }

    void ActionListController_ActionSelected()
    {
        Close();
    }

    /// <summary>
    /// A null entity is ignored and the window's state is left as it was. The title and the
    /// centre-button tooltip use the entity as passed in, while every step after
    /// HandleFactionsAndLeagues uses the swapped Entity.
    /// </summary>
    public void Show(Telmetra.StarDynasties.Engine.Views.Views.EntityView entity)
    {
        Entity = entity;
        if (Entity != null)
        {
            Window.Set(string.Format(Telmetra.StarDynasties.Engine.Parameters.GetString("ContextActionsWindow.Title"), entity.GetName(simple: false)));
            HandleFactionsAndLeagues();
            gameObject.transform.SetSiblingIndex(GameManager.TopLevelWindowsCanvas.transform.childCount - 1);
            gameObject.SetActive(true);
            CentreInMapButton.SetTooltip(GameManager, GameManager.Game.GetTextSimple("ContextActionsWindow.CentreInMapButton.Tooltip", entity));
            CentreInMapButton.LazyText = Telmetra.StarDynasties.Engine.Text.LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.GetString("ContextActionsWindow.CentreInMapButton.Label"));
            UpdateContrastButton();
            // These steps run in this order because Resize reads which children are active and the
            // list height, and SetScreenPos reads the size that Resize set.
            UpdateListView();
            Resize();
            SetScreenPos();
            // With no listed actions and no message, nothing would be shown, so the window is
            // hidden again.
            if (ActionListController.ListHeight == 0f && !CannotActNowMessage.ContainerObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }

    void Close()
    {
        // The tutorial event fires before the window hides, both on pointer exit and when an
        // action is selected.
        GameManager.Game.TutorialStateManager.Trigger(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.ContextActionWindowShow);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Actions on a faction go to its leading house, and actions on a league go to its archon
    /// house. The faction check runs first, so its result is then checked as a league too.
    /// </summary>
    void HandleFactionsAndLeagues()
    {
        {
            var factionEntity = Entity as Telmetra.StarDynasties.Engine.Views.FactionView;
            if (factionEntity != null)
            {
                Entity = factionEntity.LeadingHouse;
            }
        }
        {
            var leagueEntity = Entity as Telmetra.StarDynasties.Engine.Views.Views.LeagueView;
            if (leagueEntity != null)
            {
                Entity = leagueEntity.ArchonHouse;
            }
        }
    }

    void UpdateContrastButton()
    {
        // Only characters can be contrasted. This keeps the cast in ContrastButton_Clicked from
        // seeing any other entity while the button is visible.
        if (Entity is Telmetra.StarDynasties.Engine.Views.CharacterView)
        {
            ContrastButton.gameObject.SetActive(true);
            ContrastButton.SetTooltip(GameManager, GameManager.Game.GetTextSimple("ContextActionsWindow.ContrastButton.Tooltip", Entity));
            ContrastButton.LazyText = Telmetra.StarDynasties.Engine.Text.LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.GetString("ContextActionsWindow.ContrastButton.Label"));
        }
        else
        {
            ContrastButton.gameObject.SetActive(false);
        }
    }

    void UpdateListView()
    {
        // The list is shown only when the game is static and acting is enabled. In every other
        // case the cannot-act message takes its place.
        if (GameManager.Game.IsStatic && GameManager.ActionManager.IsActingEnabled)
        {
            ActionListController.gameObject.SetActive(true);
            // The list is rebuilt for the current Entity on every Show.
            ActionListController.InitializeRevisedActionListController(GameManager, Entity, ListCellWidth);
            CannotActNowMessage.ContainerObject.SetActive(false);
        }
        else
        {
            CannotActNowMessage.ContainerObject.SetActive(true);
            ActionListController.gameObject.SetActive(false);
        }
    }

    void Resize()
    {
        float width = ListCellWidth + 20f;

        float windowHeight;
        if (ActionListController.gameObject.activeSelf)
        {
            // The height is the content plus the header, capped at 718. For example, a list height
            // of 200 gives 6 + 44 + 8 + 200 + 6 = 264 plus the header.
            windowHeight = Math.Min(MaxWindowHeight, ContentMargin.y + ButtonSize.y + Spacing.y + ActionListController.ListHeight + ContentMargin.w + WindowController.HeaderHeight);
        }
        else
        {
            // The message layout needs 6 + 44 + 8 + 64 + 6 = 128 plus the header.
            windowHeight = Math.Min(MaxWindowHeight, ContentMargin.y + ButtonSize.y + Spacing.y + CannotActNowMessageHeight + ContentMargin.w + WindowController.HeaderHeight);
        }
        Vector2 windowSize = new Vector2(WindowWidth, windowHeight);

        UIFactory.SetSize(gameObject, windowSize);


        Rect centreInMapButtonRect;
        if (ContrastButton.gameObject.activeSelf)
        {
            // When both buttons show, each one gets (388 - 8) / 2 = 190. The contrast button then
            // starts at 6 + 190 + 8 = 204.
            centreInMapButtonRect = new Rect(ContentMargin.x, ContentMargin.y, (ButtonSize.x - Spacing.x) * 0.5f, ButtonSize.y);
            Rect contrastButtonRect = new Rect(centreInMapButtonRect.xMax + Spacing.x, centreInMapButtonRect.yMin, centreInMapButtonRect.width, ButtonSize.y);
            UIFactory.SetPositionInFixedParent(ContrastButton.gameObject, contrastButtonRect);
        }
        else
        {
            centreInMapButtonRect = new Rect(ContentMargin.x, ContentMargin.y, ButtonSize.x, ButtonSize.y);
        }
        UIFactory.SetPositionInFixedParent(CentreInMapButton.gameObject, centreInMapButtonRect);

        if (ActionListController.gameObject.activeSelf)
        {
            // When the height is not capped, this gives back exactly ListHeight. Once the 718 cap
            // applies, the list rect gets shorter than its content.
            float listHeight = windowSize.y - WindowController.HeaderHeight - centreInMapButtonRect.yMax - Spacing.y - ContentMargin.w;

            UIFactory.SetPositionInFixedParent(ActionListController.gameObject, new Rect(ContentMargin.x, centreInMapButtonRect.yMax + Spacing.y, width, listHeight));
        }
    }

    void SetScreenPos()
    {
        Vector2 windowSize = gameObject.GetComponent<RectTransform>().rect.size;
        // The mouse position is divided by the UI scale to turn screen pixels into UI units. The
        // 10-unit offset puts the pointer just inside the left edge.
        float x = UnityEngine.Input.mousePosition.x / MainManager.UIScaleManager.ScaleMultiplier - MinMouseOverlap.x;
        // The window is moved left so that its right edge stays within the scaled screen width.
        x = Math.Min(x, MainManager.UIScaleManager.ScaledScreenWidth - windowSize.x);
        // The window's top edge lands 24 units above the pointer, and the bottom is set from it.
        // The result is clamped so the window never goes below the screen bottom.
        float y = UnityEngine.Input.mousePosition.y / MainManager.UIScaleManager.ScaleMultiplier + MinMouseOverlap.y - windowSize.y;
        y = Math.Max(y, 0f);
        UIFactory.SetPositionFromBottomLeft(gameObject, x, y);
    }
}
