// Stand-in for Unity UI auto layout (LayoutElement, layout groups, ContentSizeFitter, LayoutRebuilder): the settings are kept; only a ContentSizeFitter sizes its rect.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public virtual bool ignoreLayout { get; set; }

        public virtual float minWidth { get; set; } = -1;

        public virtual float minHeight { get; set; } = -1;

        public virtual float preferredWidth { get; set; } = -1;

        public virtual float preferredHeight { get; set; } = -1;

        public virtual float flexibleWidth { get; set; } = -1;

        public virtual float flexibleHeight { get; set; } = -1;

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();

        public TextAnchor childAlignment { get; set; }

        protected RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        public bool childForceExpandWidth { get; set; } = true;

        public bool childForceExpandHeight { get; set; } = true;

        public bool childControlWidth { get; set; } = true;

        public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);

        public Vector2 spacing { get; set; }

        public Constraint constraint { get; set; }

        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }

        public FitMode verticalFit { get; set; }

        /// <summary>Unity's layout pass, here once a frame: a fitted axis takes the preferred size of what the object holds.</summary>
        private void LateUpdate()
        {
            RectTransform rect = (RectTransform)transform;

            if (horizontalFit == FitMode.PreferredSize)
            {
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, LayoutSizes.Preferred(rect, 0, 0));
            }

            if (verticalFit == FitMode.PreferredSize)
            {
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LayoutSizes.Preferred(rect, 1, rect.rect.width));
            }
        }
    }

    /// <summary>
    /// Unity's LayoutUtility.GetPreferredSize, estimated: a LayoutElement's own size, else a vertical or
    /// horizontal layout group's from its children, else a text's estimate; at least the element's minimum.
    /// </summary>
    internal static class LayoutSizes
    {
        /// <param name="axis">0 for the width, 1 for the height.</param>
        /// <param name="width">The width the object is laid out at, which a text wraps at for its height.</param>
        internal static float Preferred(RectTransform rect, int axis, float width)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            bool hasElement = element != null && element.enabled;
            float min = hasElement ? (axis == 0 ? element.minWidth : element.minHeight) : -1;
            float preferred = hasElement ? (axis == 0 ? element.preferredWidth : element.preferredHeight) : -1;
            return Math.Max(min, preferred >= 0 ? preferred : Content(rect, axis, width));
        }

        private static float Content(RectTransform rect, int axis, float width)
        {
            HorizontalOrVerticalLayoutGroup group = rect.GetComponent<HorizontalOrVerticalLayoutGroup>();
            TMP_Text text = rect.GetComponent<TMP_Text>();

            if (group != null && group.enabled)
            {
                bool isVertical = group is VerticalLayoutGroup;
                bool controls = axis == 0 ? group.childControlWidth : group.childControlHeight;
                List<float> sizes = new List<float>();

                foreach (RectTransform child in rect.Children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf))
                {
                    if (!(child.GetComponent<LayoutElement>() is LayoutElement e && e.enabled && e.ignoreLayout))
                    {
                        // A vertical group that sets its children's widths gives each its own inner width.
                        float childWidth = isVertical && group.childControlWidth ? width - group.padding.horizontal : child.rect.width;
                        sizes.Add(controls ? Preferred(child, axis, childWidth) : child.sizeDelta[axis]);
                    }
                }

                float padding = axis == 0 ? group.padding.horizontal : group.padding.vertical;
                return padding + (sizes.Count == 0 ? 0 : isVertical == (axis == 1) ? sizes.Sum() + group.spacing * (sizes.Count - 1) : sizes.Max());
            }

            if (text != null && text.enabled)
            {
                return axis == 0 ? text.GetPreferredValues(0, 0).x : text.GetPreferredValues(width, 0).y;
            }

            return 0;
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Layout is not computed, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
