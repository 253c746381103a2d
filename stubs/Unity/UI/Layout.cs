// Stand-in for Unity UI auto layout (LayoutElement, layout groups, ContentSizeFitter, LayoutRebuilder): the settings are kept; nothing is laid out.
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
    }

    public static class LayoutRebuilder
    {
        /// <summary>Layout is not computed, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
