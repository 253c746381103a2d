// Stand-in for UnityEngine.UI.ScrollRect: keeps its parts and settings; normalized positions move the content within the viewport.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Handles no drag or scroll-wheel events and never updates its scrollbars or applies
    /// movementType, unlike Unity's ScrollRect.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public MovementType movementType { get; set; } = MovementType.Elastic;

        public float scrollSensitivity { get; set; } = 1;

        public Scrollbar horizontalScrollbar { get; set; }

        public Scrollbar verticalScrollbar { get; set; }

        /// <summary>0 shows the content's left edge, 1 its right edge.</summary>
        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        /// <summary>0 shows the content's bottom edge, 1 its top edge.</summary>
        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private RectTransform ViewRect => viewport != null ? viewport : (RectTransform)transform;

        /// <summary>The content's lower edge and size on an axis, in the viewport's space.</summary>
        private (float, float) ContentSpan(int axis)
        {
            // Reads the content's localPosition and localScale as its place in the viewport, which
            // holds only for a direct, unrotated child; Unity measures the content's bounds
            // through both transforms.
            Rect r = content.rect;
            float scale = axis == 0 ? content.localScale.x : content.localScale.y;
            float position = axis == 0 ? content.localPosition.x : content.localPosition.y;
            return (position + (axis == 0 ? r.xMin : r.yMin) * scale, (axis == 0 ? r.width : r.height) * scale);
        }

        private float GetNormalizedPosition(int axis)
        {
            if (content == null)
            {
                return 0;
            }

            Rect view = ViewRect.rect;
            (float contentMin, float contentSize) = ContentSpan(axis);
            float viewMin = axis == 0 ? view.xMin : view.yMin;
            float hidden = contentSize - (axis == 0 ? view.width : view.height);

            if (hidden <= 0)
            {
                return viewMin > contentMin ? 1 : 0;
            }

            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (content == null)
            {
                return;
            }

            Rect view = ViewRect.rect;
            (float contentMin, float contentSize) = ContentSpan(axis);
            float viewMin = axis == 0 ? view.xMin : view.yMin;
            float hidden = contentSize - (axis == 0 ? view.width : view.height);
            float offset = viewMin - value * hidden - contentMin;
            Vector2 position = content.anchoredPosition;
            position[axis] += offset;
            content.anchoredPosition = position;
        }
    }
}
