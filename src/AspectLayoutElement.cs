/*
 * Sets preferred height to the current rect width divided by AspectRatio, keeping a fixed shape.
 */
using UnityEngine;
using UnityEngine.UI;

class AspectLayoutElement : LayoutElement
{
	public float AspectRatio;

	public override void CalculateLayoutInputVertical()
	{
		float width = ((RectTransform) gameObject.transform).rect.width;
		minWidth = 0;
		preferredHeight = width / AspectRatio;
		flexibleWidth = 0;
	}
}
