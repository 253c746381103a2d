/*
 * Shows the player's expedition points as a bordered bar with an icon inside a dark window, and
 * hides the whole panel until the expedition tab tutorial lock is open. Awake builds the child
 * objects. InitializeExpeditionsPanelController then lays them out from the given rect and links
 * the panel to the game manager. UpdateContents refreshes the bar, the tooltip and the visibility.
 * A click anywhere on the panel opens the expedition events codex topic.
 */
using UnityEngine;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Diagnostics;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class ExpeditionsPanelController : GalaxyUpdateLinkedBehaviour
{
    #region Constants
    public const float Margin = 4;
    public const float BarHeight = 8;
    #endregion

    #region Private Fields
    private WindowController Window;
    private TooltipController TooltipController;
    private BarController EPBar;
    private Image EIcon;
    private Image TooltipDetector;
    #endregion

    #region Initialization
    private void Awake()
    {
        name = "Expeditions Panel";

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        Window.IsDarkBackground = true;
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        EPBar = UIFactory.CreateWithComponent<BarController>(gameObject);
        EPBar.IsShowingBorder = true;
        EPBar.Color = GalaxyView.EPIcon.Color.ToColor();

        EPBar.Color = GalaxyView.EPIcon.Color.ToColor();

        EIcon = UIFactory.CreateWithComponent<Image>("EP Icon", gameObject);
        EIcon.SetConcise(GalaxyView.EPIcon);

        // The icon ignores pointer events, so hovering and clicking are handled by the detector
        // image alone.
        EIcon.raycastTarget = false;

        TooltipController = gameObject.AddComponent<TooltipController>();
        TooltipDetector = UIFactory.CreateWithComponent<Image>("Tooltip Detector", gameObject);
        UIFactory.SetCustomStretch(TooltipDetector.gameObject, 0, 0, 1, 1);
        // The detector is fully transparent, so it adds nothing visible while still covering the
        // whole panel for the tooltip and click handling.
        TooltipDetector.color = new Color(0, 0, 0, 0);
        TooltipDetector.gameObject.AddComponent<PointerClickHandler>().PointerClicked += EPBar_PointerClicked;
    }

    public void InitializeExpeditionsPanelController(
        GameManager gameManager,
        Rect rect)
    {
        // The icon is a square whose side is the panel height minus BarHeight, placed Margin in
        // from the right edge; for a 200 by 40 rect the side is 32, x is 200 - 4 - 32 = 164 and y
        // is 4.
        Rect iconRect = new Rect(rect.width - Margin - (rect.height - BarHeight), Margin, rect.height - BarHeight, rect.height - BarHeight);
        UIFactory.SetPositionInFixedParent(EIcon.gameObject, iconRect);

        // The bar is centred vertically and fills the width left of the icon; for the same 200 by
        // 40 rect it sits at x 4, y (40 - 8) / 2 = 16, with width 200 - 8 - 32 = 160.
        Rect epBarRect = new Rect(Margin, (rect.height - BarHeight) * 0.5f, rect.width - BarHeight - iconRect.width, BarHeight);
        UIFactory.SetPositionInFixedParent(EPBar.gameObject, epBarRect);

        InitializeGalaxyUpdateLinkedBehaviour(gameManager, true);

        Window.InitializeWindowController(
            GameManager,
            WindowBackgroundController.ShadowType.Normal,
            WindowBackgroundController.SigilType.None,
            false,
            WindowController.HeaderType.None,
            false,
            false);

        TooltipController.InitializeTooltipController(GameManager);

        UpdateContents();
    }
    #endregion

    #region Contents
    public override void UpdateContents()
    {
        if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ExpeditionTab))
        {
            gameObject.SetActive(true);

            // The fill is the point count as a fraction of 1300, so 650 points give a half-filled
            // bar.
            EPBar.Value = GameManager.Game.GalaxyView.ExpeditionPoints / 1300f;
            LazyText epTooltip = GameManager.Game.GalaxyView.ExpeditionPointsTooltip;
            // The click hint in the tooltip matches the codex topic that EPBar_PointerClicked
            // opens.
            epTooltip.AppendClickForTopic("expeditionevents");
            TooltipController.SetTooltipText(TooltipDetector.gameObject, epTooltip);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Raised by the transparent detector rather than the bar itself, so a click anywhere on the
    /// panel opens the topic.
    /// </summary>
    private void EPBar_PointerClicked(object sender, PointerEventData eventData)
    {
        GameManager.Codex.NavigateToLoud("expeditionevents");
    }
    #endregion
}
