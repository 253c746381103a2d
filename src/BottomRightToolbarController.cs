/*
 * Builds and lays out a fixed-size toolbar pinned to the bottom-right corner: a map-mode panel, a
 * separator, a two-row grid of text buttons, a taller end-turn button, a date line and three small
 * buttons. Awake only creates the child objects and wires click handlers.
 * InitializeBottomRightToolbarController must run afterwards with the GameManager to set colours,
 * compute every rectangle, initialize the separately parented panels and register them with the
 * top-level window manager. Most buttons then open one of those panels through
 * TopLevelWindowsManager.Show, while tutorial locks and the action manager's interaction events
 * switch buttons on and off. UpdateContents refreshes the date text and its turn tooltip.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Layout comes from fixed pixel constants, except the total width, which is derived at
/// initialization from the map-mode panel width.
/// </summary>
internal class BottomRightToolbarController : GalaxyUpdateLinkedBehaviour
{
    private static readonly Vector2 Margin = new Vector2(10, 10);
    private static readonly Vector2 Spacing = new Vector2(6, 6);
    /// <summary>
    /// Static initializers run in declaration order, so Margin and Spacing must stay above this
    /// line or they would read as zero here. With the current values the button height is (120 - 20
    /// - 12 - 26) / 2 = 31, so two button rows, the date row and the gaps fill exactly 120.
    /// </summary>
    private static readonly Vector2 ButtonSize = new Vector2(112, (Height - Margin.y * 2 - Spacing.y * 2 - TextHeight) / 2f);

    /// <summary>
    /// Square size shared by all three small buttons beside the date text, not only the codex
    /// button.
    /// </summary>
    private static readonly Vector2 CodexButtonSize = new Vector2(26, 26);

    public const float Height = 120;
    public const float TextHeight = 26;

    private WindowController Window;
    private RevisedMapModePanelController MapModePanel;

    private Image Seperator;
    private TextStyledButtonController SecretsButton;

    private TextStyledButtonController ActionsButton;
    private TextStyledButtonController VictoryButton;

    private TextStyledButtonController ContactsButton;
    private TextStyledButtonController EventsButton;

    private TextStyledButtonController EndTurnButton;

    private IconStyledButtonController UpdatePopupSettingsButton;
    private IconStyledButtonController FeedbackButton;
    private TextStyledButtonController CodexButton;

    private TextRenderer DateTextRenderer;

    private RevisedVictoryPanelController VictoryPanel;
    private AllKnownSecretsPanelController SecretsPanel;

    private ContactsPanelController ContactsPanel;
    private ActionsPanelController ActionsPanel;
    /// <summary>
    /// Created as a child in Awake but positioned just beyond the toolbar's own height during
    /// initialization; other code can read it but not replace it.
    /// </summary>
    public ExpeditionsPanelController ExpeditionsPanel { get; private set; }

    private UpdatePopupsSettingsWindowController UpdatePanel;
    private PopupSettingsNoticeController PopupSettingsNotice;
       

    /// <summary>
    /// Set only during initialization and stays zero until then.
    /// </summary>
    public Vector2 Size { get; private set; }
    
    private TooltipController TooltipController;

    /// <summary>
    /// Runs before initialization: it creates every child object and hooks click handlers, but
    /// leaves GameManager-dependent setup and all positions to the initialize method. Panels
    /// created with a null parent live outside the toolbar hierarchy and are shown as separate
    /// top-level windows.
    /// </summary>
    private void Awake()
    {
        name = "Bottom Right Toolbar";

        TooltipController = gameObject.AddComponent<TooltipController>();
        ExpeditionsPanel = UIFactory.CreateWithComponent<ExpeditionsPanelController>(gameObject);

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        // Full-stretch tint added after the window, so as a later sibling it is drawn over the
        // window background.
        var darken = UIFactory.CreateWithComponent<Image>("Darken", gameObject);

        darken.color = ColorLibrary.BottomToolbarTint.ToColor();
        UIFactory.SetCustomStretch(darken.gameObject, 0, 0, 1, 1);


        MapModePanel = UIFactory.CreateWithComponent<RevisedMapModePanelController>(gameObject);
        Seperator = UIFactory.CreateWithComponent<Image>("Seperator", gameObject);
        Seperator.color = ColorLibrary.Seperator.ToColor();


        SecretsPanel = UIFactory.CreateWithComponent<AllKnownSecretsPanelController>(null);
        SecretsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

        SecretsButton.Text = Parameters.GetString("BottomRightToolbar.SecretsButton");
        SecretsButton.Clicked += SecretsButton_Clicked;

        ActionsPanel = UIFactory.CreateWithComponent<ActionsPanelController>(null);
        ActionsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

        ActionsButton.Text = Parameters.GetString("BottomRightToolbar.ActionsButton");
        ActionsButton.Clicked += ActionsButton_Clicked;

        VictoryPanel = UIFactory.CreateWithComponent<RevisedVictoryPanelController>(null);
        VictoryButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

        VictoryButton.Text = Parameters.GetString("BottomRightToolbar.VictoryButton");
        VictoryButton.Clicked += VictoryButton_Clicked;


        ContactsPanel = UIFactory.CreateWithComponent<ContactsPanelController>(null);
        ContactsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

        ContactsButton.Text = Parameters.GetString("BottomRightToolbar.ContactsButton");
        ContactsButton.Clicked += ContactsButton_Clicked;


        // The events button has no panel of its own; its handler opens the GameManager's turn
        // summary controller.
        EventsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

        EventsButton.Text = Parameters.GetString("BottomRightToolbar.EventsButton");
        EventsButton.Clicked += EventsButton_Clicked;

        UpdatePanel = UIFactory.CreateWithComponent<UpdatePopupsSettingsWindowController>(null); 
	UpdatePopupSettingsButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
	UpdatePopupSettingsButton.Icon.sprite = MainManager.ResourceManager.GetImage("icon_importanceconcept");
 	UpdatePopupSettingsButton.Clicked += UpdatePopupSettingsButton_Clicked;
 
        PopupSettingsNotice = UIFactory.CreateWithComponent<PopupSettingsNoticeController>(null);
 
 
        FeedbackButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
	FeedbackButton.Icon.sprite = MainManager.ResourceManager.GetImage("icon_feedback");
	// The report object is looked up by name on each click rather than cached, and its
	// UserReportingScript creates the report.
	FeedbackButton.Clicked += delegate (object s, PointerEventData e) { GameObject userr = GameObject.Find("UserReporting"); UserReportingScript userrscript = userr.GetComponent<UserReportingScript>(); userrscript.CreateUserReport(); };
     
		
        CodexButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

        // The codex button uses a literal label, unlike the other text buttons, which read
        // parameter strings.
        CodexButton.Text = "?";
        CodexButton.Clicked += CodexButton_Clicked;
        
               
        EndTurnButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

        EndTurnButton.Text = Parameters.GetString("BottomRightToolbar.EndTurnButton");
        EndTurnButton.HighlightColor = ColorLibrary.ButtonHighlightImportant.ToColor();
        EndTurnButton.SetTextType(TextType.PanelBodyFont2);
        EndTurnButton.Clicked += EndTurnButton_Clicked;

        DateTextRenderer = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
        
    }

    /// <summary>
    /// Must be called once after Awake. Order matters: the base link is set up first so the
    /// GameManager property is available, and the map-mode panel is initialized before Size because
    /// the width depends on MapModePanel.Size.
    /// </summary>
    public void InitializeBottomRightToolbarController(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);
        TooltipController.InitializeTooltipController(GameManager);


        Window.InitializeWindowController(gameManager,
            WindowBackgroundController.ShadowType.Normal,
            WindowBackgroundController.SigilType.FloralLarge,
            false,
            WindowController.HeaderType.None,
            false,
            false);

        Window.BackgroundColor = ColorLibrary.BottomToolbarBackground.ToColor();
        Window.SigilColor = ColorLibrary.BottomToolbarPattern.ToColor();
        Window.DarkTintColor = ColorLibrary.BottomToolbarTint.ToColor();

        DateTextRenderer.InitializeTextRenderer(gameManager, TextType.FineText);
        DateTextRenderer.margin = new Vector4(4, 4, 4, 4);

        MapModePanel.InitializeRevisedMapModePanelController(gameManager);

        // Width is 10 + map + 12 + 1 (separator) + 12 + 112 × 3 + 6 × 2 + 10, which equals map
        // width + 393, the same as 20 + 36 + 336 + map + 1.
        Size = new Vector2(
            Margin.x * 2 + Spacing.x * 6 + ButtonSize.x * 3 + MapModePanel.Size.x + 1,
            Height);

        UIFactory.SetSize(gameObject, Size);
        UIFactory.SetPositionFromBottomRight(gameObject, 0, 0);

        // Rectangles are placed within the fixed-size parent and chained from the previous one's
        // xMax or yMax, so changing a constant shifts everything after it.
        var mapModePanelRect = new Rect(
            Margin.x,
            Margin.y,
            MapModePanel.Size.x,
            MapModePanel.Size.y);

        UIFactory.SetPositionInFixedParent(MapModePanel.gameObject, mapModePanelRect);


        var seperatorRect = new Rect(

            mapModePanelRect.xMax + Spacing.x * 2,
            Margin.y,
            1, Size.y - Margin.y * 2);
        UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);

        var secretsButtonRect = new Rect(

            seperatorRect.xMax + Spacing.x * 2,
            Margin.y,
            ButtonSize.x, ButtonSize.y);
        UIFactory.SetPositionInFixedParent(SecretsButton.gameObject, secretsButtonRect);

        var actionsButtonRect = new Rect(
            secretsButtonRect.xMax + Spacing.x,
            Margin.y,
            ButtonSize.x, ButtonSize.y);
        UIFactory.SetPositionInFixedParent(ActionsButton.gameObject, actionsButtonRect);

        var victoryButtonRect = new Rect(
            actionsButtonRect.xMax + Spacing.x,
            Margin.y,
            ButtonSize.x, ButtonSize.y);
        UIFactory.SetPositionInFixedParent(VictoryButton.gameObject, victoryButtonRect);


        // Second row starts at 10 + 31 + 6 = 47 with the current constants, in the same columns as
        // the first row.
        var contactsButtonRect = new Rect(
            seperatorRect.xMax + Spacing.x * 2,
            secretsButtonRect.yMax + Spacing.y,
            ButtonSize.x, ButtonSize.y);
        UIFactory.SetPositionInFixedParent(ContactsButton.gameObject, contactsButtonRect);

        var eventsButtonRect = new Rect(
            contactsButtonRect.xMax + Spacing.x,
            actionsButtonRect.yMax + Spacing.y,
            ButtonSize.x, ButtonSize.y);
        UIFactory.SetPositionInFixedParent(EventsButton.gameObject, eventsButtonRect);

        // The end-turn button sits in the third column of the second row and is stretched by
        // Spacing.y + TextHeight so it also covers the date row: 31 + 6 + 26 = 63 tall, ending at
        // 110 like the date row.
        var endTurnButtonRect = new Rect(
            eventsButtonRect.xMax + Spacing.x,
            victoryButtonRect.yMax + Spacing.y,
            ButtonSize.x, ButtonSize.y + Spacing.y + TextHeight);
        UIFactory.SetPositionInFixedParent(EndTurnButton.gameObject, endTurnButtonRect);

        // Starts at Size.y, just past the toolbar's own height, and reaches 4 pixels past each
        // side of the end-turn column. The same rectangle is passed to the panel's initializer.
        var expeditionPanelRect = new Rect(
            endTurnButtonRect.xMin - 4,
            Size.y,
            endTurnButtonRect.width + 8,
            24);

        UIFactory.SetPositionInFixedParent(ExpeditionsPanel.gameObject, expeditionPanelRect);
        ExpeditionsPanel.InitializeExpeditionsPanelController(gameManager, expeditionPanelRect);

        // Date width leaves room for the three small buttons: 224 - 78 - 12 = 134, and 134 + 3 ×
        // (6 + 26) = 230, so the last small button ends at the same x as the events button.
        var dateRect = new Rect(
            seperatorRect.xMax + Spacing.x * 2,
            contactsButtonRect.yMax + Spacing.y,
            ButtonSize.x * 2 - CodexButtonSize.x * 3 - Spacing.x * 2, TextHeight);
        UIFactory.SetPositionInFixedParent(DateTextRenderer.ContainerObject, dateRect);

	var updatesettingsbuttonRect = new Rect(
            dateRect.xMax + Spacing.x,
            contactsButtonRect.yMax + Spacing.y,
            CodexButtonSize.x, CodexButtonSize.y);
	UIFactory.SetPositionInFixedParent(UpdatePopupSettingsButton.gameObject, updatesettingsbuttonRect);   
         
        var feedbackButtonRect = new Rect(
            updatesettingsbuttonRect.xMax + Spacing.x,
            contactsButtonRect.yMax + Spacing.y,
            CodexButtonSize.x, CodexButtonSize.y);
        UIFactory.SetPositionInFixedParent(FeedbackButton.gameObject, feedbackButtonRect);

        var codexButtonRect = new Rect(
            feedbackButtonRect.xMax + Spacing.x,
            contactsButtonRect.yMax + Spacing.y,
            CodexButtonSize.x, CodexButtonSize.y);
        UIFactory.SetPositionInFixedParent(CodexButton.gameObject, codexButtonRect);

        // Each panel is initialized and then registered, so TopLevelWindowsManager.Show can open
        // it from the click handlers.
        VictoryPanel.InitializeRevisedVictoryPanelController(gameManager);
        GameManager.TopLevelWindowsManager.Register(VictoryPanel);

        SecretsPanel.InitializeAllKnownSecretsPanelController(gameManager);
        GameManager.TopLevelWindowsManager.Register(SecretsPanel);

        ContactsPanel.InitializeContactsPanelController(gameManager);
        GameManager.TopLevelWindowsManager.Register(ContactsPanel);

        ActionsPanel.InitializeActionsPanelController(gameManager);
        GameManager.TopLevelWindowsManager.Register(ActionsPanel);

        UpdatePanel.InitializeUpdatePopupsSettingsWindowController(gameManager); 
        GameManager.TopLevelWindowsManager.Register(UpdatePanel);
      
        PopupSettingsNotice.InitializeTurnDownUpdatesNoticeController(gameManager); 
        GameManager.TopLevelWindowsManager.Register(PopupSettingsNotice);

        // These handlers switch the end-turn and window buttons on and off; OnDestroy removes
        // them.
        GameManager.ActionManager.InteractionEnabled += ActionManager_InteractionEnabled;
        GameManager.ActionManager.InteractionDisabled += ActionManager_InteractionDisabled;

        
        TooltipController.SetTooltipText(CodexButton.gameObject, LazyText.Get(Parameters.GetString("BottomRightToolbar.CodexButton.Tooltip")), false);
        TooltipController.SetTooltipText(UpdatePopupSettingsButton.gameObject, LazyText.Get(Parameters.GetString("BottomRightToolbar.NotificationSettingsButton.Tooltip")), false);
        TooltipController.SetTooltipText(FeedbackButton.gameObject, LazyText.Get(Parameters.GetString("BottomRightToolbar.FeedbackReportButton.Tooltip")), false);
        

        // Initial enabled states come from tutorial locks, and later unlocks arrive through
        // LockUnlocked.
        ActionsButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ActionsButton);
        GameManager.Game.TutorialStateManager.LockUnlocked += TutorialStateManager_LockUnlocked;

        EndTurnButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.EndTurnButton);
    }

    /// <summary>
    /// Reacts to single tutorial unlocks. The actions button is enabled here only during the
    /// player's turn; otherwise it stays off until EnableWindows re-reads the lock when interaction
    /// is next enabled. The end-turn button is enabled whatever the turn state.
    /// </summary>
    private void TutorialStateManager_LockUnlocked(TutorialLock tutorialLock)
    {
        if (tutorialLock == TutorialLock.ShowBottomRightPanel)
        {
            GameManager.ShowBottomRightControl();
        }

        if (tutorialLock == TutorialLock.EndTurnButton)
        {
            EndTurnButton.IsButtonEnabled = true;
        }

        if (tutorialLock == TutorialLock.ActionsButton && GameManager.Game.IsInPlayerTurn)
        {
            ActionsButton.IsButtonEnabled = true;
        }
    }

    protected override void OnDestroy()
    {

        GameManager.ActionManager.InteractionEnabled -= ActionManager_InteractionEnabled;
        GameManager.ActionManager.InteractionDisabled -= ActionManager_InteractionDisabled;

        base.OnDestroy();
    }
    
    

  /// <summary>
  /// Months before 6 use the Early date text and months 6 and later the Late text, so each year
  /// shows as one of two labels.
  /// </summary>
  public override void UpdateContents()
    {
        base.UpdateContents();

        var dateTime = GameManager.Game.GalaxyView.DateTime;
        if (dateTime.Month < 6)
            DateTextRenderer.SetText(GameManager.Game.GetText("BottomRightToolbar.Date.Early", "Year", dateTime.Year));
        else
            DateTextRenderer.SetText(GameManager.Game.GetText("BottomRightToolbar.Date.Late", "Year", dateTime.Year));

        // Two turns per year: year 2500 month 3 gives turn 1, month 6 gives 2, and year 2501 month
        // 7 gives 1 × 2 + 1 + 1 = 4.
        int currentTurn = (dateTime.Year - 2500) * 2 + (dateTime.Month >= 6 ? 1 : 0) + 1;
        var text = GameManager.Game.GetText("BottomRightToolbar.Date.Tooltip", "Turn", currentTurn, "Difficulty", GameConfig.GetName(GameManager.Game.Difficulty));
        TooltipController.SetTooltipText(DateTextRenderer.gameObject, text, false);
    }

    /// <summary>
    /// Panel-opening handlers ignore clicks unless the game reports IsStatic; the events, codex and
    /// end-turn handlers have no such check.
    /// </summary>
    private void SecretsButton_Clicked(object sender, PointerEventData eventData)
    {
        if (GameManager.Game.IsStatic)
            GameManager.TopLevelWindowsManager.Show(SecretsPanel);
    }

    private void ActionsButton_Clicked(object sender, PointerEventData eventData)
    {
        if (GameManager.Game.IsStatic)
            GameManager.TopLevelWindowsManager.Show(ActionsPanel);
    }

    private void VictoryButton_Clicked(object sender, PointerEventData eventData)
    {
        if (GameManager.Game.IsStatic)
            GameManager.TopLevelWindowsManager.Show(VictoryPanel);
    }

    private void ContactsButton_Clicked(object sender, PointerEventData eventData)
    {
        if (GameManager.Game.IsStatic)
            GameManager.TopLevelWindowsManager.Show(ContactsPanel);
    }

    private void EventsButton_Clicked(object sender, PointerEventData eventData)
    {
        GameManager.TopLevelWindowsManager.Show(GameManager.TurnSummaryController);
    }

    private void UpdatePopupSettingsButton_Clicked(object sender, PointerEventData eventData)
    {
        if (GameManager.Game.IsStatic)
        {
            // The click is counted for the tutorial before the panel is shown.
            GameManager.Game.TutorialStateManager.Increment(TutorialCounter.DisableImportanceCounter);
            GameManager.TopLevelWindowsManager.Show(UpdatePanel);
        }
    }

 
    private void CodexButton_Clicked(object sender, PointerEventData eventData)
    {
        GameManager.Game.TutorialStateManager.Increment(TutorialCounter.CodexButtonClickCounter);
        GameManager.Codex.Open();
    }

    private void EndTurnButton_Clicked(object sender, PointerEventData eventData)
    {
        GameManager.ActionManager.EndTurn();
    }

    /// <summary>
    /// Turns off each button that opens a window. The end-turn button is switched separately in
    /// ActionManager_InteractionDisabled, and the codex and feedback buttons are left as they are.
    /// </summary>
    public void DisableWindows()
    {
        SecretsButton.IsButtonEnabled = false;
        ActionsButton.IsButtonEnabled = false;
        VictoryButton.IsButtonEnabled = false;
        ContactsButton.IsButtonEnabled = false;
        EventsButton.IsButtonEnabled = false;
        UpdatePopupSettingsButton.IsButtonEnabled = false;
    }

    /// <summary>
    /// Re-enables the window buttons while re-checking the tutorial: actions follows its lock, and
    /// the popup-settings button stays off in a tutorial game until HaveFunMessage has been seen.
    /// </summary>
    public void EnableWindows()
    {  
        SecretsButton.IsButtonEnabled = true;
        ActionsButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ActionsButton);
        VictoryButton.IsButtonEnabled = true;
        ContactsButton.IsButtonEnabled = true;
        EventsButton.IsButtonEnabled = true;
        UpdatePopupSettingsButton.IsButtonEnabled = !GameManager.Game.TutorialStateManager.IsTutorialGame ||
                                                     GameManager.Game.TutorialStateManager.IsSeen<HaveFunMessage>();
    }

    public void SwitchToDefaultMapMode()
    {
        MapModePanel.SwitchToDefaultMapMode();
    }

    /// <summary>
    /// Action manager interaction events drive both the end-turn button, which still respects its
    /// tutorial lock, and all window buttons.
    /// </summary>
    private void ActionManager_InteractionEnabled()
    {
        EndTurnButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.EndTurnButton);
        EnableWindows();
    }

    private void ActionManager_InteractionDisabled()
    {
        EndTurnButton.IsButtonEnabled = false;
        DisableWindows();
    }
    
    public void ShowPopupSettingsNotification()
    {
        GameManager.TopLevelWindowsManager.Show(PopupSettingsNotice);
    }

    
}
