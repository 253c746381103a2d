/*
 * Runs a fixed-size top-level window for the pre-combat buildup phase. In it the player sees both
 * sides' fleets, hires mercenaries, reads a running log and then either commits or retreats. Awake
 * builds and positions every widget once, and InitializeCombatBuildupWindowController then
 * initializes them. Set binds a CombatBuildupController plus the allied and enemy FleetViews and
 * resets the log, so it must come before UpdateContents, EnableInteraction or any log call. The OK
 * and close clicks call FinishBuildup or Retreat and then lock the controls through
 * DisableInteraction until EnableInteraction opens them again under the tutorial locks.
 */
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.DataModel;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;
using static Telmetra.StarDynasties.Engine.DataModel.DataModelExtensions;

internal class CombatBuildupWindowController : TopLevelWindowController
{
    /// <summary>
    /// Outer window size; ContentsSize below is derived from it, and static initializers run in
    /// declaration order, so these three fields must stay in this order.
    /// </summary>
    private static readonly Vector2 Size = new(400f, 600f);
    private static readonly Vector2 ContentsSize = GetContentsSize(Size);
    /// <summary>
    /// The side panel height comes from the card heights; those are compile-time constants, so
    /// their later position in the class does not matter.
    /// </summary>
    private static readonly Vector2 SidePanelSize = new(ContentsSize.x, CombatSidePanelController.GetHeight(FleetLeaderCardHeight, CommanderCardHeight, 0));

    public const float ButtonHeight = 24f;
    public const float LabelHeight = 22f;
    public const float Spacing = 4f;
    /// <summary>
    /// Gap between the four mercenary buttons, smaller than the general Spacing used between
    /// panels.
    /// </summary>
    public const float MercSpacing = 2f;

    private TextRenderer AttackerLabel;
    private CombatSidePanelController AttackerPanel;
    private TextRenderer DefenderLabel;
    private CombatSidePanelController DefenderPanel;
    private ScrollableTextRenderer TextLog;
    private CombatBuildupController Buildup;
    private FleetView AlliedFleet;
    /// <summary>
    /// EnemyFleet is only compared against the buildup's attacking fleet, to decide whether the OK
    /// button may be enabled.
    /// </summary>
    private FleetView EnemyFleet;
    private TextRenderer HireMercsLabel;
    /// <summary>
    /// Each buy button hires the number of mercenary units in its name; the click lambdas in Awake
    /// pass that count.
    /// </summary>
    private TextStyledButtonController Buy8Btn;
    private TextStyledButtonController Buy4Btn;
    private TextStyledButtonController Buy2Btn;
    private TextStyledButtonController Buy1Btn;
    /// <summary>
    /// Accumulated log contents; it stays null until Set creates an empty one, so the log methods
    /// need Set first.
    /// </summary>
    private LazyText LogText;

    private const float FleetLeaderCardHeight = 64f;
    private const float CommanderCardHeight = 32f;
    private const float ParticipantCardHeight = 32f;

    public CombatBuildupWindowController()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // Unsubscribed in OnDestroy so the scale manager stops calling into a destroyed window.
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

        HasHeaderCloseButton = false;
        SuppressesOtherTopWindows = true;
        SetTitle(Parameters.GetString("Combat.Buildup.Panel.Title"));

        UIFactory.SetSize(gameObject, Size);

        Buy2Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy2Btn.SetTextAlignment(TextAlignmentOptions.Left);
        Buy2Btn.Clicked += (s, e) => BuyMercsBtn_Clicked(2);
        // The mercenary buttons form a two-by-two grid at the top: 2 and 1 on the first row, 8 and
        // 4 on the second. Each is half the content width minus the gap, so with a content width
        // of 380 each button is 189 wide and the right column starts at 191.
        var Buy2BtnRect = new Rect(0f, 0f, (ContentsSize.x - MercSpacing) / 2, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy2Btn.gameObject, Buy2BtnRect);

        Buy1Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy1Btn.SetTextAlignment(TextAlignmentOptions.Left);
        Buy1Btn.Clicked += (s, e) => BuyMercsBtn_Clicked(1);
        var Buy1BtnRect = new Rect(Buy2BtnRect.xMax + MercSpacing, 0f, Buy2BtnRect.width, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy1Btn.gameObject, Buy1BtnRect);

        Buy8Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy8Btn.SetTextAlignment(TextAlignmentOptions.Left);
        Buy8Btn.Clicked += (s, e) => BuyMercsBtn_Clicked(8);
        // The second row starts at 24 + 2 = 26 and ends at 50, which is where the hire label
        // begins.
        var Buy8BtnRect = new Rect(0f, Buy2BtnRect.yMax + MercSpacing, Buy2BtnRect.width, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy8Btn.gameObject, Buy8BtnRect);

        Buy4Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy4Btn.SetTextAlignment(TextAlignmentOptions.Left);
        Buy4Btn.Clicked += (s, e) => BuyMercsBtn_Clicked(4);
        var Buy4BtnRect = new Rect(Buy8BtnRect.xMax + MercSpacing, Buy8BtnRect.yMin, Buy2BtnRect.width, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy4Btn.gameObject, Buy4BtnRect);

        HireMercsLabel = TextRenderer.CreateWithinContainer(Content);
        var HireMercsLabelRect = new Rect(0f, Buy4BtnRect.yMax, ContentsSize.x, LabelHeight);
        UIFactory.SetPositionInFixedParent(HireMercsLabel.ContainerObject, HireMercsLabelRect);

        // The background image is created before the panel, so as an earlier sibling it renders
        // behind it; both are given the same rect.
        var DefenderPanelBackground = UIFactory.CreateWithComponent<Image>(Content);
        DefenderPanelBackground.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
        DefenderPanel = UIFactory.CreateWithComponent<CombatSidePanelController>("Defender Panel", Content);
        // With the hire label ending at 50 + 22 = 72, the defending panel starts at 76.
        var DefenderPanelRect = new Rect(0, HireMercsLabelRect.yMax + Spacing, SidePanelSize.x, SidePanelSize.y);
        UIFactory.SetPositionInFixedParent(DefenderPanel.gameObject, DefenderPanelRect);
        UIFactory.SetPositionInFixedParent(DefenderPanelBackground.gameObject, DefenderPanelRect);

        // Each side's title label sits directly under its panel, with no gap.
        DefenderLabel = TextRenderer.CreateWithinContainer(Content);
        var DefenderLabelRect = new Rect(0f, DefenderPanelRect.yMax, ContentsSize.x, LabelHeight);
        UIFactory.SetPositionInFixedParent(DefenderLabel.ContainerObject, DefenderLabelRect);

        var AttackerPanelBackground = UIFactory.CreateWithComponent<Image>(Content);
        AttackerPanelBackground.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
        AttackerPanel = UIFactory.CreateWithComponent<CombatSidePanelController>("Attacker Panel", Content);
        var AttackerPanelRect = new Rect(0, DefenderLabelRect.yMax + Spacing, SidePanelSize.x, SidePanelSize.y);
        UIFactory.SetPositionInFixedParent(AttackerPanel.gameObject, AttackerPanelRect);
        UIFactory.SetPositionInFixedParent(AttackerPanelBackground.gameObject, AttackerPanelRect);

        AttackerLabel = TextRenderer.CreateWithinContainer(Content);
        var AttackerLabelRect = new Rect(0f, AttackerPanelRect.yMax, ContentsSize.x, LabelHeight);
        UIFactory.SetPositionInFixedParent(AttackerLabel.ContainerObject, AttackerLabelRect);

        // The log fills whatever is left: it starts Spacing below the last label, and its height
        // subtracts that same offset, so its bottom lands exactly on ContentsSize.y.
        var TextLogRect = new Rect(0f, AttackerLabelRect.yMax + Spacing, ContentsSize.x, ContentsSize.y - AttackerLabelRect.yMax - Spacing);
        TextLog = UIFactory.CreateWithComponent<ScrollableTextRenderer>(Content);
        TextLog.SetBackgroundColor(ColorLibrary.WindowBackgroundDarkerTint.ToColor());
        UIFactory.SetPositionInFixedParent(TextLog.gameObject, TextLogRect);
    }

    public void InitializeCombatBuildupWindowController(GameManager gameManager)
    {
        // The base initializer must run first, because the calls below read the GameManager
        // property instead of the parameter.
        InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal,
            WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);

        // TooltipOnly link mode, because UpdateContents can append a surprise suffix with a
        // tooltip to this title; the defending title never gets one.
        AttackerLabel.InitializeTextRenderer(GameManager, TextType.Bold, TextAlignmentOptions.Left,
            LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Attacker.Title")), linkMode: TextLinkMode.TooltipOnly);
        AttackerPanel.InitializeCombatSidePanelController(GameManager, true, SidePanelSize.x, FleetLeaderCardHeight,
            CommanderCardHeight, ParticipantCardHeight, 0, true);
        DefenderLabel.InitializeTextRenderer(GameManager, TextType.Bold, TextAlignmentOptions.Left,
            LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Defender.Title")), linkMode: TextLinkMode.Inactive);
        DefenderPanel.InitializeCombatSidePanelController(GameManager, true, SidePanelSize.x, FleetLeaderCardHeight,
            CommanderCardHeight, ParticipantCardHeight, 0, true);

        TextLog.InitializeScrollableTextRenderer(GameManager, TextType.Regular, TextAlignmentOptions.TopLeft, null, TextLinkMode.Active);

        HireMercsLabel.InitializeTextRenderer(GameManager, TextType.Bold, TextAlignmentOptions.Left,
            null, linkMode: TextLinkMode.Inactive);

        // Centres the window: the drag offset is measured from the canvas's centre.
        SetDragOffset(Vector2.zero);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    }

    public override void UpdateContents()
    {
        // Precondition: Set has supplied Buildup, which every line below dereferences.
        base.UpdateContents();

        AttackerPanel.Set(Buildup.AttackingFleetView);
        DefenderPanel.Set(Buildup.DefendingFleetView);

        // Surprise is checked before launch, so when both hold, only the surprise suffix shows and
        // the defending title stays plain.
        if (Buildup.HasAttackerSurprise)
        {
            AttackerLabel.SetText(LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Attacker.Title")).AppendWithTooltipText(Parameters.GetString("Combat.Buildup.Panel.TitleSuffix.HasSurprise"),
                LazyText.Get(Parameters.GetString("Combat.Buildup.SurpriseTooltip"))));
            DefenderLabel.SetText(LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Defender.Title")));
        }
        else if (Buildup.HasAttackerLaunched)
        {
            AttackerLabel.SetText(LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Attacker.Title")
                + Parameters.GetString("Combat.Buildup.Panel.TitleSuffix.FleetClosingIn")));
            // After launch, the defending title also shows how many moves the defending side still
            // has, formatted into the suffix string.
            DefenderLabel.SetText(LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Defender.Title")
                + string.Format(Parameters.GetString("Combat.Buildup.Panel.TitleSuffix.Moved Remaining"), Buildup.PostLaunchDefenderMovesRemaining)));
        }
        else
        {
            AttackerLabel.SetText(LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Attacker.Title")));
            DefenderLabel.SetText(LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.Defender.Title")));
        }

        TextLog.ScrollToBottomLeft();

        HireMercsLabel.SetText(LazyText.Get(Parameters.GetString("Combat.Buildup.Panel.HireMercsLabel")));
        // The buy buttons are re-evaluated only when an allied fleet is bound; otherwise they keep
        // their previous enabled state, while their texts below are refreshed regardless.
        if (AlliedFleet != null)
        {
            Buy1Btn.IsButtonEnabled = Buildup.GetMercCost(1).CanPay(AlliedFleet.Leader);
            Buy2Btn.IsButtonEnabled = Buildup.GetMercCost(2).CanPay(AlliedFleet.Leader);
            Buy4Btn.IsButtonEnabled = Buildup.GetMercCost(4).CanPay(AlliedFleet.Leader);
            Buy8Btn.IsButtonEnabled = Buildup.GetMercCost(8).CanPay(AlliedFleet.Leader);
        }
        Buy8Btn.LazyText = GetBtnText(8);
        Buy4Btn.LazyText = GetBtnText(4);
        Buy2Btn.LazyText = GetBtnText(2);
        Buy1Btn.LazyText = GetBtnText(1);
    }

    /// <summary>
    /// Recentres the window, dropping any drag, whenever the UI scale changes.
    /// </summary>
    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        SetDragOffset(Vector2.zero);
    }

    public void AddLogLine(LazyText title)
    {
        // A newline is added only between entries, so the log never starts with an empty line.
        if (LogText.IsEmpty)
        {
            LogText.Append(title);
        }
        else
        {
            LogText.Append(
                System.Environment.NewLine,
                title
                );
        }
        // Sends the whole accumulated log to the view and scrolls so the newest line is visible.
        TextLog.SetText(LogText);
        TextLog.ScrollToBottomLeft();
    }

    /// <summary>
    /// Same append as AddLogLine but without SetText or scrolling; the line is shown when a later
    /// AddLogLine sends the accumulated text to the view.
    /// </summary>
    public void AddLogLineNonEcho(LazyText title)
    {
        if (LogText.IsEmpty)
        {
            LogText.Append(title);
        }
        else
        {
            LogText.Append(
                System.Environment.NewLine,
                title
                );
        }
    }

    /// <summary>
    /// Called after OK or close is clicked, so nothing else can be pressed while the controller
    /// acts; EnableInteraction reverses it.
    /// </summary>
    public void DisableInteraction()
    {
        DisableOKButton();
        DisableCloseButton();
        Buy1Btn.IsButtonEnabled = false;
        Buy2Btn.IsButtonEnabled = false;
        Buy4Btn.IsButtonEnabled = false;
        Buy8Btn.IsButtonEnabled = false;
    }

    public void EnableInteraction()
    {
        // Each control comes back only when its own tutorial lock is open, so parts of the window
        // may stay disabled.
        if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLockIDs.CombatLockID_LaunchAttack))
        {
            // OK is allowed when the enemy is attacking, so the player passes, or when the allied
            // fleet has some strength; an allied attack with total strength 0 cannot be launched.
            // The first condition short-circuits, so AlliedFleet.Strength is not read in that
            // case.
            if((Buildup.AttackingFleetView == EnemyFleet) || AlliedFleet.Strength.Total > 0)
            {
                EnableOKButton();
            }
        }

        if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLockIDs.CombatLockID_Retreat))
        {
            EnableCloseButton();
        }

        // Requires Set to have bound a non-null allied fleet, since its leader is read here.
        if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLockIDs.CombatLockID_HireMercs))
        {
            Buy1Btn.IsButtonEnabled = Buildup.GetMercCost(1).CanPay(AlliedFleet.Leader);
            Buy2Btn.IsButtonEnabled = Buildup.GetMercCost(2).CanPay(AlliedFleet.Leader);
            Buy4Btn.IsButtonEnabled = Buildup.GetMercCost(4).CanPay(AlliedFleet.Leader);
            Buy8Btn.IsButtonEnabled = Buildup.GetMercCost(8).CanPay(AlliedFleet.Leader);
        }
    }

    /// <summary>
    /// Builds a button label: the cost, then a TextMeshPro indent tag that starts the strength at a
    /// fixed 24em offset so the strengths line up across the buttons. The strength is
    /// MercUnitStrength times the count; for example, a unit strength of 5 shows 40 on the 8-unit
    /// button.
    /// </summary>
    private LazyText GetBtnText(int units)
    {
        return LazyText.Get(
            "  ",
            Buildup.GetMercCost(units),
            "<indent=24em>: ",
            Buildup.MercUnitStrength * units,
            "</indent>"
            );
    }

    protected override bool OnOKButtonClicked()
    {
        // The buildup is finished before the controls are locked; the controller decides what
        // happens next.
        Buildup.FinishBuildup();
        DisableInteraction();
        return false;
    }

    protected override bool OnCloseButtonClicked()
    {
        Buildup.Retreat();
        DisableInteraction();
        return false;
    }

    /// <summary>
    /// Binds a buildup and resets the window for it; call this before UpdateContents,
    /// EnableInteraction or any log method.
    /// </summary>
    public void Set(CombatBuildupController buildup, FleetView alliedFleet, FleetView enemyFleet)
    {
        Buildup = buildup;
        AlliedFleet = alliedFleet;
        EnemyFleet = enemyFleet;

        // The OK button reads as launch when the allied fleet is the attacking one, and as pass
        // otherwise.
        OKButtonText = buildup.AttackingFleetView == alliedFleet
            ? Parameters.GetString("Combat.Buildup.Panel.LaunchAttackButton")
            : Parameters.GetString("Combat.Buildup.Panel.PassButton");
        // Retreat is offered only when the buildup allows it.
        HasCloseButton = buildup.PlayerCanRetreat;
        CloseButtonText = Parameters.GetString("Combat.Buildup.Panel.RetreatButton");

        // Starts a fresh empty log for this buildup and shows it, replacing any earlier log.
        LogText = LazyText.Get(null);
        TextLog.SetText(LogText);
        TextLog.ScrollToBottomLeft();
    }

    /// <summary>
    /// Hiring, including cost checks, is handled entirely by the buildup controller.
    /// </summary>
    private void BuyMercsBtn_Clicked(int units)
    {
        Buildup.HireMercs(units);
    }
}
