using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using Color = UnityEngine.Color;

/// <summary>
/// This is a button class that renders text.
/// </summary>
internal class TextStyledButtonController : StyledButtonControllerBase {
  private TextRenderer TextRenderer;

  /// <summary>
  /// This property sets or gets the text of the button.
  /// </summary>
  public string Text {
      get => TextRenderer.text;
      set => TextRenderer.SetTextExt(value);
  }
  
  /// <summary>
  /// This property sets the contents of the button with the given LazyText.
  /// </summary>
  public LazyText LazyText { set => TextRenderer.SetText(value); }

  /// <summary>
  /// The renderer fills the whole content area; the text type and alignment chosen here are
  /// defaults that the setters below can replace.
  /// </summary>
  protected override void Awake() {
    base.Awake();
    TextRenderer = global::TextRenderer.CreateWithinContainer(Content);
    UIFactory.SetCustomStretch(TextRenderer.ContainerObject, 0f, 0f, 1f, 1f);
    TextRenderer.InitializeTextRenderer(null, TextType.UIA, TextAlignmentOptions.Center, null);
  }

  /// <summary>
  /// Re-initializes the renderer with its current text type and alignment, so only the game manager
  /// and link mode change.
  /// </summary>
  public void SetGameManager(GameManager gameManager, TextLinkMode linkMode = TextLinkMode.TooltipOnly) {
    TextRenderer.InitializeTextRenderer(gameManager, TextRenderer.TextType, TextRenderer.alignment, null, linkMode);
  }

  public void SetTextType(TextType textType) {
    TextRenderer.SetTextType(textType);
  }

  public void SetTextAlignment(TextAlignmentOptions alignment) {
    TextRenderer.alignment = alignment;
  }

  /// <summary>
  /// The game manager is set first, keeping the current link mode, because the tooltip is shown
  /// through it.
  /// </summary>
  public void SetTooltip(GameManager gameManager, LazyText tooltip) {
    SetGameManager(gameManager, TextRenderer.LinkMode);
    TextRenderer.SetTooltip(tooltip);
  }

  public void SetTooltip(GameManager gameManager, IDelayedText tooltip) {
    SetGameManager(gameManager, TextRenderer.LinkMode);
    TextRenderer.SetTooltip(tooltip);
  }

  public void HideTooltipHack() => TextRenderer.HideTooltip();

  public void SetColor(Color color) => TextRenderer.color = color;

  public void SetMargin(Vector4 margin) => TextRenderer.margin = margin;
}
