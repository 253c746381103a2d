/*
 * Shows a notice window with two side-by-side option panels, each holding an image, body text, a
 * checkbox and a subheader, plus a "do not show again" checkbox on later showings. Awake builds
 * every child once under Content. UpdateContents places them in fixed pixel rectangles and sets
 * the two option checkboxes from current state. The three toggle handlers write directly to
 * Settings, and two of them also update the live galaxy view or update panels.
 * InitializeTurnDownUpdatesNoticeController only hands the GameManager to the base window setup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static UnityEngine.EventSystems.EventTrigger;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;

internal class PopupSettingsNoticeController : TopLevelWindowController
{
    /// <summary>
    /// The panel heights stack into PanelSize.y: 64 + 8 + 44 + 8 + 180 + 8 + 128 = 440, so each
    /// option panel is 400 wide by 440 tall.
    /// </summary>
    private static readonly float PanelWidth = 400f;
    private static readonly float PanelVerticalSpacing = 8;
    private static readonly float PanelTitleHeight = 64;
    private static readonly float PanelCheckboxHeight = 44;
    private static readonly float PanelTextHeight = 180f;
    private static readonly float PanelImageHeight = 128f;
    private static readonly Vector2 PanelSize = new Vector2(PanelWidth, PanelTitleHeight + PanelVerticalSpacing + PanelCheckboxHeight
        + PanelVerticalSpacing + PanelTextHeight + PanelVerticalSpacing + PanelImageHeight);
    private static readonly Vector2 Spacing = new Vector2(8f, 8f);

    /// <summary>
    /// The static initializers just below read these two fields, and C# runs static initializers in
    /// textual order, so they must stay above ContentsSize or those sizes would be computed from
    /// zeros.
    /// </summary>
    static float HeaderTextHeight = 64.0f;
    static float DoNotShowCheckboxHeight = 21;
    /// <summary>
    /// Two panels and a gap wide (400 + 8 + 400 = 808), and header, gap and panel tall (64 + 8 +
    /// 440 = 512).
    /// </summary>
    private static readonly Vector2 ContentsSize = new Vector2(PanelSize.x + Spacing.x + PanelSize.x, HeaderTextHeight + Spacing.y + PanelSize.y);
    /// <summary>
    /// Adds a gap and the 21-high checkbox row to ContentsSize, giving 808 by 541.
    /// </summary>
    private static readonly Vector2 ContentsWithOptionSize = new Vector2(PanelSize.x + Spacing.x + PanelSize.x, HeaderTextHeight + Spacing.y + PanelSize.y + Spacing.y + DoNotShowCheckboxHeight);

    Image LeftPanelBackImage;
    Image RightPanelBackImage;
    Image TopPanelBackImage;
    Image BottomPanelBackImage;

    TextRenderer HeaderTextLabel;

    Image LeftImage;
    TextRenderer LeftTextLabel;
    ToggleController LeftToggle;
    TextRenderer LeftHeader;

    Image RightImage;
    TextRenderer RightTextLabel;
    ToggleController RightToggle;
    TextRenderer RightHeader;

    ToggleController DoNotShowAgainToggle;

    public PopupSettingsNoticeController() { }

    /// <summary>
    /// Unity UI draws later siblings over earlier ones, so the four tinted backdrops are created
    /// under Content first and the labels, images and toggles added after them render on top.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Gives the window a single OK button and no close buttons, and suppresses other top-level
        // windows while it is open.
        HasOKButton = true;
        HasCloseButton = false;
        HasHeaderCloseButton = false;
        SuppressesOtherTopWindows = true;

        SetTitle(Parameters.GetString("PopupSettingsNotice.Title"));

        //Creation Code
        LeftPanelBackImage = UIFactory.CreateWithComponent<Image>(Content);
        LeftPanelBackImage.SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());

        RightPanelBackImage = UIFactory.CreateWithComponent<Image>(Content);
        RightPanelBackImage.SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());

        TopPanelBackImage = UIFactory.CreateWithComponent<Image>(Content);
        TopPanelBackImage.SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());

        BottomPanelBackImage = UIFactory.CreateWithComponent<Image>(Content);
        BottomPanelBackImage.SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());

        HeaderTextLabel = TextRenderer.CreateWithinContainer(Content);
        HeaderTextLabel.InitializeTextRenderer(null, TextType.Header, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("PopupSettingsNotice.HeaderText")));

        LeftImage = UIFactory.CreateWithComponent<Image>(Content);
        LeftImage.sprite = MainManager.ResourceManager.GetImage("popups_notice_location");
        LeftTextLabel = TextRenderer.CreateWithinContainer(Content);
        LeftTextLabel.InitializeTextRenderer(null, TextType.Header, TextAlignmentOptions.TopLeft, LazyText.Get(Parameters.GetString("PopupSettingsNotice.LocationText")));
        // An 8-pixel margin on every side keeps the body text off the panel edges.
        LeftTextLabel.margin = new Vector4(8f, 8f, 8f, 8f);
        LeftToggle = ToggleController.Create(Content);
        LeftToggle.SetText(LazyText.Get(Parameters.GetString("PopupSettingsNotice.LocationCheckbox")));
        LeftToggle.ValueChanged += LeftToggle_ValueChanged;

        LeftHeader = TextRenderer.CreateWithinContainer(Content);
        // Unlike the body text, the subheader uses the SubHeader style, an inactive link mode and
        // the Header colour.
        LeftHeader.InitializeTextRenderer(null, TextType.SubHeader, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("PopupSettingsNotice.LocationTitle")), TextLinkMode.Inactive, ColorLibrary.Header.ToColor());

        RightImage = UIFactory.CreateWithComponent<Image>(Content);
        RightImage.sprite = MainManager.ResourceManager.GetImage("popups_notice_volume");
        RightTextLabel = TextRenderer.CreateWithinContainer(Content);
        RightTextLabel.InitializeTextRenderer(null, TextType.Header, TextAlignmentOptions.TopLeft, LazyText.Get(Parameters.GetString("PopupSettingsNotice.VolumeText")));
        RightTextLabel.margin = new Vector4(8f, 8f, 8f, 8f);
        RightToggle = ToggleController.Create(Content);
        RightToggle.SetText(LazyText.Get(Parameters.GetString("PopupSettingsNotice.VolumeCheckbox")));
        RightToggle.ValueChanged += RightToggle_ValueChanged;
        RightHeader = TextRenderer.CreateWithinContainer(Content);
        RightHeader.InitializeTextRenderer(null, TextType.SubHeader, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("PopupSettingsNotice.VolumeTitle")), TextLinkMode.Inactive, ColorLibrary.Header.ToColor());

        DoNotShowAgainToggle = ToggleController.Create(Content);
        DoNotShowAgainToggle.SetText(LazyText.Get(Parameters.GetString("PopupSettingsNotice.DoNotShowAgainCheckbox")));
        // Starts unchecked each time the window is built, so opting out always takes an explicit
        // click.
        DoNotShowAgainToggle.SetCheckedSilent(false);
        DoNotShowAgainToggle.ValueChanged += DoNotShowAgainToggle_ValueChanged;
    } 

    /// <summary>
    /// Only forwards to the base window initializer with a window-style header and sets no layout
    /// or checkbox state.
    /// </summary>
    public void InitializeTurnDownUpdatesNoticeController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(gameManager, headerType: WindowController.HeaderType.Window);
    }

    /// <summary>
    /// Coordinates run from the optional checkbox row at y = 0, up through the panels, to the
    /// header strip. When the shown-count is exactly 1, the opt-out checkbox is hidden and the
    /// window uses ContentsSize. On any other count the checkbox is shown and everything above it
    /// moves up by 21 + 8 = 29.
    /// </summary>
    public override void UpdateContents()
    {
        float yOffsetForButtonRow;
        if (Settings.NumTimesPopupsNoticeShown == 1)
        {
            BottomPanelBackImage.gameObject.SetActive(false);
            DoNotShowAgainToggle.gameObject.SetActive(false);
            yOffsetForButtonRow = 0;
            SetSize(ContentsSize);
        }
        else
        {
            BottomPanelBackImage.gameObject.SetActive(false);
            DoNotShowAgainToggle.gameObject.SetActive(true);
            yOffsetForButtonRow = DoNotShowCheckboxHeight + Spacing.y;
            SetSize(ContentsWithOptionSize);

            // x = 400 − 100 = 300 with width 208 spans 300 to 508, centred on 404, the midpoint of
            // the 808-wide content.
            Rect buttonRectCB = new Rect(PanelSize.x - 100, 0, 200 + Spacing.x, DoNotShowCheckboxHeight);
            UIFactory.SetPositionInFixedParent(BottomPanelBackImage.gameObject, buttonRectCB);
            UIFactory.SetPositionInFixedParent(DoNotShowAgainToggle.gameObject, buttonRectCB);
        }

        // The left panel starts at x = 0 and the right one at 400 + 8 = 408. The header strip
        // begins one gap above the panels' top edge (offset + 448) and spans the full 808 width.
        Rect leftPanelRect = new Rect(0, yOffsetForButtonRow, PanelSize.x, PanelSize.y);
        UIFactory.SetPositionInFixedParent(LeftPanelBackImage.gameObject, leftPanelRect);
        Rect rightPanelRect = new Rect(leftPanelRect.xMax + Spacing.x, leftPanelRect.yMin, PanelSize.x, PanelSize.y);
        UIFactory.SetPositionInFixedParent(RightPanelBackImage.gameObject, rightPanelRect);
        Rect topPanelRect = new Rect(0, leftPanelRect.yMax + Spacing.y, ContentsSize.x, HeaderTextHeight);
        UIFactory.SetPositionInFixedParent(TopPanelBackImage.gameObject, topPanelRect);
        UIFactory.SetPositionInFixedParent(HeaderTextLabel.ContainerObject, topPanelRect);

        // Inside a panel the elements stack upward. With offset 0, the image spans 0–128, the text
        // 136–316, the checkbox 324–368 (indented 32, so 368 wide) and the subheader 376–440. The
        // subheader ends exactly at the 440 panel height because HeaderTextHeight equals
        // PanelTitleHeight.
        Rect leftImageRect = new Rect(leftPanelRect.xMin, leftPanelRect.yMin, PanelSize.x, PanelImageHeight);
        UIFactory.SetPositionInFixedParent(LeftImage.gameObject, leftImageRect);
        Rect leftTextRect = new Rect(leftPanelRect.xMin, leftImageRect.yMax + PanelVerticalSpacing, PanelSize.x, PanelTextHeight);
        UIFactory.SetPositionInFixedParent(LeftTextLabel.ContainerObject, leftTextRect);
        Rect leftToggleRect = new Rect(leftPanelRect.xMin + 32, leftTextRect.yMax + PanelVerticalSpacing, PanelSize.x - 32, PanelCheckboxHeight);
        UIFactory.SetPositionInFixedParent(LeftToggle.gameObject, leftToggleRect);
        Rect leftHeaderRect = new Rect(leftPanelRect.xMin, leftToggleRect.yMax + PanelVerticalSpacing, PanelSize.x, HeaderTextHeight);
        UIFactory.SetPositionInFixedParent(LeftHeader.ContainerObject, leftHeaderRect);

        // The right column repeats the left column's stacking, shifted to the right panel's x.
        Rect rightImageRect = new Rect(rightPanelRect.xMin, rightPanelRect.yMin, PanelSize.x, PanelImageHeight);
        UIFactory.SetPositionInFixedParent(RightImage.gameObject, rightImageRect);
        Rect rightTextRect = new Rect(rightPanelRect.xMin, rightImageRect.yMax + PanelVerticalSpacing, PanelSize.x, PanelTextHeight);
        UIFactory.SetPositionInFixedParent(RightTextLabel.ContainerObject, rightTextRect);
        Rect rightToggleRect = new Rect(rightPanelRect.xMin + 32, rightTextRect.yMax + PanelVerticalSpacing, PanelSize.x - 32, PanelCheckboxHeight);
        UIFactory.SetPositionInFixedParent(RightToggle.gameObject, rightToggleRect);
        Rect rightHeaderRect = new Rect(rightPanelRect.xMin, rightToggleRect.yMax + PanelVerticalSpacing, PanelSize.x, HeaderTextHeight);
        UIFactory.SetPositionInFixedParent(RightHeader.ContainerObject, rightHeaderRect);

        // Each layout pass re-reads live state. The left checkbox mirrors the side-event setting,
        // and the right one is checked whenever the galaxy view's importance modifier is negative.
        LeftToggle.SetCheckedSilent(Settings.Prototyping_NewEventSystem_SideEvent);
        RightToggle.SetCheckedSilent(GameManager.Game.GalaxyView.OverallImportanceModifier < 0);
    }

    /// <summary>
    /// Stores the side-event choice, and turning it on also locks the update panels to the right.
    /// If an update is currently displayed, it is shown again with its current decision so it
    /// redraws under the new setting.
    /// </summary>
    void LeftToggle_ValueChanged(object sender, bool isOn)
    {
        Settings.Prototyping_NewEventSystem_SideEvent = isOn;
        if (isOn)
            GameManager.UpdatePanelsManager.SetLockedOffsetToRight();
        if (GameManager.UpdatePanelsManager.CurrentlyShownUpdate != null)
            GameManager.UpdatePanelsManager.Show(GameManager.UpdatePanelsManager.CurrentlyShownUpdate, GameManager.UpdatePanelsManager.CurrentDecision);
    }

    /// <summary>
    /// Checked maps to a modifier of −1 and unchecked to 0, written to both the live galaxy view
    /// and the saved settings. The settings are also flagged as chosen at least once. If a left
    /// panel exists, it is refreshed through its FixedEntityPanel type so it shows the new
    /// modifier.
    /// </summary>
    void RightToggle_ValueChanged(object sender, bool isOn)
    {
        GameManager.Game.GalaxyView.OverallImportanceModifier = isOn ? -1 : 0;
        Settings.Popups_OverallImportanceModifier = isOn ? -1 : 0;
        Settings.Popups_SettingsSetAtLeastOnce = true;

        if (GameManager.PanelManager.LeftPanelController != null)
            (GameManager.PanelManager.LeftPanelController as FixedEntityPanel).UpdateContents();
    }

    void DoNotShowAgainToggle_ValueChanged(object sender, bool isOn)
    {
        // Only records the opt-out flag in Settings; this class never reads the flag back.
        Settings.DoNotShowPopupsSettingsNoticeAgain = isOn;
    }
}
