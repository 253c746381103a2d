using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of the styled buttons: a back plate, a highlight shown while the pointer is over the
/// enabled button, and a Content object that the subclasses fill with text or an icon. Clicks and
/// right clicks are raised only while the button is enabled; a UnityEngine.UI.Button on the same
/// object mirrors that state.
/// </summary>
internal class StyledButtonControllerBase : ExtendedBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// How the button shows that the pointer is over it. Off and None both leave it unhighlighted.
    /// </summary>
    public enum HighlightTypes
    {
        Off,
        Full,
        None,
        TopAndBottom,
        BottomOnly,
    }

    private const float HighlightBarHeight = 2f;

    /// <summary>
    /// Content is dimmed to this alpha while the button is disabled.
    /// </summary>
    private const float DisabledContentAlpha = 0.5f;

    private Image Back;
    private Button Button;
    private Image TopBar;
    private Image BottomBar;
    private CanvasGroup ContentGroup;
    private bool IsPointerOver;

    private Color _BackColor = UIFactory._ButtonColorNormal;
    private Color _HighlightColor = UIFactory._ButtonColorHighlighted;
    private HighlightTypes _HighlightType = HighlightTypes.Full;
    private bool _IsButtonEnabled = true;

    /// <summary>
    /// The sender is this controller.
    /// </summary>
    public event PointerEventHandler Clicked;
    public event PointerEventHandler RightClicked;

    /// <summary>
    /// Stretched over the whole button, above the back plate and the highlight.
    /// </summary>
    protected GameObject Content { get; private set; }

    public bool IsButtonEnabled
    {
        get { return _IsButtonEnabled; }
        set { _IsButtonEnabled = value; Refresh(); }
    }

    public Color BackColor
    {
        get { return _BackColor; }
        set { _BackColor = value; Refresh(); }
    }

    public Color HighlightColor
    {
        get { return _HighlightColor; }
        set { _HighlightColor = value; Refresh(); }
    }

    public HighlightTypes HighlightType
    {
        get { return _HighlightType; }
        set { _HighlightType = value; Refresh(); }
    }

    /// <summary>
    /// Children are created back to front: highlight bars, then Content, so text and icons draw
    /// over the highlight.
    /// </summary>
    protected virtual void Awake()
    {
        Back = gameObject.GetAddComponent<Image>();
        Button = gameObject.GetAddComponent<Button>();
        Button.targetGraphic = Back;

        TopBar = CreateHighlightBar("Highlight Top", 1f);
        BottomBar = CreateHighlightBar("Highlight Bottom", 0f);

        Content = UIFactory.CreateEmpty("Content", gameObject);
        UIFactory.SetCustomStretch(Content);
        ContentGroup = Content.AddComponent<CanvasGroup>();

        Refresh();
    }

    /// <summary>
    /// A disabled object gets no exit event, so the hover state is dropped here; otherwise a
    /// hidden or pooled button would come back highlighted.
    /// </summary>
    private void OnDisable()
    {
        IsPointerOver = false;
        Refresh();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsPointerOver = true;
        Refresh();
    }

    /// <summary>
    /// Also called directly, with null, by owners that reuse the button and must clear its hover
    /// state.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        IsPointerOver = false;
        Refresh();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_IsButtonEnabled)
        {
            return;
        }

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            AudioHelper.ButtonClick();
            Clicked?.Invoke(this, eventData);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            AudioHelper.ButtonClick();
            RightClicked?.Invoke(this, eventData);
        }
    }

    private Image CreateHighlightBar(string barName, float verticalAnchor)
    {
        Image bar = UIFactory.CreateWithComponent<Image>(barName, gameObject);
        bar.raycastTarget = false;

        // A full-width strip pinned to the top or bottom edge.
        RectTransform rectTransform = (RectTransform)bar.transform;
        rectTransform.anchorMin = new Vector2(0f, verticalAnchor);
        rectTransform.anchorMax = new Vector2(1f, verticalAnchor);
        rectTransform.pivot = new Vector2(0.5f, verticalAnchor);
        rectTransform.sizeDelta = new Vector2(0f, HighlightBarHeight);
        rectTransform.anchoredPosition = Vector2.zero;

        bar.gameObject.SetActive(false);
        return bar;
    }

    private void Refresh()
    {
        // The setters can run before Awake when the button was created under an inactive parent,
        // since Awake waits until the object is first active; Awake applies the stored state.
        if (Back == null)
        {
            return;
        }

        bool isHighlighted = IsPointerOver && _IsButtonEnabled;

        Back.color = isHighlighted && _HighlightType == HighlightTypes.Full ? _HighlightColor : _BackColor;

        TopBar.color = _HighlightColor;
        BottomBar.color = _HighlightColor;
        TopBar.gameObject.SetActive(isHighlighted && _HighlightType == HighlightTypes.TopAndBottom);
        BottomBar.gameObject.SetActive(isHighlighted
            && (_HighlightType == HighlightTypes.TopAndBottom || _HighlightType == HighlightTypes.BottomOnly));

        ContentGroup.alpha = _IsButtonEnabled ? 1f : DisabledContentAlpha;
        Button.interactable = _IsButtonEnabled;
    }
}
