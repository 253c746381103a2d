/*
 * Draws a window's header strip and turns its input into events. Awake builds the pieces: a masked
 * floral background, the title tab, a top accent bar, the title text with a transparent cover, and
 * close, back and forward icon buttons. InitializeWindowHeaderController configures the text and
 * buttons and must run before Set, which ignores calls until then. Set lays every piece out for a
 * given window size and sizes the tab to fit the title. Button clicks become Closed, BackClicked
 * and ForwardClicked, and drags on the header become the three drag events.
 */
using Telmetra.StarDynasties.Engine.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class WindowHeaderController : ExtendedBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public const float HeaderHeight = 31f;
    public const float TopbarHeight = 3f;
    public const float DrawnHeaderHeight = 37f;

    private const float TabHeight = 31f;

    private bool IsInitialized;

    private Mask Mask;
    private RawImage Floral;

    private Image TitleTab;
    private Image Topbar;
    private TextRenderer TitleText;
    private Image TextCover;

    private IconStyledButtonController CloseButton;
    /// <summary>
    /// Fixed at initialization; Set may show the back and forward buttons only while this is true.
    /// </summary>
    private bool IsShowingNavigationButtons;
    private IconStyledButtonController BackButton;
    private IconStyledButtonController ForwardButton;

    public bool HasCloseButton
    {
        get { return CloseButton.gameObject.activeSelf; }
        set { CloseButton.gameObject.SetActive(value); }
    }

    public event Action Closed;
    public event Action BackClicked;
    public event Action ForwardClicked;

    public event Action<PointerEventData> DragBegun;
    public event Action<PointerEventData> Dragged;
    public event Action<PointerEventData> DragEnded;

    private void Awake()
    {
        name = "Window Header";
        
        Mask = UIFactory.CreateWithComponent<Mask>(gameObject);
        UIFactory.SetCustomStretch(Mask.gameObject, 
            0f, 0f, 1f, 1f);
        // The mask's own image, the header back sprite, is drawn and also clips the floral pattern
        // to its shape.
        Mask.showMaskGraphic = true;
        
        var maskImage = Mask.gameObject.AddComponent<Image>()
            .SetConcise(ColorLibrary.Background.ToColor(), MainManager.ResourceManager.GetImage("window_floral_header_back"));

        Floral = UIFactory.CreateWithComponent<RawImage>("Floral Pattern", Mask.gameObject);
        UIFactory.SetCustomStretch(Floral.gameObject, 
            0f, 0f, 1f, 1f);
        Floral.color = ColorLibrary.UIHighlighted.ToColor().SetAlpha(0.25f);
        Floral.texture = MainManager.ResourceManager.GetTexture("window_floral_pattern");
        
        TitleTab = UIFactory.CreateWithComponent<Image>("Tab", gameObject)
            .SetConcise(ColorLibrary.UIHighlighted.ToColor(), MainManager.ResourceManager.GetImage("window_header_tab"), type: Image.Type.Sliced);
        
        Topbar = UIFactory.CreateWithComponent<Image>("Top Bar", gameObject)
            .SetConcise(ColorLibrary.UIHighlighted.ToColor());
        
        TitleText = TextRenderer.CreateWithinContainer(gameObject);

        // A fully transparent image that Set places over the title text; it is created after the
        // text, so it sits on top.
        TextCover = UIFactory.CreateWithComponent<Image>(gameObject);
        TextCover.color = new Color(0f, 0f, 0f, 0f);

        CloseButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        CloseButton.Icon.SetConcise(ColorLibrary.UIHighlighted.ToColor(), 
            MainManager.ResourceManager.GetImage("window_close_button"));
        CloseButton.Margin = 0f;
        CloseButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
        CloseButton.Clicked += CloseButton_Clicked;

        BackButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        BackButton.Icon.SetConcise(ColorLibrary.UIHighlighted.ToColor(),
            MainManager.ResourceManager.GetImage("window_back_button"));
        BackButton.Margin = 0f;
        BackButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
        BackButton.Clicked += BackButton_Clicked;

        ForwardButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        ForwardButton.Icon.SetConcise(ColorLibrary.UIHighlighted.ToColor(),
            MainManager.ResourceManager.GetImage("window_forward_button"));
        ForwardButton.Margin = 0f;
        ForwardButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
        ForwardButton.Clicked += ForwardButton_Clicked;
    }

    public void InitializeWindowHeaderController(GameManager gameManager, bool hasCloseButton = true, bool hasNavigationButtons = false)
    {
        TitleText.InitializeTextRenderer(gameManager, 
            TextType.ModalHeader, 
            TextAlignmentOptions.Left,
            null,
            TextLinkMode.Inactive,
            ColorLibrary.WindowHeaderText.ToColor(),
            null,
            true);
        TitleText.margin = new Vector4(10, 0f, 24, 0f);

        // A false value hides the close button; true leaves it as Awake made it.
        if (!hasCloseButton)
        {
            CloseButton.gameObject.SetActive(false);
        }

        IsShowingNavigationButtons = hasNavigationButtons;
        BackButton.gameObject.SetActive(hasNavigationButtons);
        ForwardButton.gameObject.SetActive(hasNavigationButtons);

        IsInitialized = true;
    }

    private void OnDestroy()
    {
        Closed = null;
    }

    public void Set(Vector2 windowSize, string title)
    {
        Set(windowSize, title, BackButton.gameObject.activeSelf, ForwardButton.gameObject.activeSelf);
    }

    [AccessibleMethod]
    public void Set(Vector2 windowSize, string title, bool hasBackButton, bool hasForwardButton)
    {
        // Before initialization the title text has not been configured, so the call does nothing.
        if (!IsInitialized)
        {
            return;
        }

        // The floral pattern spans one texture width per 400 pixels of window, offset by the same
        // amount: an 800-wide window gives a UV rect starting at -2 with width 2.
        Floral.uvRect = new Rect(windowSize.x / -400, 0f, windowSize.x / 400, 1f);

        // Places the header across the window's full width at y = height - 37, with a height of 37
        // pixels.
        UIFactory.SetCustomStretch(gameObject,
            new Rect(0f, 0f, windowSize.x, windowSize.y),
            new Rect(0f, windowSize.y - DrawnHeaderHeight, windowSize.x, DrawnHeaderHeight));

        // The top bar starts at 31 + 3 = 34 and is 3 high, so it ends flush with the 37-pixel
        // header.
        UIFactory.SetCustomStretch(Topbar.gameObject,
            new Rect(0f, 0f, windowSize.x, DrawnHeaderHeight),
            new Rect(0f, HeaderHeight + 3, windowSize.x, TopbarHeight));

        // The tab, text and cover start at half the window width; the tab and text are resized
        // below once the title has been measured.
        UIFactory.SetPositionInFixedParent(TitleTab.gameObject,
            new Rect(0f, 6f, windowSize.x * 0.5f, TabHeight));

        UIFactory.SetPositionInFixedParent(TitleText.ContainerObject,
            new Rect(0f, 6f, windowSize.x * 0.5f, TabHeight));

        UIFactory.SetPositionInFixedParent(TextCover.gameObject,
            new Rect(0f, 6f, windowSize.x * 0.5f, TabHeight));

        // The buttons are 13 pixels square, spaced 21 pixels apart from the right edge: in a
        // 400-wide window, the close, forward and back buttons sit at x 377, 356 and 335.
        UIFactory.SetPositionInFixedParent(CloseButton.gameObject,
            new Rect(windowSize.x - 23f, 12f, 13f, 13f));

        ForwardButton.gameObject.SetActive(IsShowingNavigationButtons && hasForwardButton);
        UIFactory.SetPositionInFixedParent(ForwardButton.gameObject,
            new Rect(windowSize.x - 44f, 12f, 13f, 13f));

        BackButton.gameObject.SetActive(IsShowingNavigationButtons && hasBackButton);
        UIFactory.SetPositionInFixedParent(BackButton.gameObject,
            new Rect(windowSize.x - 65f, 12f, 13f, 13f));

        // Auto-sizing is turned off before measuring, so the preferred width reflects the normal
        // font size, and auto-sizing switched on by an earlier long title is switched off again.
        TitleText.DisableAutoSizing();

        var size = TitleText.GetPreferredValues(title, windowSize.x, DrawnHeaderHeight);
        // The tab width follows the measured title in three bands. In a 400-wide window, a
        // 150-wide title keeps the 200-pixel tab, a 250-wide title gets a 250-pixel tab, and a
        // 350-wide title gets a 300-pixel tab, with the text allowed to shrink to size 12.
        if (size.x < windowSize.x * 0.5f)
        {
            UIFactory.SetPositionInFixedParent(TitleTab.gameObject,
                new Rect(0f, 6f, windowSize.x * 0.5f, TabHeight));

            UIFactory.SetPositionInFixedParent(TitleText.ContainerObject,
                new Rect(0f, 6f, windowSize.x * 0.5f, TabHeight));
        }
        else if (size.x < windowSize.x * 0.75f)
        {
            UIFactory.SetPositionInFixedParent(TitleTab.gameObject,
                new Rect(0f, 6f, size.x, TabHeight));

            UIFactory.SetPositionInFixedParent(TitleText.ContainerObject,
                new Rect(0f, 6f, size.x, TabHeight));
        }
        else if(size.x > windowSize.x * 0.75f)
        {
            UIFactory.SetPositionInFixedParent(TitleTab.gameObject,
                new Rect(0f, 6f, windowSize.x * 0.75f, TabHeight));

            UIFactory.SetPositionInFixedParent(TitleText.ContainerObject,
                new Rect(0f, 6f, windowSize.x * 0.75f, TabHeight));

            TitleText.fontSizeMin = 12;
            TitleText.enableAutoSizing = true;
        }

        TitleText.SetText(title);
    }

    private void CloseButton_Clicked(object sender, PointerEventData eventData)
    {
        Closed?.Invoke();
    }

    private void BackButton_Clicked(object sender, PointerEventData eventData)
    {
        // Raises BackClicked only while the button reference is set; ForwardButton_Clicked follows
        // the same pattern.
        if (BackButton != null)
        {
            BackClicked?.Invoke();
        }
    }

    private void ForwardButton_Clicked(object sender, PointerEventData eventData)
    {
        if (ForwardButton != null)
        {
            ForwardClicked?.Invoke();
        }
    }

    /// <summary>
    /// Unity calls these three methods through the drag handler interfaces when a drag on the
    /// header starts, moves or ends; each one re-raises the event data unchanged.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        DragBegun?.Invoke(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Dragged?.Invoke(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DragEnded?.Invoke(eventData);
    }
}
