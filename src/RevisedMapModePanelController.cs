/*
 * Builds a compact grid of icon buttons, one for each map mode the game offers, and keeps exactly
 * one highlighted as the active mode. InitializeRevisedMapModePanelController sizes the panel from
 * the mode count, creates and positions the buttons with tooltips and icons, and selects the first
 * mode. Button clicks and SwitchToDefaultMapMode both go through SwitchToMapMode, which moves the
 * highlight, sets the map manager's mode and redraws the map. The MapModeMarker list pairs each
 * mode with its button, so a clicked button can be traced back to its mode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Map;
using Telmetra.StarDynasties.Engine.UI;

internal class RevisedMapModePanelController : ExtendedBehaviour
{
    private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(RevisedMapModePanelController));

    /// <summary>
    /// Four 23.5-high icons plus three 2-pixel gaps add up to exactly the 100 Height.
    /// </summary>
    private const float Height = 100;
    private const int NumRows = 4;
    private static readonly Vector2 IconSize = new Vector2(23.5f, 23.5f);
    private const float Spacing = 2;

    private GameManager GameManager;
    private MapModeMarker CurrentlySelectedMarker;
    private TooltipController TooltipController;

    List<MapModeMarker> MapModeMarkerList = new List<MapModeMarker>();

    public Vector2 Size { get; private set; }

    private void Awake()
    {
        // The name keeps the "(Uninitialized)" suffix until the initializer has finished.
        name = "Map Mode Panel (Uninitialized)";

        TooltipController = gameObject.AddComponent<TooltipController>();
    }

    public void InitializeRevisedMapModePanelController(GameManager gameManager)
    {
        GameManager = gameManager;

        TooltipController.InitializeTooltipController(GameManager);

        List<MapModeView> mapModes = GameManager.Game.MapModes.ToList();
        // Ceiling division of the mode count by the row count. For example, 10 modes give 2 + 1 =
        // 3 columns and a width of 3 × 23.5 + 2 × 2 = 74.5.
        int numColumns = (mapModes.Count / NumRows) + (mapModes.Count % NumRows == 0 ? 0 : 1);
        Size = new Vector2(numColumns * IconSize.x + (numColumns - 1) * Spacing, Height);
        UIFactory.SetSize(gameObject, Size);

        for (int i = 0; i < mapModes.Count; i++)
        {
            // Modes fill one column before moving to the next, and row 0 gets the largest y. For
            // example, i = 5 lands in column 1, row 1, at y = 2 × 25.5 = 51.
            int row = i % NumRows;
            int col = i / NumRows;

            MapModeMarkerList.Add(new MapModeMarker());
            MapModeMarkerList[i].MapMode = mapModes[i];

            IconStyledButtonController button = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
            UIFactory.SetPositionInFixedParent(button.gameObject, new Rect(col * (IconSize.x + Spacing), ((NumRows - row - 1) * (IconSize.y + Spacing)), IconSize.x, IconSize.y));
            TooltipController.SetTooltipText(button.gameObject, mapModes[i].Icon.SubText);
            button.Icon.sprite = MainManager.ResourceManager.GetImage(mapModes[i].Icon.Image.ID);
            button.Clicked += MapModeButton_Clicked;
            MapModeMarkerList[i].Button = button;
        }

        //Select default MapMode
        CurrentlySelectedMarker = MapModeMarkerList[0];
        // The first mode is the default, so at least one map mode must exist. Its button gets the
        // highlight colour directly because there is no previous selection to clear.
        GameManager.MapManager.MapMode = mapModes[0];
        CurrentlySelectedMarker.Button.BackColor = ColorLibrary.UIHighlightedDarker.ToColor().SetAlpha(0.5f);

        name = "Map Mode Panel";
    }

    public void SwitchToDefaultMapMode()
    {
        SwitchToMapMode(MapModeMarkerList[0]);
    }

    /// <summary>
    /// Clicks act only while Game.IsStatic is true. The sender is matched back to its marker by
    /// button reference, and every accepted click bumps the tutorial counter.
    /// </summary>
    private void MapModeButton_Clicked(object sender, PointerEventData eventData)
    {
        if (GameManager.Game.IsStatic)
        {
            IconStyledButtonController button = (IconStyledButtonController)sender;
            MapModeMarker marker = MapModeMarkerList.First(m => m.Button == button);
            SwitchToMapMode(marker);
            GameManager.Game.TutorialStateManager.Increment(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialCounter.MapModeButton);
        }
    }

    /// <summary>
    /// Relies on the initializer having set CurrentlySelectedMarker. The previous button is reset
    /// to translucent black before the new one is highlighted, so only one button looks selected,
    /// and the map is then redrawn in the new mode.
    /// </summary>
    private void SwitchToMapMode(MapModeMarker marker)
    {
        Log.Info("Switching to map mode - " + marker.MapMode.Icon.Text + " (was " + CurrentlySelectedMarker.MapMode.Icon.Text + ")");
        CurrentlySelectedMarker.Button.BackColor = new Color(0, 0, 0, 0.5f);
        CurrentlySelectedMarker = marker;
        CurrentlySelectedMarker.Button.BackColor = ColorLibrary.UIHighlightedDarker.ToColor().SetAlpha(0.5f);
        GameManager.MapManager.MapMode = CurrentlySelectedMarker.MapMode;
        GameManager.MapManager.UpdateMap();
    }

    /// <summary>
    /// Pairs one map mode with the button that selects it.
    /// </summary>
    class MapModeMarker
    {
        public MapModeView MapMode;
        public IconStyledButtonController Button;
    }
}
