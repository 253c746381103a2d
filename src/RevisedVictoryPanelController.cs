using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

/// <summary>
/// The victory window of the bottom-right toolbar: the player's progress through the game, as the
/// charts of the engine's stats that ProgressGraphsController draws, filling the window.
/// </summary>
internal class RevisedVictoryPanelController : TopLevelWindowController
{
    /// <summary>
    /// Room for the large chart and two rows of three small ones beside it.
    /// </summary>
    private static readonly Vector2 ContentsSize = new Vector2(1000, 500);

    private ProgressGraphsController ProgressGraphs;

    protected override void Awake()
    {
        base.Awake();
        IsDarkBackground = true;
        SetTitle(Parameters.GetString("VictoryWindow.Title"));
        ProgressGraphs = UIFactory.CreateWithComponent<ProgressGraphsController>(Content);
        SetSize(ContentsSize);
    }

    public void InitializeRevisedVictoryPanelController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(gameManager);
        ProgressGraphs.InitializeProgressGraphsController(gameManager);
    }

    /// <summary>
    /// Called each time the window is shown: the charts are read again, and the tutorial learns
    /// that the panel was opened (the victory step points at its button until then).
    /// </summary>
    public override void UpdateContents()
    {
        base.UpdateContents();
        LayoutCharts();
        ProgressGraphs.UpdateContents();
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.VictoryScorePanelOpened);
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        LayoutCharts();
    }

    private void LayoutCharts()
    {
        // A size change can be reported before Awake has made the charts.
        if (ProgressGraphs == null)
        {
            return;
        }

        UIFactory.SetPositionInFixedParent(ProgressGraphs.gameObject, new Rect(0, 0, ContentSize.x, ContentSize.y));
        ProgressGraphs.UpdateContents(ContentSize);
    }
}
