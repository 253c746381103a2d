/*
 * Builds a text area that scrolls vertically. Awake creates a transparent scroll view that fills
 * this object, plus a stretched Content object with a vertical layout and a size fitter, and
 * places a TextRenderer inside Content. The public methods forward initialization, text and colors
 * to that renderer and scroll view.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

internal class ScrollableTextRenderer : ExtendedBehaviour {
  private ScrollViewController ScrollView;
  private TextRenderer TextRenderer;

  private void Awake() {
    name = "Scrollable Text Renderer";

    if (gameObject.GetComponent<RectTransform>() == null) {
      gameObject.AddComponent<RectTransform>();
    }

    // This first renderer is replaced in the field further down, so later calls reach the renderer
    // inside Content, not this one.
    TextRenderer = global::TextRenderer.CreateWithinContainer(gameObject);
    UIFactory.SetCustomStretch(TextRenderer.ContainerObject, 0f, 0f, 1f, 1f);
    ScrollView = ScrollViewController.Create(gameObject);
    ScrollView.SetBackgroundColor(new Color(0, 0, 0, 0));
    ScrollView.SetBorderColor(new Color(0, 0, 0, 0));

    var normal = new ColorBlock {
      normalColor = ColorLibrary.UIHighlightedDarker.ToColor(),
      highlightedColor = ColorLibrary.UIHighlightedDarker.ToColor(),
      pressedColor = ColorLibrary.UIHighlightedDarker.ToColor().Darken(0.5f),
      disabledColor = ColorLibrary.Disabled.ToColor(),
      colorMultiplier = 1.0f
    };
    ScrollView.SetScrollBarColors(normal, new Color(0, 0, 0, 1));

    UIFactory.SetCustomStretch(ScrollView.gameObject, 0f, 0f, 1f, 1f);
    var content = UIFactory.CreateEmpty("Content");
    ((RectTransform)content.transform).anchorMin = new Vector2(0, 1);
    ((RectTransform)content.transform).anchorMax = new Vector2(1, 1);
    ((RectTransform)content.transform).pivot = new Vector2(0, 1);
    ((RectTransform)content.transform).offsetMin = new Vector2(0, 0);
    ((RectTransform)content.transform).offsetMax = new Vector2(0, 0);
    UIFactory.AddLayoutGroup<VerticalLayoutGroup>(content, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true, true, true, 0f);
    TextRenderer = UIFactory.CreateWithComponent<TextRenderer>(content);
    ScrollView.SetContents(content);
    // This stretches Content again after SetContents, which had set its anchors to the top-left
    // corner.
    UIFactory.SetCustomStretch(content, 0f, 0f, 1f, 1f);
    // Preferred-size vertical fitting makes Content as tall as its text, which gives the scroll
    // view something to scroll.
    UIFactory.AddContentSizeFitter(content, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
  }

  public void InitializeScrollableTextRenderer(GameManager gameManager, TextType textType, TextAlignmentOptions alignment, LazyText text = null, TextLinkMode linkMode = TextLinkMode.Inactive) =>
    TextRenderer.InitializeTextRenderer(gameManager, textType, alignment, text, linkMode);

  public void SetText(LazyText text) => TextRenderer.SetText(text);

  public void ScrollToBottomLeft() {
    // The layout is rebuilt first so the content height reflects the latest text; otherwise the
    // bottom position would be computed from the old size.
    LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollView.gameObject.GetComponent<RectTransform>());
    ScrollView.SetPositionBottomLeft();
  }

  public void SetBackgroundColor(Color color) {
    ScrollView.SetBackgroundColor(color);
  }

  public void SetBorderColor(Color color) {
    ScrollView.SetBorderColor(color);
  }
}
