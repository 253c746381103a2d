/*
 * Assembles a window from a WindowBackgroundController, an empty Content object for callers to
 * fill, and a front layer holding the header, a thin replacement top bar and a bottom bar. Most
 * public properties forward straight to the background or header, and the header's close,
 * navigation and drag events are re-raised as this window's own. InitializeWindowController must
 * follow Awake to choose the header style and bottom bar. Whenever the window is enabled or
 * resized, the bars and header are laid out again from the pixel-adjusted size and the stored
 * title.
 */
using System;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class WindowController : ExtendedBehaviour
{
    public static readonly float HeaderHeight = 31f;

    public enum HeaderType
    {
        Window = 0,
        Simple = 1,
        None = 2,
    }

    private WindowBackgroundController Background;
    private CanvasGroup BackgroundCanvasGroup;

    private WindowHeaderController Header;
    private Image BottomBar;
    private Image HeaderReplacementTopbar;

    private CanvasGroup FrontLayerCanvasGroup;
    public GameObject Content { get; private set; }

    /// <summary>
    /// The last pixel-adjusted size and title are kept so a resize can rebuild the header without
    /// the caller passing the title again.
    /// </summary>
    private Vector2 WindowSize;
    private string Title;

    [AccessibleProperty]
    public Color BackgroundColor
    {
        get { return Background.BackgroundColor; }
        set { Background.BackgroundColor = value; }
    }

    [AccessibleProperty]
    public Color SigilColor
    {
        get { return Background.SigilColor; }
        set { Background.SigilColor = value; }
    }

    [AccessibleProperty]
    public Color DarkTintColor
    {
        get { return Background.DarkTintColor; }
        set { Background.DarkTintColor = value; }
    }

    [AccessibleProperty]
    public bool IsDarkBackground
    {
        get { return Background.IsDark; }
        set { Background.IsDark = value; }
    }

    [AccessibleProperty]
    public bool IsFloralLargeSigilAlignedRight
    {
        get { return Background.IsFloralLargeSigilAlignedRight; }
        set { Background.IsFloralLargeSigilAlignedRight = value; }
    }

    public event Action Closed;
    [AccessibleProperty]
    public bool HasCloseButton
    {
        get { return Header.HasCloseButton; }
        set { Header.HasCloseButton = value; }
    }

    public event Action BackClicked;
    public event Action ForwardClicked;

    [AccessibleProperty]
    public float Alpha
    {
        get { return BackgroundCanvasGroup.alpha; }
        set
        {
            // Fades the background and the front layer together; Content sits under neither canvas
            // group, so this setter leaves its alpha unchanged.
            BackgroundCanvasGroup.alpha = value;
            FrontLayerCanvasGroup.alpha = value;
        }
    }

    public event Action<PointerEventData> DragBegun;
    public event Action<PointerEventData> Dragged;
    public event Action<PointerEventData> DragEnded;

    private void Awake()
    {
        name = "Window";

        // Creation order sets draw order: the background comes first, then Content, then the front
        // layer, so the header and bars render over the content.
        Background = UIFactory.CreateWithComponent<WindowBackgroundController>(gameObject);
        BackgroundCanvasGroup = Background.gameObject.AddComponent<CanvasGroup>();

        Content = UIFactory.CreateEmpty("Content", gameObject);
        UIFactory.SetCustomStretch(Content,
            0f, 0f, 1f, 1f);

        var frontLayer = UIFactory.CreateEmpty(gameObject);
        UIFactory.SetCustomStretch(frontLayer,
            0f, 0f, 1f, 1f);
        FrontLayerCanvasGroup = frontLayer.AddComponent<CanvasGroup>();

        Header = UIFactory.CreateWithComponent<WindowHeaderController>(frontLayer);
        Header.Closed += Header_Closed;
        Header.BackClicked += Header_BackClicked;
        Header.ForwardClicked += Header_ForwardClicked;
        // Header drag events are relayed through lambdas, so a listener on this window receives
        // drags that start on its header.
        Header.DragBegun += e => { DragBegun?.Invoke(e); };
        Header.Dragged += e => { Dragged?.Invoke(e); };
        Header.DragEnded += e => { DragEnded?.Invoke(e); };

        HeaderReplacementTopbar = UIFactory.CreateWithComponent<Image>("Replacement Topbar", frontLayer)
            .SetConcise(ColorLibrary.UIHighlighted.ToColor());

        BottomBar = UIFactory.CreateWithComponent<Image>("Bottom Bar", frontLayer)
            .SetConcise(ColorLibrary.WindowEdge.ToColor(), MainManager.ResourceManager.GetImage("window_bottombar"), type: Image.Type.Tiled);
    }

    public void InitializeWindowController(GameManager gameManager, 
        WindowBackgroundController.ShadowType shadowType = WindowBackgroundController.ShadowType.Normal,
        WindowBackgroundController.SigilType sigilType = WindowBackgroundController.SigilType.Normal,
        bool hasCloseButton = true,
        HeaderType headerType = HeaderType.Window,
        bool hasBottomBar = true,
        bool hasNavigationButtons = false)
    {
        // Background is initialized here because its drop-shadow sprite is set only by this call.
        Background.InitializeWindowBackgroundController(shadowType, sigilType);

        // The header is initialized only for the Window style; Simple shows just the 3-pixel
        // accent bar, and None shows neither.
        switch (headerType)
        {
            case HeaderType.Window:
                HeaderReplacementTopbar.gameObject.SetActive(false);
                Header.gameObject.SetActive(true);
                Header.InitializeWindowHeaderController(gameManager, hasCloseButton, hasNavigationButtons);
                break;
            case HeaderType.Simple:
                HeaderReplacementTopbar.gameObject.SetActive(true);
                Header.gameObject.SetActive(false);
                break;
            case HeaderType.None:
                HeaderReplacementTopbar.gameObject.SetActive(false);
                Header.gameObject.SetActive(false);
                break;
        }

        if (hasBottomBar)
        {
            BottomBar.gameObject.SetActive(true);
        }
        else
        {
            BottomBar.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Runs the layout when the window becomes active, not only when it is resized.
        OnRectTransformDimensionsChange();
    }

    private void OnRectTransformDimensionsChange()
    {
        // For a 400 by 300 window, the replacement top bar is 400 by 3 at y 297, and the bottom
        // bar is 400 by 4 at y 0.
        var adjustedRect = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());
        WindowSize = adjustedRect.size;

        UIFactory.SetPositionInFixedParent(HeaderReplacementTopbar.gameObject,
            new Rect(0f, WindowSize.y - 3f, WindowSize.x, 3f));

        UIFactory.SetPositionInFixedParent(BottomBar.gameObject,
            new Rect(0f, 0f, WindowSize.x, 4f));

        // Reapplies the stored title so the header is laid out again at the new width; before
        // InitializeWindowController, the header ignores this call.
        Set(Title);
    }

    private void OnDestroy()
    {
        // Only the Closed subscribers are dropped; BackClicked, ForwardClicked and the drag events
        // keep theirs.
        Closed = null;
    }

    private void Header_Closed()
    {
        Closed?.Invoke();
    }

    private void Header_BackClicked()
    {
        BackClicked?.Invoke();
    }

    private void Header_ForwardClicked()
    {
        ForwardClicked?.Invoke();
    }

    /// <summary>
    /// This overload keeps the header's current back and forward button visibility.
    /// </summary>
    public void Set(string title)
    {
        Title = title;

        Header.Set(WindowSize, Title);
    }

    [AccessibleMethod]
    public void Set(string title, bool showBackButton, bool showForwardButton)
    {
        // Stores the title for later resizes, then lets the caller choose which navigation buttons
        // show; they appear only if navigation buttons were enabled at initialization.
        Title = title;

        Header.Set(WindowSize, Title, showBackButton, showForwardButton);
    }

    [AccessibleMethod]
    public void SetSigilType(WindowBackgroundController.SigilType sigilType)
    {
        Background.SetSigilType(sigilType);
    }
}
