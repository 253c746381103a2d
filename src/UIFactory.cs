using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds RectTransform UI: empty objects and components, sizes, anchored positions and stretches,
/// layout groups, fitters, layout elements, canvas groups and borders, and the shared sprites,
/// materials and colours. Every size and position is in canvas units, i.e. in the scaled space of
/// UIScaleManager (a canvas's scaleFactor turns them into pixels), so callers that start from
/// screen pixels divide by the scale multiplier first.
/// </summary>
internal static class UIFactory
{
    #region Shared resources

    /// <summary>
    /// Read through the resource manager on each use, so nothing is loaded before MainManager has
    /// created it.
    /// </summary>
    public static Sprite _BorderSprite => MainManager.ResourceManager.GetImage("border2px");

    public static Sprite _TooltipBorderSpriteThin => MainManager.ResourceManager.GetImage("border1px");

    public static Material _NormalBlur => MainManager.ResourceManager.GetMaterial("Menu Background");

    public static Material _DarkBlur => MainManager.ResourceManager.GetMaterial("WindowBackgroundBlur");

    public static readonly Color _TextNormalColor = ColorLibrary.TextNormal.ToColor();

    /// <summary>
    /// Text that stands out from normal text, such as headers inside tooltips.
    /// </summary>
    public static readonly Color _TextFixedColor = ColorLibrary.TextHighlighted.ToColor();

    public static readonly Color _ButtonColorNormal = new Color(1f, 1f, 1f, 0.0625f);
    public static readonly Color _ButtonColorHighlighted = new Color(1f, 0.5f, 0f, 0.5f);
    public static readonly Color _ButtonColorPressed = new Color(1f, 0.5f, 0f, 0.25f);
    public static readonly Color _ButtonColorDisabled = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Seconds the pointer rests on a target before its tooltip shows.
    /// </summary>
    public const float _TooltipDelayTime = 0.5f;

    /// <summary>
    /// A tooltip's top-left corner sits this far from the mouse: right of it and below it.
    /// </summary>
    public static readonly Vector2 _OffsetFromMousePosition = new Vector2(16f, -24f);

    #endregion

    #region Creation

    /// <summary>
    /// A new object with a RectTransform, under parent (a root object when parent is null).
    /// </summary>
    public static GameObject CreateEmpty(string name, GameObject parent = null)
    {
        GameObject gameObject = new GameObject(name, typeof(RectTransform));
        gameObject.SetParent(parent);
        return gameObject;
    }

    public static GameObject CreateEmpty(GameObject parent)
    {
        return CreateEmpty("GameObject", parent);
    }

    /// <summary>
    /// The object is parented before the component is added, so the component's Awake already
    /// finds its parent.
    /// </summary>
    public static T CreateWithComponent<T>(string name, GameObject parent) where T : Component
    {
        return CreateEmpty(name, parent).AddComponent<T>();
    }

    public static T CreateWithComponent<T>(this GameObject parent) where T : Component
    {
        return CreateWithComponent<T>(typeof(T).Name, parent);
    }

    #endregion

    #region Size and position

    public static void SetSize(this GameObject gameObject, Vector2 size)
    {
        SetSize(gameObject, size.x, size.y);
    }

    /// <summary>
    /// Works with any anchors: the rect takes this size around its pivot.
    /// </summary>
    public static void SetSize(this GameObject gameObject, float width, float height)
    {
        RectTransform rectTransform = gameObject.GetAddComponent<RectTransform>();
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    /// <summary>
    /// Sets the width only; the height is left to whatever sizes it (a fitter, a layout).
    /// </summary>
    public static void SetSize(this GameObject gameObject, float width)
    {
        gameObject.GetAddComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    /// <summary>
    /// Places the object at rect in its parent's space, measured from the parent's bottom-left
    /// corner with y going up. The parent's size does not move it.
    /// </summary>
    public static void SetPositionInFixedParent(this GameObject gameObject, Rect rect)
    {
        SetAnchoredPosition(gameObject, new Vector2(0f, 0f), rect.position);
        gameObject.GetComponent<RectTransform>().sizeDelta = rect.size;
    }

    /// <summary>
    /// Stretches the object over the whole parent.
    /// </summary>
    public static void SetCustomStretch(this GameObject gameObject)
    {
        SetCustomStretch(gameObject, 0f, 0f, 1f, 1f);
    }

    /// <summary>
    /// Stretches the object between two fractions of the parent's rect, from the bottom-left
    /// (0, 0) to the top-right (1, 1).
    /// </summary>
    public static void SetCustomStretch(this GameObject gameObject, float minX, float minY, float maxX, float maxY)
    {
        RectTransform rectTransform = gameObject.GetAddComponent<RectTransform>();
        rectTransform.anchorMin = new Vector2(minX, minY);
        rectTransform.anchorMax = new Vector2(maxX, maxY);
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Stretches the object over the part of its parent that rect is of reference, both measured
    /// from the bottom-left. Example: rect (0, 40, 100, 20) of reference (0, 0, 100, 100) covers
    /// the full width between 40% and 60% of the height, whatever the parent's size.
    /// </summary>
    public static void SetCustomStretch(this GameObject gameObject, Rect reference, Rect rect)
    {
        SetCustomStretch(gameObject,
            (rect.xMin - reference.xMin) / reference.width,
            (rect.yMin - reference.yMin) / reference.height,
            (rect.xMax - reference.xMin) / reference.width,
            (rect.yMax - reference.yMin) / reference.height);
    }

    /// <summary>
    /// Pins the object's top-left corner to the parent's top-left corner, offset by (x, y); y goes
    /// up, so a point below the top edge has a negative y. A width or height of -1 keeps the
    /// current one.
    /// </summary>
    public static void SetPositionFromTopLeft(this GameObject gameObject, float x, float y, float width = -1f, float height = -1f)
    {
        SetAnchoredPosition(gameObject, new Vector2(0f, 1f), new Vector2(x, y));

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        if (width >= 0f)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
        if (height >= 0f)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }

    /// <summary>
    /// Pins the middle of the object's top edge to the middle of the parent's top edge.
    /// </summary>
    public static void SetPositionFromTopMiddle(this GameObject gameObject, float x, float y)
    {
        SetAnchoredPosition(gameObject, new Vector2(0.5f, 1f), new Vector2(x, y));
    }

    public static void SetPositionFromBottomLeft(this GameObject gameObject, float x, float y)
    {
        SetAnchoredPosition(gameObject, new Vector2(0f, 0f), new Vector2(x, y));
    }

    /// <summary>
    /// Pins the object's bottom-right corner to the parent's; a positive x moves it right.
    /// </summary>
    public static void SetPositionFromBottomRight(this GameObject gameObject, float x, float y)
    {
        SetAnchoredPosition(gameObject, new Vector2(1f, 0f), new Vector2(x, y));
    }

    public static void SetPositionFromBottomMiddle(this GameObject gameObject, float x, float y)
    {
        SetAnchoredPosition(gameObject, new Vector2(0.5f, 0f), new Vector2(x, y));
    }

    /// <summary>
    /// Centres the object on the parent's centre, offset by (x, y).
    /// </summary>
    public static void SetAtMidpoint(this GameObject gameObject, float x, float y)
    {
        SetAnchoredPosition(gameObject, new Vector2(0.5f, 0.5f), new Vector2(x, y));
    }

    /// <summary>
    /// Anchors and pivot on the same point of the parent and of the object, so position is the
    /// distance between the two and the size stays as it is.
    /// </summary>
    private static void SetAnchoredPosition(GameObject gameObject, Vector2 anchor, Vector2 position)
    {
        RectTransform rectTransform = gameObject.GetAddComponent<RectTransform>();
        Vector2 size = rectTransform.rect.size;
        rectTransform.anchorMin = anchor;
        rectTransform.anchorMax = anchor;
        rectTransform.pivot = anchor;
        rectTransform.sizeDelta = size;
        rectTransform.anchoredPosition = position;
    }

    #endregion

    #region Layout

    /// <summary>
    /// Adds a horizontal or vertical layout group. The bools are, in order: children expand to
    /// fill the width, the height; the group sets the children's width, height.
    /// </summary>
    public static T AddLayoutGroup<T>(this GameObject gameObject, RectOffset padding = null, TextAnchor childAlignment = TextAnchor.UpperLeft,
        bool forceExpandWidth = true, bool forceExpandHeight = true, bool childControlWidth = true, bool childControlHeight = true,
        float spacing = 0f) where T : HorizontalOrVerticalLayoutGroup
    {
        return gameObject.AddComponent<T>().SetConcise(padding, childAlignment, forceExpandWidth, forceExpandHeight,
            childControlWidth, childControlHeight, spacing);
    }

    /// <summary>
    /// The same, for callers that name the size control controlWidth and controlHeight.
    /// </summary>
    public static T AddLayoutGroup<T>(this GameObject gameObject, TextAnchor childAlignment, bool controlWidth, bool controlHeight)
        where T : HorizontalOrVerticalLayoutGroup
    {
        return AddLayoutGroup<T>(gameObject, null, childAlignment, childControlWidth: controlWidth, childControlHeight: controlHeight);
    }

    /// <summary>
    /// The same, for callers that set only the height control and expansion.
    /// </summary>
    public static T AddLayoutGroup<T>(this GameObject gameObject, bool childControlHeight, bool childForceExpandHeight, float spacing = 0f)
        where T : HorizontalOrVerticalLayoutGroup
    {
        return AddLayoutGroup<T>(gameObject, forceExpandHeight: childForceExpandHeight, childControlHeight: childControlHeight, spacing: spacing);
    }

    /// <summary>
    /// By default the object keeps the width it is given and takes its content's preferred height.
    /// </summary>
    public static ContentSizeFitter AddContentSizeFitter(this GameObject gameObject,
        ContentSizeFitter.FitMode fitModeWidth = ContentSizeFitter.FitMode.Unconstrained,
        ContentSizeFitter.FitMode fitModeHeight = ContentSizeFitter.FitMode.PreferredSize)
    {
        ContentSizeFitter fitter = gameObject.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = fitModeWidth;
        fitter.verticalFit = fitModeHeight;
        return fitter;
    }

    /// <summary>
    /// A value of -1 leaves that size unset, as LayoutElement itself does.
    /// </summary>
    public static LayoutElement AddLayoutElement(this GameObject gameObject, float preferredWidth = -1f, float preferredHeight = -1f)
    {
        return gameObject.AddComponent<LayoutElement>().SetConcise(preferredWidth: preferredWidth, preferredHeight: preferredHeight);
    }

    public static LayoutElement AddLayoutElement(this GameObject gameObject, float minWidth, float minHeight, float preferredWidth,
        float preferredHeight, float flexibleWidth, float flexibleHeight)
    {
        return gameObject.AddComponent<LayoutElement>().SetConcise(minWidth, minHeight, preferredWidth, preferredHeight,
            flexibleWidth, flexibleHeight);
    }

    public static LayoutElement AddLayoutElement(this GameObject gameObject, bool ignoreLayout, float minWidth, float minHeight,
        float preferredWidth, float preferredHeight, float flexibleWidth, float flexibleHeight)
    {
        return gameObject.AddComponent<LayoutElement>().SetConcise(minWidth, minHeight, preferredWidth, preferredHeight,
            flexibleWidth, flexibleHeight, ignoreLayout);
    }

    /// <summary>
    /// For callers that name the sizes element*; elementFlexibleWidth lets the object take the
    /// width left over in its row.
    /// </summary>
    public static LayoutElement AddLayoutElement(this GameObject gameObject, bool elementFlexibleWidth = false,
        float elementMinimumWidth = -1f, float elementMinimumHeight = -1f, float elementPreferredWidth = -1f, float elementPreferredHeight = -1f)
    {
        return gameObject.AddComponent<LayoutElement>().SetConcise(elementMinimumWidth, elementMinimumHeight,
            elementPreferredWidth, elementPreferredHeight, elementFlexibleWidth ? 1f : -1f);
    }

    public static CanvasGroup AddCanvasGroup(this GameObject gameObject, float alpha, bool interactable, bool blocksRaycasts, bool ignoreParentGroups)
    {
        CanvasGroup canvasGroup = gameObject.AddComponent<CanvasGroup>();
        canvasGroup.alpha = alpha;
        canvasGroup.interactable = interactable;
        canvasGroup.blocksRaycasts = blocksRaycasts;
        canvasGroup.ignoreParentGroups = ignoreParentGroups;
        return canvasGroup;
    }

    /// <summary>
    /// Adds a black sliced border over the whole object as its last child. With raycastTarget
    /// false, pointer events pass through the border to what lies beneath it.
    /// </summary>
    public static GameObject AddBorder(this GameObject gameObject, bool raycastTarget)
    {
        Image border = CreateWithComponent<Image>("Border", gameObject)
            .SetConcise(Color.black, _BorderSprite, null, Image.Type.Sliced);
        border.raycastTarget = raycastTarget;
        SetCustomStretch(border.gameObject);
        return border.gameObject;
    }

    #endregion
}
