/*
 * Lays out progress graphs, one for each progress stat except Students, with a translucent message
 * that covers them when there is too little data. Awake creates the graphs and the message, and
 * InitializeProgressGraphsController binds each graph to its stat. UpdateContents(size) places the
 * graphs, and UpdateContents() uses the overall-stat history to choose between showing the graphs
 * and showing the message. Update then applies that choice and refreshes visible graphs every
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;

internal class ProgressGraphsController : ExtendedBehaviour
{
    /// <summary>
    /// The first graph fills a FirstNumRows by FirstNumCols block, and the rest fill a NumRow by
    /// NumCol grid to its right, giving 5 columns in all.
    /// </summary>
    private const int NumRow = 2;
    private const int NumCol = 3;
    private const int FirstNumRows = 2;
    private const int FirstNumCols = 2;
    private static readonly Vector2 Spacing = new Vector2(4, 4);

    GameManager GameManager;
    List<GraphController> GraphList = new List<GraphController>();
    List<ProgressStatType> StatList = new List<ProgressStatType>();
    TextRenderer NotEnoughDataMessageRenderer;
    bool ShowCharts;

    private void Awake()
    {
        // Casting the loop index to the enum relies on its values running from 0 to count − 1.
        // GraphList and StatList are filled in step, so index i of one matches index i of the
        // other.
        for (int i = 0; i < Enum.GetValues(typeof(ProgressStatType)).Length; i++)
        {
            ProgressStatType progressStat = (ProgressStatType)i;
            if (progressStat == ProgressStatType.Students) { continue; }
            GraphList.Add(UIFactory.CreateWithComponent<GraphController>(gameObject));
            StatList.Add(progressStat);
        }

        // Stretched over the whole control with a 75% black background, so when shown it covers
        // the graphs.
        NotEnoughDataMessageRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0.75f));
        UIFactory.SetCustomStretch(NotEnoughDataMessageRenderer.ContainerObject, 0, 0, 1, 1);
    }

    public void InitializeProgressGraphsController(GameManager gameManager)
    {
        GameManager = gameManager;
        for (int i = 0; i < GraphList.Count; i++)
        {
            GraphList[i].InitializeGraphController(gameManager, StatList[i]);
        }
        NotEnoughDataMessageRenderer.InitializeTextRenderer(gameManager, TextType.Header, TMPro.TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Graphs.NotEnoughDataMessage")));
    }

    private void Update()
    {
        for (int i = 0; i < GraphList.Count; i++)
        {
            GraphList[i].gameObject.SetActive(ShowCharts);
            if (ShowCharts)
            {
                GraphList[i].UpdateContents();
            }
        }
    }

    public void UpdateContents()
    {
        ShowCharts = false;
        if (GameManager != null)
        {
            // Graphs need at least two overall-stat samples. The using block disposes the pooled
            // list once it has been counted.
            using (PooledList<float> overallStats = GameManager.Game.GalaxyView.GetStats(ProgressStatType.OverallStat))
                ShowCharts = overallStats.Count >= 2;
        }
        // Calling Update directly applies the new visibility now rather than on the next frame.
        Update();
        NotEnoughDataMessageRenderer.ContainerObject.SetActive(!ShowCharts);
    }


    /// <summary>
    /// Example with size (500, 200): rowHeight = (200 − 4) / 2 = 98 and colWidth = (500 − 16) / 5 =
    /// 96.8. Graph 0 then gets a 197.6 by 200 rect at the origin.
    /// </summary>
    public void UpdateContents(Vector2 size)
    {
        float rowHeight = (size.y - (NumRow - 1) * Spacing.y) / NumRow;
        float colWidth = (size.x - (5 - 1) * Spacing.x) / 5;

        Rect r = new Rect(0, 0, colWidth * FirstNumCols + Spacing.x * (FirstNumCols - 1), rowHeight * FirstNumRows + Spacing.y * (FirstNumRows - 1));
        UIFactory.SetPositionInFixedParent(GraphList[0].gameObject, r);
        GraphList[0].UpdateContents(r);

        for (int i = 1; i < GraphList.Count; i++)
        {
            // Graphs 1–3 take row 1 in columns 2–4, and graphs 4–6 take row 0. With the example
            // sizes, graph 1 sits at x = 2 × 100.8 = 201.6 and y = 102. The grid has cells for
            // graph 0 plus six more.
            int row = NumRow - ((i - 1) / NumCol) - 1;
            int col = ((i - 1) % NumCol) + FirstNumCols;
            Rect rect = new Rect(col * (colWidth + Spacing.x), row * (rowHeight + Spacing.y), colWidth, rowHeight);
            UIFactory.SetPositionInFixedParent(GraphList[i].gameObject, rect);
            GraphList[i].UpdateContents(rect);
        }
    }
}
