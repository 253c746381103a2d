/*
 * Wraps an instance of the "UI/Scroll View" prefab. Create instantiates it under a parent and adds
 * this component, whose Awake restyles the scrollbars, viewport and border according to
 * Settings.UIType. Callers then hand it one content object through SetContents, which replaces
 * anything already in the viewport and scrolls to the top left. The remaining methods adjust
 * colors, which scroll axes are enabled, and the normalized scroll position.
 */
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

internal class ScrollViewController : ExtendedBehaviour {
  public const float VerticalScrollbarWidth = 20.0f;

  public GameObject Viewport { get; private set; }
  protected ScrollRect ScrollRect { get; private set; }
  protected Scrollbar HorizontalScrollbar { get; private set; }
  protected Scrollbar VerticalScrollbar { get; private set; }

  public float VerticalPosition => ScrollRect.verticalNormalizedPosition;

  private Image BorderImage;

  /// <summary>
  /// When the instantiated object is active, Awake runs during AddComponent. The returned
  /// controller then already has its references and styling set.
  /// </summary>
  public static ScrollViewController Create(GameObject parent) {
    var scrollView = UnityEngine.Object.Instantiate(
      Resources.Load<GameObject>("UI/Scroll View"), parent.transform);
    var scrollViewController = scrollView.AddComponent<ScrollViewController>();
    return scrollViewController;
  }

  protected virtual void Awake() {
    Viewport = transform.FindChildInHierarchy("Viewport").gameObject;
    ScrollRect = gameObject.GetComponent<ScrollRect>();
    // Clamped stops the content at its edges instead of letting it overshoot and spring back.
    ScrollRect.scrollSensitivity = 32;
    ScrollRect.movementType = ScrollRect.MovementType.Clamped;
    gameObject.GetComponent<Image>().sprite = null;
    var scrollView = gameObject.GetComponent<ScrollRect>();
    // Both scrollbars get the same sprite for track and handle; the track is tinted black and the
    // handle white.
    scrollView.horizontalScrollbar.gameObject.GetComponent<Image>().sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
    scrollView.horizontalScrollbar.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 1);
    (scrollView.horizontalScrollbar.targetGraphic as Image).sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
    (scrollView.horizontalScrollbar.targetGraphic as Image).color = new Color(1, 1, 1, 1);
    scrollView.verticalScrollbar.gameObject.GetComponent<Image>().sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
    scrollView.verticalScrollbar.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 1);
    (scrollView.verticalScrollbar.targetGraphic as Image).sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
    (scrollView.verticalScrollbar.targetGraphic as Image).color = new Color(1, 1, 1, 1);
    ScrollRect.viewport.gameObject.GetComponent<Image>().sprite = null;
    // These are looked up by child name, so the prefab must keep the names Scrollbar Vertical and
    // Scrollbar Horizontal.
    VerticalScrollbar = this.GetComponentInTree<Scrollbar>("Scrollbar Vertical");
    HorizontalScrollbar = this.GetComponentInTree<Scrollbar>("Scrollbar Horizontal");
    var block = new ColorBlock();

    // Prototype styling uses library highlight colors with an opaque black track. Otherwise the
    // factory button colors are used, and the track is the normal color at 20% alpha.
    if (Settings.UIType == Settings.UITypeSetting.Prototype) {
      block.normalColor = ColorLibrary.UIHighlightedDarker.ToColor();
      block.highlightedColor = ColorLibrary.UIHighlightedDarker.ToColor();
      block.pressedColor = ColorLibrary.UIHighlightedDarker.ToColor().Darken(0.5f);
      block.disabledColor = ColorLibrary.Disabled.ToColor();
      VerticalScrollbar.GetComponent<Image>().color = new Color(0, 0, 0, 1);
      HorizontalScrollbar.GetComponent<Image>().color = new Color(0, 0, 0, 1);
    } else {
      block.normalColor = UIFactory._ButtonColorNormal;
      block.highlightedColor = UIFactory._ButtonColorHighlighted;
      block.pressedColor = UIFactory._ButtonColorPressed;
      block.disabledColor = UIFactory._ButtonColorDisabled;
      VerticalScrollbar.GetComponent<Image>().color = block.normalColor.SetAlpha(0.2f);
      HorizontalScrollbar.GetComponent<Image>().color = block.normalColor.SetAlpha(0.2f);
    }

    block.colorMultiplier = 1.0f;
    VerticalScrollbar.colors = block;
    HorizontalScrollbar.colors = block;

    // Moving the border to first sibling makes it draw beneath the viewport and scrollbars. In
    // Prototype mode it starts fully transparent.
    var border = UIFactory.AddBorder(gameObject, false);
    border.transform.SetAsFirstSibling();
    BorderImage = border.GetComponent<Image>();
    if (Settings.UIType == Settings.UITypeSetting.Prototype)
      BorderImage.color = new Color(0, 0, 0, 0);
  }

  public void SetBorderColor(Color color) {
    BorderImage.color = color;
  }

  public void SetScrollBarColors(ColorBlock block, Color scrollBarBackground) {
    VerticalScrollbar.colors = block;
    VerticalScrollbar.GetComponent<Image>().color = scrollBarBackground;
    HorizontalScrollbar.colors = block;
    HorizontalScrollbar.GetComponent<Image>().color = scrollBarBackground;
  }

  public void SetBackgroundColor(Color color) {
    ScrollRect.gameObject.GetComponent<Image>().color = color;
  }

  public void ShowHorizontalScrollBar(bool value) => ScrollRect.horizontal = value;

  public void ShowVerticalScrollBar(bool value) => ScrollRect.vertical = value;

  public void SetContents(GameObject contents) {
    // Every existing viewport child is destroyed first, so the view holds one content object at a
    // time. The content is anchored and pivoted at its top-left corner, so size changes extend
    // right and down from there.
    Viewport.DestroyAllChildren();
    // Layout the contents
    var rectTransform = contents.GetComponent<RectTransform>();
    rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
    rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
    rectTransform.pivot = new Vector2(0.0f, 1.0f);

    // Place the object inside the viewport
    contents.SetParent(Viewport);
    ScrollRect.content = (RectTransform)contents.transform;
    // In normalized positions, horizontal 0 is the left edge and vertical 1 is the top, so new
    // contents start at the top left.
    ScrollRect.horizontalNormalizedPosition = 0.0f;
    ScrollRect.verticalNormalizedPosition = 1.0f;
  }

  public void SetPosition(float horizontal, float vertical) {
    ScrollRect.horizontalNormalizedPosition = horizontal;
    ScrollRect.verticalNormalizedPosition = vertical;
  }

  public void SetPositionTopLeft() => SetPosition(0.0f, 1.0f);

  public void SetPositionBottomLeft() => SetPosition(0.0f, 0.0f);
}
