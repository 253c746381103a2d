using Telmetra.StarDynasties.Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of the framed windows on the top-level (or tutorial) canvas: a WindowController with its
/// header, a margined Content area, and a row of OK and close buttons along the bottom. The window
/// can be dragged by its header and always stays within its canvas.
/// </summary>
internal class TopLevelWindowController : ExtendedBehaviour
{
    /// <summary>
    /// Space around Content inside the window: left, top, right, bottom. The top margin also lies
    /// between Content and the button row.
    /// </summary>
    public static readonly Vector4 Margin = new Vector4(10f, 16f, 10f, 16f);

    public static readonly Vector2 StandardSpacing = new Vector2(8f, 8f);

    private const float ButtonRowHeight = 32f;
    private static readonly Vector2 ButtonSize = new Vector2(150f, ButtonRowHeight);

    private WindowController Window;
    private Image Vignette;
    private GameObject ContentsBorder;
    private TextStyledButtonController OKButton;
    private TextStyledButtonController CloseButton;
    private string Title;

    /// <summary>
    /// Where the window sits: the point of the canvas and of the window that are pinned together
    /// (the centre unless a Set*Clamped call chose a corner), and the offset between them before
    /// clamping.
    /// </summary>
    private Vector2 PlacementAnchor = new Vector2(0.5f, 0.5f);
    private Vector2 PlacementPosition;
    private bool IsPlacing;

    protected GameManager GameManager { get; private set; }

    /// <summary>
    /// While this window is shown, TopLevelWindowsManager shows no other.
    /// </summary>
    public bool SuppressesOtherTopWindows { get; protected set; }

    /// <summary>
    /// The area for the window's own contents, inside the margins and between the header and the
    /// button row.
    /// </summary>
    protected GameObject Content { get; private set; }

    /// <summary>
    /// The whole window, header and button row included.
    /// </summary>
    protected GameObject UnMarginedContent { get; private set; }

    protected Vector2 ContentSize => GetContentsSize(((RectTransform)transform).rect.size);

    /// <summary>
    /// How far the window has been moved, by dragging its header or by SetDragOffset, from where it
    /// was placed.
    /// </summary>
    protected Vector2 DragOffset { get; private set; }

    protected bool IsDarkBackground
    {
        get { return Window.IsDarkBackground; }
        set { Window.IsDarkBackground = value; }
    }

    /// <summary>
    /// The close button in the header. Hiding it before initialization keeps it hidden.
    /// </summary>
    protected bool HasHeaderCloseButton
    {
        get { return Window.HasCloseButton; }
        set { Window.HasCloseButton = value; }
    }

    protected bool HasOKButton
    {
        get { return OKButton.gameObject.activeSelf; }
        set
        {
            OKButton.gameObject.SetActive(value);
            LayoutButtons();
        }
    }

    /// <summary>
    /// The close button in the button row, left of the OK button.
    /// </summary>
    protected bool HasCloseButton
    {
        get { return CloseButton.gameObject.activeSelf; }
        set
        {
            CloseButton.gameObject.SetActive(value);
            LayoutButtons();
        }
    }

    protected string OKButtonText
    {
        get { return OKButton.Text; }
        set { OKButton.Text = value; }
    }

    protected string CloseButtonText
    {
        get { return CloseButton.Text; }
        set { CloseButton.Text = value; }
    }

    /// <summary>
    /// The size of Content in a window of the given size.
    /// </summary>
    public static Vector2 GetContentsSize(Vector2 windowSize)
    {
        return new Vector2(
            windowSize.x - Margin.x - Margin.z,
            windowSize.y - WindowHeaderController.DrawnHeaderHeight - Margin.y * 2f - Margin.w - ButtonRowHeight);
    }

    /// <summary>
    /// Children of the window's content are created back to front: vignette, Content, the border
    /// around Content, then the buttons. The OK button shows and the close button is hidden until
    /// a subclass says otherwise.
    /// </summary>
    protected virtual void Awake()
    {
        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject);
        Window.Closed += Window_Closed;
        Window.Dragged += OnDragged;

        UnMarginedContent = Window.Content;

        Vignette = UIFactory.CreateWithComponent<Image>("Vignette", UnMarginedContent)
            .SetConcise(Color.white, MainManager.ResourceManager.GetImage("WindowVignette"));
        Vignette.raycastTarget = false;
        UIFactory.SetCustomStretch(Vignette.gameObject);

        Content = UIFactory.CreateEmpty("Content", UnMarginedContent);
        SetToContentArea(Content);

        ContentsBorder = UIFactory.CreateEmpty("Contents Border", UnMarginedContent);
        SetToContentArea(ContentsBorder);
        UIFactory.AddBorder(ContentsBorder, false);

        OKButton = CreateButton("OK Button");
        OKButton.Text = Parameters.GetString("Menu.General.OKButton");
        OKButton.Clicked += OKButton_Clicked;

        CloseButton = CreateButton("Close Button");
        CloseButton.Text = Parameters.GetString("Menu.General.CloseButton");
        CloseButton.Clicked += CloseButton_Clicked;

        HasCloseButton = false;
    }

    /// <summary>
    /// Puts the window on the given canvas, or on the game's top-level window canvas, and sets up
    /// its frame. A title set earlier is shown now, since the header only takes one once set up.
    /// </summary>
    protected void InitializeTopLevelWindowController(GameManager gameManager,
        GameObject canvas = null,
        WindowBackgroundController.ShadowType shadowType = WindowBackgroundController.ShadowType.Normal,
        WindowBackgroundController.SigilType sigilType = WindowBackgroundController.SigilType.Normal,
        bool showVignette = true,
        WindowController.HeaderType headerType = WindowController.HeaderType.Window,
        bool showContentsBorder = true,
        bool hasNavigationButtons = false)
    {
        GameManager = gameManager;
        gameObject.SetParent(canvas != null ? canvas : gameManager.TopLevelWindowsCanvas);

        Window.InitializeWindowController(gameManager, shadowType, sigilType, HasHeaderCloseButton, headerType, true, hasNavigationButtons);
        Vignette.gameObject.SetActive(showVignette);
        ContentsBorder.SetActive(showContentsBorder);

        if (Title != null)
        {
            Window.Set(Title);
        }

        Place();
    }

    /// <summary>
    /// Called by TopLevelWindowsManager each time it shows the window. The base keeps the window
    /// within its canvas, which may have changed size while the window was hidden.
    /// </summary>
    public virtual void UpdateContents()
    {
        Place();
    }

    /// <summary>
    /// A destroyed window must not stay the manager's current one.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (GameManager != null)
        {
            GameManager.TopLevelWindowsManager.Hide(this);
        }
    }

    /// <summary>
    /// Keeps the window within its canvas when its size changes.
    /// </summary>
    protected virtual void OnRectTransformDimensionsChange()
    {
        Place();
    }

    /// <summary>
    /// Closes the window: the manager no longer shows it, and it is hidden (also when it is not
    /// managed, such as the tutorial window).
    /// </summary>
    protected virtual void OnClosed()
    {
        if (GameManager != null)
        {
            GameManager.TopLevelWindowsManager.Hide(this);
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns whether the window closes.
    /// </summary>
    protected virtual bool OnOKButtonClicked()
    {
        return true;
    }

    /// <summary>
    /// For the close button in the button row and the one in the header. Returns whether the
    /// window closes.
    /// </summary>
    protected virtual bool OnCloseButtonClicked()
    {
        return true;
    }

    /// <summary>
    /// The header was dragged; the window follows the pointer.
    /// </summary>
    protected virtual void OnDragged(PointerEventData eventData)
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        float scaleFactor = canvas != null && canvas.scaleFactor > 0f ? canvas.scaleFactor : 1f;
        SetDragOffset(DragOffset + eventData.delta / scaleFactor);
    }

    protected void SetTitle(string title)
    {
        Title = title;
        Window.Set(title);
    }

    /// <summary>
    /// Sizes the window so that Content gets the given size.
    /// </summary>
    protected void SetSize(Vector2 contentsSize)
    {
        UIFactory.SetSize(gameObject,
            contentsSize.x + Margin.x + Margin.z,
            contentsSize.y + WindowHeaderController.DrawnHeaderHeight + Margin.y * 2f + Margin.w + ButtonRowHeight);
        Place();
    }

    /// <summary>
    /// Moves the window by the difference from the previous offset.
    /// </summary>
    protected void SetDragOffset(Vector2 dragOffset)
    {
        PlacementPosition += dragOffset - DragOffset;
        DragOffset = dragOffset;
        Place();
    }

    /// <summary>
    /// The window's centre at (x, y) from the canvas's centre; y goes up.
    /// </summary>
    protected void SetAtMidpointClamped(float x, float y)
    {
        SetPlacement(new Vector2(0.5f, 0.5f), x, y);
    }

    /// <summary>
    /// The window's top-left corner at (x, y) from the canvas's top-left corner; y goes up, so
    /// points below the top edge have a negative y.
    /// </summary>
    protected void SetPositionFromTopLeftClamped(float x, float y)
    {
        SetPlacement(new Vector2(0f, 1f), x, y);
    }

    protected void SetPositionFromTopRightClamped(float x, float y)
    {
        SetPlacement(new Vector2(1f, 1f), x, y);
    }

    protected void SetPositionFromBottomLeftClamped(float x, float y)
    {
        SetPlacement(new Vector2(0f, 0f), x, y);
    }

    protected void SetPositionFromBottomRightClamped(float x, float y)
    {
        SetPlacement(new Vector2(1f, 0f), x, y);
    }

    protected void EnableOKButton()
    {
        OKButton.IsButtonEnabled = true;
    }

    protected void DisableOKButton()
    {
        OKButton.IsButtonEnabled = false;
    }

    protected void EnableCloseButton()
    {
        CloseButton.IsButtonEnabled = true;
    }

    protected void DisableCloseButton()
    {
        CloseButton.IsButtonEnabled = false;
    }

    private static void SetToContentArea(GameObject area)
    {
        UIFactory.SetCustomStretch(area);
        RectTransform rectTransform = (RectTransform)area.transform;
        rectTransform.offsetMin = new Vector2(Margin.x, Margin.w + ButtonRowHeight + Margin.y);
        rectTransform.offsetMax = new Vector2(-Margin.z, -(WindowHeaderController.DrawnHeaderHeight + Margin.y));
    }

    /// <summary>
    /// A button pinned to the bottom-right corner; LayoutButtons sets how far from it.
    /// </summary>
    private TextStyledButtonController CreateButton(string buttonName)
    {
        TextStyledButtonController button = UIFactory.CreateWithComponent<TextStyledButtonController>(buttonName, UnMarginedContent);
        RectTransform rectTransform = (RectTransform)button.transform;
        rectTransform.anchorMin = new Vector2(1f, 0f);
        rectTransform.anchorMax = new Vector2(1f, 0f);
        rectTransform.pivot = new Vector2(1f, 0f);
        rectTransform.sizeDelta = ButtonSize;
        return button;
    }

    /// <summary>
    /// OK sits at the right end of the button row and close left of it, or in its place when OK is
    /// hidden.
    /// </summary>
    private void LayoutButtons()
    {
        ((RectTransform)OKButton.transform).anchoredPosition = new Vector2(-Margin.z, Margin.w);

        float closeOffset = HasOKButton ? ButtonSize.x + StandardSpacing.x : 0f;
        ((RectTransform)CloseButton.transform).anchoredPosition = new Vector2(-Margin.z - closeOffset, Margin.w);
    }

    private void SetPlacement(Vector2 anchor, float x, float y)
    {
        PlacementAnchor = anchor;
        PlacementPosition = new Vector2(x, y);
        Place();
    }

    /// <summary>
    /// Pins the window to its canvas at the placement, moved as little as needed to lie within the
    /// canvas. A window larger than its canvas shows its top-left corner.
    /// </summary>
    private void Place()
    {
        RectTransform parentTransform = transform.parent as RectTransform;
        if (parentTransform == null || IsPlacing)
        {
            return;
        }

        // Moving the window can report a change of its rect; that must not place it again.
        IsPlacing = true;

        RectTransform rectTransform = (RectTransform)transform;
        Vector2 size = rectTransform.rect.size;
        Vector2 room = parentTransform.rect.size - size;

        rectTransform.anchorMin = PlacementAnchor;
        rectTransform.anchorMax = PlacementAnchor;
        rectTransform.pivot = PlacementAnchor;
        rectTransform.sizeDelta = size;
        rectTransform.anchoredPosition = new Vector2(
            ClampAxis(PlacementPosition.x, PlacementAnchor.x, room.x, false),
            ClampAxis(PlacementPosition.y, PlacementAnchor.y, room.y, true));

        IsPlacing = false;
    }

    /// <summary>
    /// With the anchor at a fraction of the axis, the window's low edge lies at anchor * room +
    /// position from the canvas's low edge, which must stay between 0 and room.
    /// </summary>
    private static float ClampAxis(float position, float anchor, float room, bool keepHighEdge)
    {
        if (room < 0f)
        {
            return keepHighEdge ? (1f - anchor) * room : -anchor * room;
        }

        return Mathf.Clamp(position, -anchor * room, (1f - anchor) * room);
    }

    private void OKButton_Clicked(object sender, PointerEventData eventData)
    {
        if (OnOKButtonClicked())
        {
            OnClosed();
        }
    }

    private void CloseButton_Clicked(object sender, PointerEventData eventData)
    {
        if (OnCloseButtonClicked())
        {
            OnClosed();
        }
    }

    private void Window_Closed()
    {
        if (OnCloseButtonClicked())
        {
            OnClosed();
        }
    }
}
