/*
 * Keeps a screen-space overlay for one star on the galaxy map: the name label over a background
 * panel, a row of clickable symbol icons and an optional line of text from the current map mode,
 * and a badge counting unseen notifications. UpdateContents rebuilds what is shown from the star
 * system view and the map mode. Update runs every frame to fade the overlay by camera distance,
 * follow the star's screen position and resize the panel around whatever is shown. Awake builds
 * the text renderer and badge, and InitializeStarDecoratorController must run before any frame
 * uses the star, map manager or symbol list. Pointer handlers on the symbols and badge show
 * tooltips, forward clicks and open a shared notification panel whose clear requests come back
 * here.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine;

internal class StarDecoratorController : MapUpdateLinkedBehaviour
{
    [Header("References")]
    [Tooltip("Reference to the game object containing the text component for the star name")]
    public GameObject StarNameLabelGameObject;

    [Tooltip("Reference to the game object containing the background panel of the star decorator")]
    public GameObject BackgroundPanelGameObject;

    [Tooltip("Reference to the game object that will be populated with the symbol collection for this star")]
    public GameObject SymbolCollectionGameObject;

    [Tooltip("Reference to the prefab that will be instantiated for each symbol for this star")]
    public GameObject SymbolPrefab;

    [Header("Parameters")]
    [Tooltip("Distance from camera when the decorator for non-colonized stars will start to fade in")]
    public float FadeInDistanceNonColonized;

    [Tooltip("Distance from camera when the decorator for colonized stars will start to fade in")]
    public float FadeInDistanceColonized;

    [Tooltip("The distance over which the label will fade in/out")]
    public float FadeInOutOverDistance;

    [Tooltip("Number of pixels by which the label of a star will be offset from the base of the star")]
    public float StarLabelOffsetInPixels;

    [Tooltip("Label font size for non-colonized stars")]
    public float EmptyStarLabelFontSize;

    [Tooltip("Label font size for colonized stars")]
    public float ColonizedStarLabelFontSize;

    [Tooltip("Flag size for colonized stars")]
    public float ColonizedFlagSize;

    [Tooltip("Label font size for stars that are the capital systems of their faction (or independent systems)")]
    public float CapitalStarLabelFontSize;

    [Tooltip("Flag size for stars that are the capital systems of their faction (or independent systems)")]
    public float CapitalFlagSize;

    [Tooltip("The number of pixels by which the background panel will be larger than the label in every direction")]
    public float BackgroundPanelPaddingPixels;

    private bool IsInitialized;

    private MapManager MapManager;
    private StarController StarController;
    /// <summary>
    /// Rebuilt by UpdateContents only while the star is shown and null until then; Update reads it
    /// unguarded, which holds because an inactive game object receives no Update calls.
    /// </summary>
    private List<Symbol> SymbolList;
    /// <summary>
    /// Pool of symbol game objects indexed by slot; entries are created on demand, reused and
    /// deactivated but never removed, so it can be longer than SymbolList.
    /// </summary>
    private List<GameObject> SymbolGOList = new List<GameObject>();

    /// <summary>
    /// Text the map mode gave for this star; when non-empty, Update keeps the overlay fully opaque
    /// and grows the panel to fit it.
    /// </summary>
    private LazyText MapModeText;
    
    private StarSystemView StarSystem;
    /// <summary>
    /// Cached by UpdateContents so the per-frame fade can pick between the colonized and
    /// non-colonized distances without querying the view.
    /// </summary>
    private bool StarSystemIsColonized;

    /// <summary>
    /// Fetched on every access; this is the group Update fades, separate from the badge's own
    /// group.
    /// </summary>
    private CanvasGroup CanvasGroup
    {
        get { return gameObject.GetComponent<CanvasGroup>(); }
    }

    private TextMeshProUGUI TextMesh
    {
        get { return StarNameLabelGameObject.GetComponent<TextMeshProUGUI>(); }
    }

    /// <summary>
    /// Runs before initialization, so the renderer and badge exist before
    /// InitializeStarDecoratorController configures them. The map-mode text starts hidden at 150 by
    /// 48, and its group does not block raycasts, so it never catches pointer events meant for the
    /// map.
    /// </summary>
    private void Awake()
    {
        MapModeTextRenderer = UIFactory.CreateWithComponent<TextRenderer>(gameObject);
        MapModeTextRenderer.gameObject.SetActive(false);
        UIFactory.SetSize(MapModeTextRenderer.gameObject, new Vector2(150, 48));
        var canvasGroup = MapModeTextRenderer.gameObject.AddComponent<CanvasGroup>();
        canvasGroup.blocksRaycasts = false;

        // Badge showing the notification count; hovering it opens the notification panel through
        // StarDecoratorController_PointerEntered.
        ContextContainer = UIFactory.CreateWithComponent<Image>("Notifications Image", gameObject);
        ContextContainer.SetConcise(ColorLibrary.TextHighlighted.ToColor(), MainManager.ResourceManager.GetImage("icon_mapnotification"));
        ContextContainer.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += StarDecoratorController_PointerEntered;

        ContextRenderer = TextRenderer.CreateWithinContainer(ContextContainer.gameObject, null);
        UIFactory.SetCustomStretch(ContextRenderer.ContainerObject, 0f, 0f, 1, 1);
        // With ignoreParentGroups the badge fades and catches pointer events on its own, so fading
        // the label by distance does not hide or disable the badge.
        ContextCanvasGroup = ContextContainer.gameObject.AddComponent<CanvasGroup>();
        ContextCanvasGroup.blocksRaycasts = true;
        ContextCanvasGroup.ignoreParentGroups = true;
        ContextCanvasGroup.alpha = 1f;
    }


    /// <summary>
    /// Binds this decorator to its star and managers and fills it once through UpdateContents,
    /// which must come last because it reads every field set above.
    /// </summary>
    public void InitializeStarDecoratorController(GameManager gameManager, MapManager mapManager, StarSystemView starSystem, StarController starController)
    {
        InitializeMapUpdateLinkedBehaviour(gameManager, true);
        IsInitialized = true;
        this.MapManager = mapManager;

        StarSystem = starSystem;
        this.StarController = starController;

        StarNameLabelGameObject.name = StarSystem.GetName() + " Label";

        TextMesh.text = StarSystem.GetName();

        // Uses the inherited GameManager property rather than the parameter, so it comes after the
        // base initialization call.
        MapModeTextRenderer.InitializeTextRenderer(GameManager, TextType.MapMode);

        // This fixed text is replaced by the real count when UpdateContents finds unseen
        // notifications.
        ContextRenderer.InitializeTextRenderer(gameManager, TextType.MapNotification, alignment: TextAlignmentOptions.Top, 
            text: LazyText.Get("99"), linkMode: TextLinkMode.Inactive, color: Color.black, isHoverSensitive: false);
        UpdateContents();
    }

    private TextRenderer MapModeTextRenderer;

    private Image ContextContainer;
    private TextRenderer ContextRenderer;
    private CanvasGroup ContextCanvasGroup;
    /// <summary>
    /// Updates the badge counts: this star's updates not yet seen by the player and allowed on the
    /// map. The same list instance is handed to the shared notification panel and pruned by the
    /// clear handlers.
    /// </summary>
    private List<VisibleUpdate> NotificationUpdateList = new List<VisibleUpdate>();

    /// <summary>
    /// Runs each frame: fades the overlay, places it under the star, sizes the background panel and
    /// places the badge.
    /// </summary>
    private void Update()
    {

        bool mapModeTextIsActive = !MapModeText.IsEmpty;

        // Map-mode text keeps the overlay fully visible at any zoom; raycast blocking is then left
        // as it was.
        if (mapModeTextIsActive)
        {
            CanvasGroup.alpha = 1f;
        }
        else
        {
            if (!StarSystemIsColonized)
            {
                // Camera z is mapped onto alpha 0 to 1 across a band from
                // -|FadeInDistanceNonColonized| to that plus |FadeInOutOverDistance|; with 1000
                // and 100 the band runs from -1000 to -900. Math.Abs makes the sign of the
                // inspector values irrelevant.
                CanvasGroup.alpha = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z, -1f * Math.Abs(FadeInDistanceNonColonized),
                -1f * Math.Abs(FadeInDistanceNonColonized) + Math.Abs(FadeInOutOverDistance), 0f, 1f);
            }
            else
            {
                // Same band shape, but starting at the colonized distance.
                CanvasGroup.alpha = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z, -1f * Math.Abs(FadeInDistanceColonized),
                -1f * Math.Abs(FadeInDistanceColonized) + Math.Abs(FadeInOutOverDistance), 0f, 1f);
            }

            // A fully faded overlay stops blocking raycasts, so clicks pass through to the map.
            if (CanvasGroup.alpha == 0)
            {
                CanvasGroup.blocksRaycasts = false;
            }
            else
            {
                CanvasGroup.blocksRaycasts = true;
            }
        }

        // The badge fades over its own fixed band of camera z from -1200 to -1150, independent of
        // the label's fade settings.
        ContextCanvasGroup.alpha = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z,
            -1200f, -1150,  0f, 1f);

        if (ContextCanvasGroup.alpha == 0)
        {
            ContextCanvasGroup.blocksRaycasts = false;
        }
        else
        {
            ContextCanvasGroup.blocksRaycasts = true;
        }
        

        // Projects the bottom of the star (its position moved down by the star radius) to screen,
        // divides by the UI scale to get canvas units, then shifts the overlay down by half the
        // label height plus StarLabelOffsetInPixels.
        transform.AsRectTransform().anchoredPosition = RectTransformUtility.WorldToScreenPoint(MapManager.Camera,
            StarSystem.GetPosition() + new Vector3(0, -StarController.Radius, 0)) / MainManager.UIScaleManager.ScaleMultiplier
            - new Vector2(0, StarNameLabelGameObject.transform.AsRectTransform().rect.height / 2f + StarLabelOffsetInPixels);

        // extents.x is half the rendered text width, so padding is added on each side: extents 40
        // and padding 5 give 90.
        float width = (TextMesh.bounds.extents.x + BackgroundPanelPaddingPixels) * 2;
        float height = StarNameLabelGameObject.transform.AsRectTransform().rect.height;

        // The symbol row may be wider than the name (three symbols 24 wide need 72), and its
        // height is stacked under the label.
        if (SymbolList.Count > 0)
        {
            width = Math.Max(width, SymbolList.Count * SymbolPrefab.transform.AsRectTransform().rect.width);
            height += SymbolCollectionGameObject.transform.AsRectTransform().rect.height;
        }

        // Map-mode text adds its full height plus 12 units of spacing and can widen the panel the
        // same way the name does.
        if (mapModeTextIsActive)
        {
            width = Math.Max(width, (MapModeTextRenderer.bounds.extents.x + BackgroundPanelPaddingPixels) * 2);
            height += MapModeTextRenderer.bounds.extents.y * 2 + 12f;
        }

        BackgroundPanelGameObject.transform.AsRectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        BackgroundPanelGameObject.transform.AsRectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        // Screen point at the star's left edge, in canvas units, from which the badge is offset.
        var contextBlobPosition = RectTransformUtility.WorldToScreenPoint(MapManager.Camera,
            StarSystem.GetPosition() + new Vector3(-StarController.Radius, 0, 0)) / MainManager.UIScaleManager.ScaleMultiplier;
        
        // The badge is a 20 by 20 rect placed relative to the overlay's own anchored position, so
        // it follows the star as the overlay moves.
        ContextContainer.gameObject.SetPositionInFixedParent(new Rect(transform.AsRectTransform().anchoredPosition.x - contextBlobPosition.x + StarLabelOffsetInPixels * 2f,
            StarNameLabelGameObject.transform.AsRectTransform().rect.height / 2f + StarLabelOffsetInPixels + contextBlobPosition.y - transform.AsRectTransform().anchoredPosition.y - 12, 20, 20));

        
    }

    /// <summary>
    /// Recomputes everything that depends on game state: visibility, label style, symbols, map-mode
    /// text and notifications. A hidden star only deactivates the game object and hides the panel,
    /// leaving symbols and notifications as they were.
    /// </summary>
    public override void UpdateContents()
    {
        StarSystemIsColonized = StarSystem.IsColonized;

        // ShowNonVisible also shows stars the player cannot currently see; deactivating the game
        // object also stops Update for this decorator.
        var shouldBeActive = (StarSystem.IsVisible || MapManager.ShowNonVisible);
        gameObject.SetActive(shouldBeActive);
        if (shouldBeActive)
        {
            BackgroundPanelGameObject.SetActive(true);
            TextMesh.alignment = TextAlignmentOptions.Center;

            // Capital styling takes precedence over colonized; the label uses the faction's
            // primary flag color, brightened.
            if (StarSystem.IsCapitalSystem && StarSystem.Faction.IsVisible)
            {
                TextMesh.fontSize = CapitalStarLabelFontSize;
                TextMesh.color = StarSystem.Faction.Flag.GetPrimaryColor(1.0f).Brighten(.5f);
            }
            else if (StarSystem.IsColonized)
            {
                TextMesh.fontSize = ColonizedStarLabelFontSize;

                // A colonized star with no visible faction gets mid gray.
                TextMesh.color = StarSystem.Faction != null && StarSystem.Faction.IsVisible ?
                    StarSystem.Faction.Flag.GetPrimaryColor(1.0f).Brighten(.5f) :
                    new Color(0.5f, 0.5f, 0.5f);
            }
            else
            {
                TextMesh.fontSize = EmptyStarLabelFontSize;

                // An uncolonized star still takes the color of FactionEvenIfEmpty when that
                // faction is visible, otherwise white.
                TextMesh.color = StarSystem.FactionEvenIfEmpty != null && StarSystem.FactionEvenIfEmpty.IsVisible ?
                    StarSystem.FactionEvenIfEmpty.Flag.GetPrimaryColor(1.0f).Brighten(.5f) :
                    Color.white;
            }

            // Symbols come from the active map mode for this star as seen by
            // EntityViewManager.LeftEntity. A new list is built on each call, and the pointer
            // handlers read it by index.
            SymbolList = new List<Symbol>();
            foreach (var icon in GameManager.MapManager.MapMode.GetIcons(StarSystem, GameManager.EntityViewManager.LeftEntity))
            {
                SymbolList.Add(
                    new Symbol(
                        MainManager.ResourceManager.GetImage(icon.Image.ID),
                        icon.Text,
                        icon.Image.Color.ToColor(),
                        icon.SubText,
                        icon.ContextObject));
            }
            

            // Slot i reuses pooled object i when one exists, otherwise it creates and registers a
            // new one.
            for (int i = 0; i < SymbolList.Count; i++)
            {
                GameObject symbolGO;
                
                if (SymbolGOList.Count <= i)
                {
                    // Event handlers are attached only here, when the object is created. They look
                    // up the symbol by position in SymbolGOList at event time, so a reused object
                    // reports whatever symbol currently occupies its slot.
                    symbolGO = Instantiate(SymbolPrefab);
                    symbolGO.transform.SetParent(SymbolCollectionGameObject.transform);
                    symbolGO.transform.localScale = new Vector3(1, 1, 1);
                    var tcontroller = symbolGO.AddComponent<TooltipController>();
                    tcontroller.InitializeTooltipController(GameManager);

                    symbolGO.AddComponent<PointerEnterHandler>().PointerEntered += (o, e) => PointerEntered((GameObject)o);
                    symbolGO.AddComponent<PointerClickHandler>().PointerClicked += (o, e) => Clicked((GameObject)o, e);
                    symbolGO.AddComponent<PointerExitHandler>().PointerExited += (o, e) => tcontroller.Hide();
                    SymbolGOList.Add(symbolGO);
                }
                else
                {
                    symbolGO = SymbolGOList[i];
                    symbolGO.SetActive(true);
                }

                symbolGO.name = SymbolList[i].GameObjectName;

                symbolGO.GetComponent<Image>().sprite = SymbolList[i].Sprite;
                symbolGO.GetComponent<Image>().color = SymbolList[i].Color;

                // Centers the row on the overlay with x = (i - n/2 + 0.5) * width, so three
                // symbols 24 wide sit at -24, 0 and 24; y puts the row just below the label.
                symbolGO.transform.AsRectTransform().anchoredPosition =
                    new Vector2((i - SymbolList.Count / 2f + 0.5f) * symbolGO.transform.AsRectTransform().rect.width,
                    -symbolGO.transform.AsRectTransform().rect.height / 2f - StarNameLabelGameObject.transform.AsRectTransform().rect.height / 2f);
            }

            // Surplus pooled objects are hidden rather than destroyed, so they can be reused when
            // the count grows again.
            for (int i = SymbolList.Count; i < SymbolGOList.Count; i++)
            {
                SymbolGOList[i].SetActive(false);
            }


            MapModeText = MapManager.MapMode.GetText(StarSystem, GameManager.EntityViewManager.LeftEntity);
            
            if (MapModeText.IsEmpty)
            {
                MapModeTextRenderer.gameObject.SetActive(false);
            }
            else
            {
                // The text sits lower when a symbol row occupies the space under the label.
                if (SymbolList.Count > 0)
                {
                    MapModeTextRenderer.gameObject.SetPositionFromTopMiddle(0, -40);
                }
                else
                {
                    MapModeTextRenderer.gameObject.SetPositionFromTopMiddle(0, -16);
                }
                MapModeTextRenderer.gameObject.SetActive(true);

                MapModeTextRenderer.SetText(MapModeText);

            }

            // Create galaxy notification icon and Count.            
            if (StarSystem.IsColonized)
            {
                // Both thresholds start one below UpdateHistoryView.MajorAtImportance; a
                // galaxy-wide importance modifier of exactly 1 or -1 lowers only the major
                // threshold by one more.
                int majorAt = UpdateHistoryView.MajorAtImportance - 1;
                int newsAt = UpdateHistoryView.MajorAtImportance - 1;

                int importanceModifier = GameManager.Game.GalaxyView.OverallImportanceModifier;

                if (importanceModifier == 1 || importanceModifier == -1)
                    majorAt--;

                // Fills GeneralEventsView.UpdateList with this star's updates up to the current
                // tick, which the loop below filters.
                GameManager.Game.GeneralEventsView.UpdateByContext(StarSystem, majorAt, newsAt, new WorldTime(GameManager.Game.GalaxyView.CurrentTime.Tick, 0));
                if (GameManager.Game.GeneralEventsView.UpdateList.Count == 0)
                {
                    ContextContainer.gameObject.SetActive(false);
                }
                else
                {
                    NotificationUpdateList.Clear();
                    // Keeps only updates the player has not already seen in real time and that
                    // this star allows as map notifications; the badge shows how many remain.
                    for (int i = 0; i < GameManager.Game.GeneralEventsView.UpdateList.Count; i++)
                    {
                        if (!GameManager.UpdatePanelsManager.WasSeenByPlayerInRealTime(GameManager.Game.GeneralEventsView.UpdateList[i])
                            && StarSystem.CanShowMapNotification(GameManager.Game.GeneralEventsView.UpdateList[i]))
                        {
                            NotificationUpdateList.Add(GameManager.Game.GeneralEventsView.UpdateList[i]);
                        }
                    }
                    if (NotificationUpdateList.Count == 0)
                    {
                        ContextContainer.gameObject.SetActive(false);
                    }
                    else
                    {
                        ContextContainer.gameObject.SetActive(true);
                        ContextRenderer.SetText(LazyText.Get(NotificationUpdateList.Count.ToString()));
                    }
                }
            }
            else
            {
                ContextContainer.gameObject.SetActive(false);
            }

                
        }
        else
        {
            BackgroundPanelGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the slot index of the clicked object and forwards that symbol's context object to the
    /// entity view manager. The count check skips pooled objects beyond the current symbol count,
    /// and the loop stops at the first match.
    /// </summary>
    private void Clicked(GameObject symbolGO, PointerEventData e)
    {
        for (int i = 0; i < SymbolGOList.Count; i++)
        {
            if (SymbolGOList[i] == symbolGO)
            {
                if (SymbolList.Count > i)
                {
                    GameManager.EntityViewManager.HandleClick(SymbolList[i].ContextObject, e);

                }
                break;
            }
        }
    }

    /// <summary>
    /// Shows the slot's tooltip only when the symbol has non-empty tooltip text; the exit handler
    /// attached at creation hides it.
    /// </summary>
    private void PointerEntered(GameObject symbolGO)
    {
        
        for (int i = 0; i < SymbolGOList.Count; i++)
        {
            if (SymbolGOList[i] == symbolGO && SymbolList.Count > i
                && SymbolList[i].TooltipText != null && !SymbolList[i].TooltipText.IsEmpty)
            {
                var tcontroller = symbolGO.GetComponent<TooltipController>();
                tcontroller.Show(SymbolList[i].TooltipText, false);
            }
        }
    }

    /// <summary>
    /// Hovering the badge opens the notification panel, but only while Game.IsStatic holds. Each
    /// hover creates a new panel, stores it in MapManager.SharedNotificationPanelController and
    /// routes its clear requests to this decorator's handlers.
    /// </summary>
    private void StarDecoratorController_PointerEntered(object sender, PointerEventData eventData)
    {
        if (GameManager.Game.IsStatic)
        {

            MapManager.SharedNotificationPanelController = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.MainUICanvas);
            MapManager.SharedNotificationPanelController.ClearUpdateRequested += SharedNotificationPanelController_ClearUpdateRequested;
            MapManager.SharedNotificationPanelController.ClearListRequested += SharedNotificationPanelController_ClearListRequested;
            MapManager.SharedNotificationPanelController.ClearMapRequested += SharedNotificationPanelController_ClearMapRequested;
            // The panel receives this decorator's NotificationUpdateList instance, which the clear
            // handlers then modify.
            MapManager.SharedNotificationPanelController.InitializeUpdateContextPanelController(GameManager, NotificationUpdateList, null, Parameters.GetString("MapNotifications.MinorEventsWindow.Title"), false, true);

            var size = MapManager.SharedNotificationPanelController.ActualSize;


            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners[1]
            // is the badge's top-left.
            Vector3[] corners = new Vector3[4];
            ContextContainer.GetComponent<RectTransform>().GetWorldCorners(corners);

            // Places the panel at the badge's top-left in canvas units and clamps it to the
            // screen: x between 0 and screen width minus panel width, y between minus screen
            // height plus panel height and 0, measured down from the top of the canvas.
            var position = new Vector2(Math.Max(0, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - size.x,
                corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 1)),
                Math.Min(0, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1f + size.y,
                -1f * GameManager.MainUICanvas.transform.AsRectTransform().rect.height + corners[1].y / MainManager.UIScaleManager.ScaleMultiplier)));

            MapManager.SharedNotificationPanelController.GetComponent<RectTransform>().anchoredPosition = position;
        }
    }

    /// <summary>
    /// Clears one notification for this star and drops it from the list. Removing the last one
    /// closes the panel and hides the badge; otherwise the panel is refilled and repositioned as in
    /// StarDecoratorController_PointerEntered. The map is refreshed in both cases.
    /// </summary>
    private void SharedNotificationPanelController_ClearUpdateRequested(VisibleUpdate update)
    {
        StarSystem.ClearNotifications(new List<VisibleUpdate>() { update });
        NotificationUpdateList.Remove(update);
        if (NotificationUpdateList.Count == 0)
        {
            Destroy(MapManager.SharedNotificationPanelController.gameObject);
            ContextContainer.gameObject.SetActive(false);

        }
        else
        {
            MapManager.SharedNotificationPanelController.InitializeUpdateContextPanelController(GameManager, NotificationUpdateList, null, Parameters.GetString("MapNotifications.MinorEventsWindow.Title"), false, true);
            var size = MapManager.SharedNotificationPanelController.ActualSize;


            Vector3[] corners = new Vector3[4];
            ContextContainer.GetComponent<RectTransform>().GetWorldCorners(corners);

            var position = new Vector2(Math.Max(0, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - size.x,
                corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 1)),
                Math.Min(0, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1f + size.y,
                -1f * GameManager.MainUICanvas.transform.AsRectTransform().rect.height + corners[1].y / MainManager.UIScaleManager.ScaleMultiplier)));

            MapManager.SharedNotificationPanelController.GetComponent<RectTransform>().anchoredPosition = position;
        }
        GameManager.MapManager.UpdateContents();

    }

    /// <summary>
    /// Closes the panel, clears every notification in this star's list and hides the badge, without
    /// refreshing the map.
    /// </summary>
    private void SharedNotificationPanelController_ClearListRequested()
    {
        Destroy(MapManager.SharedNotificationPanelController.gameObject);
        StarSystem.ClearNotifications(NotificationUpdateList);
        ContextContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the panel and clears map notifications across the whole galaxy, then refreshes the
    /// map.
    /// </summary>
    private void SharedNotificationPanelController_ClearMapRequested()
    {
        Destroy(MapManager.SharedNotificationPanelController.gameObject);
        GameManager.Game.GalaxyView.ClearAllMapNotifications();
        GameManager.MapManager.UpdateContents();
    }

    /// <summary>
    /// Immutable snapshot of one map-mode icon: its sprite, object name, tint, tooltip text and the
    /// object a click is handed to.
    /// </summary>
    private class Symbol
    {
        public readonly Sprite Sprite;
        public readonly string GameObjectName;
        public readonly Color Color;
        public readonly LazyText TooltipText;
        public readonly object ContextObject;

        public Symbol(Sprite sprite, string gameObjectName, Color color, LazyText tooltipText, object contextObject)
        {
            Sprite = sprite;
            GameObjectName = gameObjectName;
            Color = color;
            TooltipText = tooltipText;
            ContextObject = contextObject;
        }
    }
}
