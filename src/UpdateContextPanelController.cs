/*
 * Shows a pop-up panel listing game updates as rows, optionally with their child updates indented
 * beneath each one, and a row for the highlighted update drawn in a stronger colour. The caller
 * creates the component, then calls an initializer that flattens the update tree into row data,
 * sizes the panel and reloads the list view. The list view then calls back through the list-view
 * interface to create pooled row views and bind each one to its row data. The panel fades in,
 * destroys itself when the pointer leaves it or a row is clicked, and raises events for the clear
 * buttons and the row close buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using UnityEngine.EventSystems;

internal class UpdateContextPanelController : ExtendedBehaviour, IListViewController
{
    public const float FadeInTime = 0.2f;
    public const float PanelWidth = 400.0f;
    public const float TitleHeight = 37.0f;
    public const int MaxRows = 10;

    /// <summary>
    /// Each list cell uses the row view's fixed size of 380 by 44, which is narrower than the
    /// 400-wide panel.
    /// </summary>
    private static readonly Vector2 CellSize = new Vector2( UpdateContextPanelController.UpdateRowViewController.Size.x, UpdateContextPanelController.UpdateRowViewController.Size.y );

    public Vector2 ActualSize { get; private set; }

    private RectTransform RectTransform;
    private ListViewController UpdateListView;
    private Image BackImage;
    private CanvasGroup CanvasGroup;
    private WindowController Window;
    private TextStyledButtonController ClearListButton;
    private TextStyledButtonController ClearMapButton;
    private bool DestroyOnEndDrag;
    private GameManager GameManager;
    /// <summary>
    /// Flat, depth-first list of rows filled by the initializer; the list-view callbacks index into
    /// it.
    /// </summary>
    private List<UpdateRowData> RowList;
    /// <summary>
    /// Time the initializer ran; Update measures the fade-in from it.
    /// </summary>
    private float InitializedTime;
    /// <summary>
    /// Passed to each row so that its close button shows only while the panel's clear buttons do.
    /// </summary>
    private bool ShowClearButtons;

    public event Action<VisibleUpdate> ClearUpdateRequested;

    public event Action ClearListRequested;

    public event Action ClearMapRequested;

    void Awake()
    {
        name = "Update Context Panel";

        RectTransform = gameObject.GetAddComponent<RectTransform>();
        // Anchor and pivot at the top-left corner, so the size set later grows the panel right and
        // down from its position.
        RectTransform.anchorMin = new Vector2( 0, 1 );
        RectTransform.anchorMax = new Vector2( 0, 1 );
        RectTransform.pivot = new Vector2( 0, 1 );

        // Set up the windows.
        Window = UIFactory.CreateWithComponent<WindowController>( gameObject );
        UIFactory.SetCustomStretch( Window.gameObject );

        gameObject.AddComponent<PointerExitHandler>().PointerExited += UpdateContextPanelController_PointerExited;

        BackImage = UIFactory.CreateWithComponent<Image>( Window.Content );
        BackImage.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
        UIFactory.SetCustomStretch( BackImage.gameObject );

        UpdateListView = ListViewController.Create( Window.Content );
        UpdateListView.InitializeListViewController( this );

        ClearListButton = UIFactory.CreateWithComponent<TextStyledButtonController>( Window.Content );
        ClearListButton.Text = Parameters.GetString( "MinorEventsWindow.ClearListButton" );
        ClearListButton.Clicked += ClearListButton_Clicked;

        ClearMapButton = UIFactory.CreateWithComponent<TextStyledButtonController>( Window.Content );
        ClearMapButton.Text = Parameters.GetString( "MinorEventsWindow.ClearMapButton" );
        ClearMapButton.Clicked += ClearMapButton_Clicked;

        CanvasGroup = gameObject.AddComponent<CanvasGroup>();
        // Starts fully transparent; Update raises the alpha once the panel is initialized.
        CanvasGroup.alpha = 0;
    }

    public void InitializeUpdateContextPanelController( GameManager gameManager, VisibleUpdateGraph graph, VisibleUpdate highlightedUpdate, string title = "Context", bool showChildUpdates = true, bool showClearButtons = false )
    {
        // The literal default title is swapped for the localized context header.
        if( title == "Context" )
        {
            title = Parameters.GetString( "UpdatePanel.ContextHeader" );
        }

        InitializeUpdateContextPanelController( gameManager, graph.UpdateTreeList, highlightedUpdate, title, showChildUpdates, showClearButtons );
    }

    /// <summary>
    /// Must run after Awake, since it uses the window, buttons and list view made there. It
    /// rebuilds RowList from scratch, so calling it again replaces the previous rows.
    /// </summary>
    public void InitializeUpdateContextPanelController( GameManager gameManager, IList<VisibleUpdate> updateList, VisibleUpdate highlightedUpdate, string title = "Context", bool showChildUpdates = true, bool showClearButtons = false )
    {
        if( title == "Context" )
        {
            title = Parameters.GetString( "UpdatePanel.ContextHeader" );
        }

        GameManager = gameManager;

        InitializedTime = Time.time;

        ShowClearButtons = showClearButtons;

        Window.InitializeWindowController( GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, false, WindowController.HeaderType.Window, true, false );

        Window.Set( title );

        RowList = new List<UpdateRowData>();

        // Each top-level update adds itself and, if asked, all its descendants, in list order.
        for( var i = 0; i < updateList.Count; i++ )
        {
            AddUpdateTree( updateList[i], 0, highlightedUpdate, showChildUpdates );
        }

        // Height is the title plus one cell per row, plus one cell for the button strip, capped at
        // 10 cells. For example, 3 rows with buttons give 37 + 44 × 4 = 213; 15 rows without
        // buttons give 37 + 44 × 10 = 477.
        ActualSize = new Vector2( PanelWidth, TitleHeight + CellSize.y * Math.Min( MaxRows, RowList.Count + ( showClearButtons ? 1 : 0 ) ) );

        RectTransform.sizeDelta = ActualSize;

        // Each clear button takes half the panel width minus a 6-unit inset on each side: 188 wide
        // and 32 high, with the second one starting at x = 206.
        var clearListButtonPositionRect = new Rect( 6, 6, ActualSize.x / 2 - 12, CellSize.y - 12 );
        UIFactory.SetPositionInFixedParent( ClearListButton.gameObject, clearListButtonPositionRect );
        ClearListButton.gameObject.SetActive( showClearButtons );

        var clearMapButtonPositionRect = new Rect( ActualSize.x / 2 + 6, 6, ActualSize.x / 2 - 12, CellSize.y - 12 );
        UIFactory.SetPositionInFixedParent( ClearMapButton.gameObject, clearMapButtonPositionRect );
        ClearMapButton.gameObject.SetActive( showClearButtons );

        // When the buttons show, the list is shifted and shortened by one cell height to leave
        // their strip free. The title height is always subtracted so the list stays clear of the
        // header.
        var updateListViewPositionRect = new Rect( 0, showClearButtons ? CellSize.y : 0, ActualSize.x, ActualSize.y - TitleHeight - ( showClearButtons ? CellSize.y : 0 ) );
        UIFactory.SetPositionInFixedParent( UpdateListView.gameObject, updateListViewPositionRect );

        // Reloading comes last so that the list view reads the finished RowList and size.
        UpdateListView.ReloadData();
    }

    void OnDestroy()
    {
        // Dropping all subscribers keeps listeners from being called or held through a destroyed
        // panel.
        ClearUpdateRequested = null;
        ClearListRequested = null;
        ClearMapRequested = null;
    }

    private void Update()
    {
        // Alpha rises linearly over FadeInTime. For example, 0.1 s after initialization it is 0.5,
        // and from 0.2 s on it stays at 1.
        CanvasGroup.alpha = Mathf.Min( 1, ( Time.time - InitializedTime ) / FadeInTime );

        // The pointer left while a row was being dragged, so the panel waits each frame until no
        // row drags and then destroys itself.
        if( DestroyOnEndDrag && !IsDragging() )
        {
            Destroy( gameObject );
        }
    }

    private void UpdateContextPanelController_PointerExited( object sender, PointerEventData eventData )
    {
        // Removed reliance on eventSystem.IsDragging since it sometimes would
        // return false even though an entity was still being dragged
        if( !IsDragging() )
        {
            Destroy( gameObject );
        }
        else
        {
            DestroyOnEndDrag = true;
        }
    }

    private void ClearListButton_Clicked( object sender, PointerEventData eventData )
    {
        if( ClearListRequested != null )
        {
            ClearListRequested();
        }
    }

    private void ClearMapButton_Clicked( object sender, PointerEventData eventData )
    {
        if( ClearMapRequested != null )
        {
            ClearMapRequested();
        }
    }

    /// <summary>
    /// Asks the list view for the cells currently active and reports whether any row's drag handler
    /// is dragging. Rows scrolled out of view are not checked. The pooled list is returned when the
    /// using block ends.
    /// </summary>
    private bool IsDragging()
    {
        bool dragging = false;

        using( var cells = PooledList<ExtendedBehaviour>.Get( RowList.Count ) )
        {
            UpdateListView.AppendActiveCells( cells );

            for( var i = 0; i < cells.Count; i++ )
            {
                var row = cells[i] as UpdateRowViewController;

                if( row.DragHandler.IsDragging )
                {
                    dragging = true;
                    break;
                }
            }
        }

        return dragging;
    }

    public int GetNumItems()
    {
        return RowList.Count;
    }

    public Vector2 GetCellSize()
    {
        return CellSize;
    }

    /// <summary>
    /// Every cell has the same kind, so one type key serves them all.
    /// </summary>
    public string GetCellType( int index )
    {
        return string.Empty;
    }

    /// <summary>
    /// Row views come from the global object pool and go back to it in DestroyCell, so a reused
    /// view keeps the state of its last row until UpdateCell binds it again.
    /// </summary>
    public ExtendedBehaviour CreateCell( string cellType )
    {
        return MainManager.GlobalObjectPool.Get<UpdateRowViewController>();
    }

    public void UpdateCell( int index, ExtendedBehaviour cell )
    {
        ( cell as UpdateRowViewController ).InitializeUpdateRowView( GameManager, this, RowList[index], index, ShowClearButtons );
    }

    public void DestroyCell( ExtendedBehaviour cell )
    {
        MainManager.GlobalObjectPool.Release( cell as PooledBehaviour );
    }
    /// <summary>
    /// Adds rows in pre-order with the indentation equal to the depth. For example, A with children
    /// B (which has child C) and D yields A0, B1, C2, D1. A row is highlighted when its update
    /// compares equal (==) to highlightedUpdate.
    /// </summary>
    private void AddUpdateTree( VisibleUpdate update, int indentation, VisibleUpdate highlightedUpdate, bool showChildUpdates )
    {
        RowList.Add( new UpdateRowData( update, indentation, ( update == highlightedUpdate ) ) );

        if( showChildUpdates )
        {
            foreach( VisibleUpdate child in update.ChildList )
            {
                AddUpdateTree( child, indentation + 1, highlightedUpdate, showChildUpdates );
            }
        }
    }

    private class UpdateRowData
    {
        public VisibleUpdate Update;
        public int Indentation;
        public bool Highlighted;

        public UpdateRowData( VisibleUpdate update, int indentation, bool highlighted )
        {
            Update = update;
            Indentation = indentation;
            Highlighted = highlighted;
        }
    }

    private class UpdateRowViewController : PooledBehaviour, IPointerClickHandler
    {
        public static readonly Vector2 Size = new Vector2( 380.0f, 44.0f );
        public const float IndentationWidth = 16.0f;
        public const float LeftMargin = 4.0f;
        public const float BottomMargin = 0.0f;
        public const float RightMargin = 2.0f;
        public static readonly Color BorderColor = new Color( 0, 0, 0, 1 );
        public static readonly Color NonHighlightColor = new Color( 0, 0, 0, 0 );
        /// <summary>
        /// Full strength for the highlighted row; odd-indexed rows use it at 0.35 alpha as a
        /// stripe.
        /// </summary>
        public static readonly Color HighlightColor = ColorLibrary.Textbox.ToColor();

        /// <summary>
        /// Dragging starts from the row's title text, so the panel checks this handler to defer its
        /// own destruction.
        /// </summary>
        public EntityDragHandler DragHandler
        {
            get { return TitleText.DragHandler; }
        }

        private GameManager GameManager;
        private UpdateContextPanelController ContextPanel;
        private TextRenderer TitleText;
        private Image HighlightImage;
        private UpdateRowData CurrentRow;
        private IconStyledButtonController CloseButton;
        private Image OutcomeIndicator;

        void Awake()
        {
            name = "Update Row";

            gameObject.GetAddComponent<RectTransform>();
            gameObject.SetSize( Size );


            HighlightImage = UIFactory.CreateWithComponent<Image>( gameObject );
            UIFactory.SetCustomStretch( HighlightImage.gameObject );

            TitleText = TextRenderer.CreateWithinContainer( gameObject );

            CloseButton = UIFactory.CreateWithComponent<IconStyledButtonController>( gameObject );
            CloseButton.Icon.SetConcise( ColorLibrary.UIHighlighted.ToColor(), MainManager.ResourceManager.GetImage( "window_close_button" ) );
            CloseButton.Margin = 0;
            CloseButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
            CloseButton.Clicked += CloseButton_Clicked;

            OutcomeIndicator = UIFactory.CreateWithComponent<Image>( gameObject );
        }

        /// <summary>
        /// Sets every visual part (background, text, close button, outcome icon) on each call,
        /// because pooled views are reused for different rows.
        /// </summary>
        public void InitializeUpdateRowView( GameManager gameManager, UpdateContextPanelController contextPanel, UpdateRowData rowData, int index, bool showCloseButton )
        {
            GameManager = gameManager;

            ContextPanel = contextPanel;
            CurrentRow = rowData;

            if( rowData.Highlighted )
            {
                HighlightImage.color = HighlightColor;
            }
            else
            {
                // Non-highlighted rows alternate between a faint stripe on odd indices and
                // transparent on even ones.
                if( index % 2 == 1 )
                {
                    HighlightImage.color = HighlightColor.SetAlpha( 0.35f );
                }
                else
                {
                    HighlightImage.color = NonHighlightColor;
                }
            }

            // Depth 2 gives 32 units of indent, so the text starts at x = 36 with width 380 − 32 −
            // 4 − 2 = 342.
            var indentation = rowData.Indentation * IndentationWidth;
            UIFactory.SetPositionInFixedParent( TitleText.ContainerObject, new Rect( indentation + LeftMargin, 0, Size.x - indentation - LeftMargin - RightMargin, Size.y ) );
            TitleText.FixTruncatedLinks = true;
            TitleText.InitializeTextRenderer( gameManager, TextType.MessageDisplay, TMPro.TextAlignmentOptions.TopLeft, rowData.Update.Summary );
            TitleText.margin = new Vector4( 4, 4, 8, 4 );

            if( showCloseButton )
            {
                // A 13-unit square near the right edge of the row.
                UIFactory.SetPositionInFixedParent( CloseButton.gameObject, new Rect( Size.x - 14, Size.y - 14, 13, 13 ) );
                CloseButton.gameObject.SetActive( true );
            }
            else
            {
                CloseButton.gameObject.SetActive( false );
            }

            // Sits 16 units below the close button position in the same column.
            UIFactory.SetPositionInFixedParent( OutcomeIndicator.gameObject, new Rect( Size.x - 14, Size.y - 30, 13, 13 ) );

            int highestNumMoralTokens;
            int numCrimeTokens;
            int numFavourTokens;
            int negativeMoraleTokens, neutralMoralTokens, positiveMoraleTokens;

            // Get token counts from moral events
            using( var moralActOutcomes = PooledList<MoralActOutcomeView>.Get( rowData.Update.MoralActOutcomeList.Count ) )
            {
                for( int i = 0; i < rowData.Update.MoralActOutcomeList.Count; i++ )
                {
                    // Only outcomes whose actor is one of the update's related characters are
                    // counted.
                    if( rowData.Update.RelatedCharacterViewList.Contains( rowData.Update.MoralActOutcomeList[i].Actor ) )
                    {
                        moralActOutcomes.Add( rowData.Update.MoralActOutcomeList[i] );
                    }
                }

                CombinedOutcomeStatusEventControl.CalculateNumMoralTokens( moralActOutcomes, out highestNumMoralTokens,
                    out numCrimeTokens, out numFavourTokens, out positiveMoraleTokens, out neutralMoralTokens,
                    out negativeMoraleTokens );
            }

            // Get token counts from status events
            int positiveStatTokens, negativeStatTokens, neutralStatTokens;

            using( var statEventOutcomes = PooledList<SocialStatusEventView>.Get( rowData.Update.StatusEventList.Count ) )
            {
                for( int i = 0; i < rowData.Update.StatusEventList.Count; i++ )
                {
                    // Status events are filtered the same way, by their character.
                    if( rowData.Update.RelatedCharacterViewList.Contains( rowData.Update.StatusEventList[i].Character ) )
                    {
                        statEventOutcomes.Add( rowData.Update.StatusEventList[i] );
                    }
                }

                CombinedOutcomeStatusEventControl.CalculateNumStatusTokens( statEventOutcomes, out positiveStatTokens,
                    out negativeStatTokens, out neutralStatTokens );
            }

            // The largest of these seven counts decides whether an icon shows and which one is
            // shown.
            var highestNumTokens = Mathf.Max( highestNumMoralTokens, numCrimeTokens, numFavourTokens,
                positiveMoraleTokens, neutralMoralTokens, positiveStatTokens, negativeStatTokens );

            if( highestNumTokens == 0 )
            {
                OutcomeIndicator.gameObject.SetActive( false );
            }
            else
            {
                OutcomeIndicator.gameObject.SetActive( true );

                // Checks run in a fixed priority, so ties go to the earlier branch. For example, 2
                // crime tokens and 2 positive status tokens show the crime icon. The final else is
                // reached when only the neutral moral count equals the maximum.
                if( highestNumTokens == numCrimeTokens )
                {
                    OutcomeIndicator.SetConcise( MoralActOutcomeView.CrimeElement.Image );
                }
                else if( highestNumTokens == highestNumMoralTokens )
                {
                    OutcomeIndicator.SetConcise( MoralActOutcomeView.ThouShaltNotElement.Image );
                }
                else if( highestNumTokens == positiveMoraleTokens )
                {
                    OutcomeIndicator.SetConcise( MoralActOutcomeView.ThouShaltElement.Image );
                }
                else if( highestNumTokens == negativeStatTokens )
                {
                    OutcomeIndicator.SetConcise( SocialStatusEventView.StatusEventNegativeElement.Image );
                }
                else if( highestNumTokens == positiveStatTokens )
                {
                    OutcomeIndicator.SetConcise( SocialStatusEventView.StatusEventPositiveElement.Image );
                }
                else if( highestNumTokens == numFavourTokens )
                {
                    OutcomeIndicator.SetConcise( MoralActOutcomeView.FavourElement.Image );
                }
                else
                {
                    OutcomeIndicator.SetConcise( MoralActOutcomeView.BalanceElement.Image );
                }
            }
        }

        /// <summary>
        /// Clicking a row opens that update in the update panels and closes the whole context
        /// panel.
        /// </summary>
        public void OnPointerClick( PointerEventData eventData )
        {
            GameManager.UpdatePanelsManager.Show( CurrentRow.Update );
            Destroy( ContextPanel.gameObject );
        }

        /// <summary>
        /// Only raises the owner's request with this row's update; the row and panel stay as they
        /// are until a listener acts.
        /// </summary>
        private void CloseButton_Clicked( object sender, PointerEventData eventData )
        {
            if( ContextPanel.ClearUpdateRequested != null )
            {
                ContextPanel.ClearUpdateRequested( CurrentRow.Update );
            }
        }
    }
}
