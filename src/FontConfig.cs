/*
 * Holds text sizing values and picks a font asset for the current UI scale.
 */
using System;
using TMPro;

/// <summary>
/// This class acts as a helper for loading font info.
/// </summary>
internal class FontConfig {
  private TMP_FontAsset[] FontByScaleFactor;

  public FontConfig(TMP_FontAsset[] fontByScaleFactorArr, float fontSize, float minimumPixelHeight, float lineSpacing) {
    FontByScaleFactor = fontByScaleFactorArr;
    FontSize = fontSize;
    MinimumPixelHeight = minimumPixelHeight;
    LineSpacing = lineSpacing;
  }

  /// <summary>
  /// Fills all four scale slots with the same font.
  /// </summary>
  public FontConfig(TMP_FontAsset font, float fontSize, float minimumPixelHeight, float lineSpacing) : this(new TMP_FontAsset[] { font, font, font, font }, fontSize, minimumPixelHeight, lineSpacing) { }

  public float FontSize { get; private set; }

  public float MinimumPixelHeight { get; private set; }

  public float LineSpacing { get; private set; }

  /// <summary>
  /// The index is the rounded multiplier minus one, so 1.0 gives entry 0 and 2.4 gives entry 1.
  /// Math.Round rounds halves to even, so 2.5 also gives entry 1.
  /// </summary>
  public TMP_FontAsset Font => FontByScaleFactor[(int)Math.Round(MainManager.UIScaleManager.ScaleMultiplier) - 1];
}
