using System;
using UnityEngine;
using UnityEngine.UI;

internal class IconStyledButtonController : StyledButtonControllerBase {
  /// <summary>
  /// This property returns the icon of the image.
  /// </summary>
  public Image Icon { get; private set; }

  /// <summary>
  /// This property sets or gets the margin.
  /// </summary>
  public float Margin {
    // Reads back the left anchor only, which matches the margin because the setter makes all sides
    // equal.
    get {
      return Icon.gameObject.GetComponent<RectTransform>().anchorMin.x;
    }

    // Clamps to 0..1 and insets all four sides equally, so 0.1 leaves the icon covering the middle
    // 80% of the button.
    set {
      value = Math.Max(0.0f, Math.Min(1.0f, value));
      UIFactory.SetCustomStretch(Icon.gameObject, value, value, 1 - value, 1 - value);
    }
  }

  protected override void Awake() {
    base.Awake();
    Icon = Content.AddComponent<Image>();
    UIFactory.SetCustomStretch(Icon.gameObject, 0.1f, 0.1f, 0.9f, 0.9f);
  }
}
