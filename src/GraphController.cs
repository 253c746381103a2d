/*
 * Draws a line chart of one progress statistic's history under a title, using Vectrosity lines on
 * their own canvas. InitializeGraphController uses Map to pick the title, tooltip, colour and
 * starting vertical bounds for the stat. UpdateContents(Rect) lays out the title and the draw
 * area, then redraws. UpdateContents reads the draw area's world corners, draws five grey
 * horizontal guide lines and plots the stats scaled into that box. OnDisable hides the lines and
 * OnDestroy destroys them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Diagnostics;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using System;
using Vectrosity;

internal class GraphController : GalaxyUpdateLinkedBehaviour
{

    #region Constants
    private const float TitleHeight = 24;
    private const int GraphCanvasSortOrder = 32;
    private const int NumMarker = 5;
    #endregion

    #region Private Fields
    private TextRenderer TitleRenderer;
    private GameObject DrawArea;

    private ProgressStatType StatType;
    private LazyText Title;
    private LazyText Tooltip;
    private float MinY;
    private float MaxY;
    private Color Color;
    private VectorLine GraphLine;
    List<VectorLine> MarkerList = new List<VectorLine>();
    #endregion Private Fields

    #region Constructors
    /// <summary>
    /// Maps a statType to title and bounds
    /// </summary>
    private static void Map(ProgressStatType statType, out LazyText title, out LazyText tooltip, out float minY, out float maxY, out Color color)
    {
        title = LazyText.Get(null, null, null, null, null, null, null, null, null);
        tooltip = LazyText.Get(null, null, null, null, null, null, null, null, null);
        minY = maxY = 0;
        color = Color.white;

        // A stat type without a case keeps an empty title and tooltip, white colour and bounds of
        // 0 to 0.
        switch (statType)
        {
            case ProgressStatType.Score:
                title.Append(Parameters.GetString("Graphs.Score.Label"));
                tooltip.Append(Parameters.GetString("Graphs.Score.Tooltip"));
                minY = 0;
                maxY = 2000;

                color = ColorLibrary.Positive.ToColor();
                break;

            case ProgressStatType.TotalPower:
                title.Append(Parameters.GetString("Graphs.Power.Label"));
                tooltip.Append(Parameters.GetString("Graphs.Power.Tooltip"));
                minY = 0;
                maxY = 1000;

                color = ColorLibrary.Negative.ToColor();
                break;

            case ProgressStatType.Bloodline:
                title.Append(Parameters.GetString("Graphs.Bloodline.Label"));
                tooltip.Append(Parameters.GetString("Graphs.Bloodline.Tooltip"));
                minY = 0;
                maxY = 200;

                color = ColorLibrary.Red3.ToColor();
                break;

            case ProgressStatType.IncomePerTurn:
                title.Append(Parameters.GetString("Graphs.Income.Label"));
                tooltip.Append(Parameters.GetString("Graphs.Income.Tooltip"));
                minY = 0;
                maxY = 25;

                color = ColorLibrary.Yellow.ToColor();
                break;

            case ProgressStatType.Stability:
                title.Append(Parameters.GetString("Graphs.Stability.Label"));
                tooltip.Append(Parameters.GetString("Graphs.Stability.Tooltip"));
                minY = -50;
                maxY = 50;

                color = ColorLibrary.Yellow2.ToColor();
                break;

            case ProgressStatType.Territory:
                title.Append(Parameters.GetString("Graphs.Territory.Label"));
                tooltip.Append(Parameters.GetString("Graphs.Territory.Tooltip"));
                minY = 0;
                maxY = 50;

                color = ColorLibrary.Purple.ToColor();
                break;

            case ProgressStatType.Happiness:
                title.Append(Parameters.GetString("Graphs.Happiness.Label"));
                tooltip.Append(Parameters.GetString("Graphs.Happiness.Tooltip"));
                minY = -100;
                maxY = 100;

                color = ColorLibrary.Positive.ToColor();
                break;
        }
    }
    #endregion

    #region Unity Overrides
    private void Awake()
    {
        gameObject.AddComponent<UnityEngine.UI.Image>().SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());

        TitleRenderer = TextRenderer.CreateWithinContainer(gameObject);
        DrawArea = UIFactory.CreateEmpty(gameObject);
        // Guide lines are one unit wide against two for the graph line; their points are refilled
        // on every redraw.
        for (int i = 0; i < NumMarker; i++)
        {
            MarkerList.Add(new VectorLine("Marker", new List<Vector2>(), 1));
            MarkerList[i].color = new Color(0.25f, 0.25f, 0.25f, 1f);

        }

        GraphLine = new VectorLine("Graph", new List<Vector2>(), 2);
        GraphLine.lineType = LineType.Continuous;
    }

    private void OnDisable()
    {
        // Deactivates every guide line and the graph line so they stop drawing while the panel is
        // disabled; UpdateContents turns them back on.
        for (int i = 0; i < MarkerList.Count; i++)
        {
            MarkerList[i].active = false;
        }

        GraphLine.active = false;
    }

    protected override void OnDestroy()
    {

        base.OnDestroy();

        Title.Dispose();
        Tooltip.Dispose();
        VectorLine.Destroy(MarkerList);
        VectorLine.Destroy(ref GraphLine);
    }
    #endregion

    #region Initialization
    public void InitializeGraphController(
        GameManager gameManager,
        ProgressStatType statType)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

        StatType = statType;
        // Map writes straight into the fields, so the title, tooltip, bounds and colour are fixed
        // here for the life of the graph.
        Map(statType, out Title, out Tooltip, out MinY, out MaxY, out Color);

        TitleRenderer.InitializeTextRenderer(
            GameManager,
            TextType.Header,
            TextAlignmentOptions.Center,
            Title,
            TextLinkMode.TooltipOnly,
            null,
            Tooltip,
            true);

        GraphLine.color = Color;
    }
    #endregion

    #region Contents
    public override void UpdateContents()
    {
        base.UpdateContents();
        // Layout and drawing use world corners, so nothing is redrawn while the panel is inactive
        // in the hierarchy.
        if (gameObject.activeInHierarchy == true)
        {
            Vector3[] corners = new Vector3[4];
            DrawArea.GetComponent<RectTransform>().GetWorldCorners(corners);
            Vector2 a = corners[0];
            Vector2 b = corners[2];
            float xLength = b.x - a.x;
            float yLength = b.y - a.y;
            VectorLine.canvas.sortingOrder = GraphCanvasSortOrder;

            // The five guides split the height into six equal bands; for a 300 unit high area they
            // sit at 50, 100, 150, 200 and 250 above the bottom.
            for (int i = 1; i < NumMarker + 1; i++)
            {
                VectorLine markerLine = MarkerList[i - 1];
                markerLine.active = true;
                markerLine.points2.Clear();
                markerLine.points2.Add(new Vector2(a.x, a.y + (i * (yLength / 6))));
                markerLine.points2.Add(new Vector2(a.x + xLength, a.y + (i * (yLength / 6))));
                markerLine.Draw();
            }

            // Grab Stats 
            using (PooledList<float> stats = GameManager.Game.GalaxyView.GetStats(StatType))
            {
                // Two points are needed because the horizontal step divides by Count - 1; with
                // fewer, the previous graph line is left as drawn.
                if (stats.Count >= 2)
                {
                    float step = (b.x - a.x) / (stats.Count - 1);

                    // The bounds only widen, and they are stored in the fields, so later redraws
                    // keep the widened range. For example, one Income value of 40 raises MaxY from
                    // 25 to 40 for every update after it.
                    for (int i = 0; i < stats.Count; i++)
                    {
                        MinY = Math.Min(MinY, stats[i]);
                        MaxY = Math.Max(MaxY, stats[i]);
                    }

                    // For the Stability range of -50 to 50 in a 200 unit high area, yMultiplier is
                    // 2 and yOffset is 100, so a value of 0 lands halfway up and -50 lands on the
                    // bottom edge.
                    float yMultiplier = (b.y - a.y) / (MaxY - MinY);
                    float yOffset = yMultiplier * -MinY;
                    GraphLine.points2.Clear();
                    for (int i = 0; i < stats.Count; i++)
                    {
                        GraphLine.points2.Add(new Vector2((i * step + a.x), (stats[i] * yMultiplier + yOffset + a.y)));
                    }

                    GraphLine.active = true;
                    GraphLine.Draw();
                }
            }
        }
    }

    /// <summary>
    /// For a 300 by 200 rect, the draw area is 300 by 176 at the origin and the title strip takes
    /// the top 24 units from y 176.
    /// </summary>
    public void UpdateContents(Rect rect)
    {
        Rect drawAreaRect = new Rect(0, 0, rect.width, rect.height - TitleHeight);
        UIFactory.SetPositionInFixedParent(DrawArea, drawAreaRect);

        Rect titleRect = new Rect(0, drawAreaRect.yMax, rect.width, TitleHeight);
        UIFactory.SetPositionInFixedParent(TitleRenderer.ContainerObject, titleRect);

        // Layout can run before InitializeGraphController, and in that case it only positions the
        // children without drawing.
        if (GameManager != null)
        {
            UpdateContents();
        }
    }
    #endregion Content
}
