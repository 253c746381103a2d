/*
 * A grid layout that recomputes its cell size whenever its rectangle resizes. It fills the
 * constrained dimension and derives the other one from AspectRatio, taken as width over height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScalingGridLayoutGroup : GridLayoutGroup {
  public float AspectRatio;

  public static ScalingGridLayoutGroup Add(GameObject gameObject, Constraint constraint, int constraintCount, Vector2 spacing, float aspectRatio) {
    var result = gameObject.AddComponent<ScalingGridLayoutGroup>();
    result.constraint = constraint;
    result.constraintCount = constraintCount;
    result.spacing = spacing;
    result.AspectRatio = aspectRatio;
    return result;
  }

  protected override void OnRectTransformDimensionsChange() {
    base.OnRectTransformDimensionsChange();

    if (constraint == Constraint.FixedColumnCount) {
      // Example: width 300, horizontal padding 10, spacing 5 and three columns give (300 - 20 - 5)
      // / 3 ≈ 91.7 wide. With AspectRatio 2 the height is about 45.8.
      float x = (rectTransform.rect.width - padding.horizontal * 2 - spacing.x) / constraintCount;
      float y = x / AspectRatio;
      cellSize = new Vector2(x, y);
    } else if (constraint == Constraint.FixedRowCount) {
      float y = (rectTransform.rect.height - padding.vertical * 2 - spacing.y) / constraintCount;
      float x = y * AspectRatio;
      cellSize = new Vector2(x, y);
    }
  }
}
