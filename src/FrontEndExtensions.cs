using System;
using System.Text;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Extension methods the front end uses on Unity's objects, on the engine's colours, geometry and
/// updates, and on parameter strings.
/// </summary>
internal static class FrontEndExtensions
{
    #region GameObject and Transform

    public static T GetAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// Keeps the local position, rotation and scale, as UI objects need; a null parent makes the
    /// object a root.
    /// </summary>
    public static void SetParent(this GameObject gameObject, GameObject parent)
    {
        gameObject.transform.SetParent(parent == null ? null : parent.transform, false);
    }

    /// <summary>
    /// Null for a root object.
    /// </summary>
    public static GameObject GetParent(this GameObject gameObject)
    {
        Transform parent = gameObject.transform.parent;
        return parent == null ? null : parent.gameObject;
    }

    /// <summary>
    /// Destroyed at the end of the frame, as Object.Destroy does.
    /// </summary>
    public static void DestroyAllChildren(this GameObject gameObject)
    {
        for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(gameObject.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The component T on the first object named childName below this one, searched depth first;
    /// null when there is no such object or it has no T.
    /// </summary>
    public static T GetComponentInTree<T>(this GameObject gameObject, string childName)
    {
        Transform child = gameObject.transform.FindChildInHierarchy(childName);
        return child == null ? default(T) : child.GetComponent<T>();
    }

    /// <summary>
    /// The first transform named name below this one, searched depth first, or null.
    /// </summary>
    public static Transform FindChildInHierarchy(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == name)
            {
                return child;
            }

            Transform found = child.FindChildInHierarchy(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static RectTransform AsRectTransform(this Transform transform)
    {
        return transform as RectTransform;
    }

    /// <summary>
    /// True for null and for a destroyed object, as Unity's == tells them.
    /// </summary>
    public static bool IsNull(this Object obj)
    {
        return obj == null;
    }

    #endregion

    #region Image, LayoutElement, layout groups

    public static Image SetConcise(this Image image, Color color, Sprite sprite = null, Material material = null, Image.Type type = Image.Type.Simple)
    {
        image.color = color;
        image.sprite = sprite;
        image.material = material;
        image.type = type;
        return image;
    }

    public static Image SetConcise(this Image image, Color color, Sprite sprite, Image.Type type)
    {
        return image.SetConcise(color, sprite, null, type);
    }

    /// <summary>
    /// Shows an engine icon: its sprite by ID, tinted with its colour.
    /// </summary>
    public static Image SetConcise(this Image image, IImage engineImage)
    {
        return image.SetConcise(engineImage.Color.ToColor(), MainManager.ResourceManager.GetImage(engineImage.ID));
    }

    /// <summary>
    /// A value of -1 leaves that size unset.
    /// </summary>
    public static LayoutElement SetConcise(this LayoutElement layoutElement, float minWidth = -1f, float minHeight = -1f,
        float preferredWidth = -1f, float preferredHeight = -1f, float flexibleWidth = -1f, float flexibleHeight = -1f,
        bool ignoreLayout = false)
    {
        layoutElement.minWidth = minWidth;
        layoutElement.minHeight = minHeight;
        layoutElement.preferredWidth = preferredWidth;
        layoutElement.preferredHeight = preferredHeight;
        layoutElement.flexibleWidth = flexibleWidth;
        layoutElement.flexibleHeight = flexibleHeight;
        layoutElement.ignoreLayout = ignoreLayout;
        return layoutElement;
    }

    /// <summary>
    /// The bools are, in order: children expand to fill the width, the height; the group sets the
    /// children's width, height. A null padding keeps the current one.
    /// </summary>
    public static T SetConcise<T>(this T layoutGroup, RectOffset padding = null, TextAnchor childAlignment = TextAnchor.UpperLeft,
        bool forceExpandWidth = true, bool forceExpandHeight = true, bool childControlWidth = true, bool childControlHeight = true,
        float spacing = 0f) where T : HorizontalOrVerticalLayoutGroup
    {
        if (padding != null)
        {
            layoutGroup.padding = padding;
        }
        layoutGroup.childAlignment = childAlignment;
        layoutGroup.childForceExpandWidth = forceExpandWidth;
        layoutGroup.childForceExpandHeight = forceExpandHeight;
        layoutGroup.childControlWidth = childControlWidth;
        layoutGroup.childControlHeight = childControlHeight;
        layoutGroup.spacing = spacing;
        return layoutGroup;
    }

    #endregion

    #region Colours

    /// <summary>
    /// Moves the colour towards black by amount (0 keeps it, 1 gives black); alpha is kept.
    /// </summary>
    public static Color Darken(this Color color, float amount)
    {
        return new Color(color.r * (1f - amount), color.g * (1f - amount), color.b * (1f - amount), color.a);
    }

    /// <summary>
    /// Moves the colour towards white by amount (0 keeps it, 1 gives white); alpha is kept.
    /// </summary>
    public static Color Brighten(this Color color, float amount)
    {
        return new Color(color.r + (1f - color.r) * amount, color.g + (1f - color.g) * amount, color.b + (1f - color.b) * amount, color.a);
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    /// <summary>
    /// As the engine's RGBColor.ToHex: "RRGGBB", or "RRGGBBAA" when not opaque.
    /// </summary>
    public static string ToHex(this Color color)
    {
        return color.ToColor().ToHex();
    }

    public static RGBColor ToColor(this Color color)
    {
        return new RGBColor(ToChannel(color.r), ToChannel(color.g), ToChannel(color.b), ToChannel(color.a));
    }

    public static Color ToColor(this RGBColor color)
    {
        return new Color(color.Red / 255f, color.Green / 255f, color.Blue / 255f, color.Alpha / 255f);
    }

    /// <summary>
    /// The flag's main colour with the given alpha.
    /// </summary>
    public static Color GetPrimaryColor(this HouseFlag flag, float alpha)
    {
        return flag.PrimaryColor.ToColor().SetAlpha(alpha);
    }

    private static int ToChannel(float value)
    {
        return (int)Math.Round(Mathf.Clamp01(value) * 255f);
    }

    #endregion

    #region Geometry and pointer

    public static UISize ToUISize(this Vector2 size)
    {
        return new UISize(size.x, size.y);
    }

    public static Rect ToRect(this UIRect rect)
    {
        return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
    }

    public static UIRect ToUIRect(this Rect rect)
    {
        return new UIRect(rect.x, rect.y, rect.width, rect.height);
    }

    public static Vector2 ToVector2(this UIPoint point)
    {
        return new Vector2(point.X, point.Y);
    }

    /// <summary>
    /// The system's place in the map's world space, on the plane z = 0: ten world units a map unit,
    /// the scale the map's star sizes, camera distances and label fades are set for.
    /// </summary>
    public static Vector3 GetPosition(this StarSystemView starSystem)
    {
        return new Vector3(starSystem.Position.X * 10f, starSystem.Position.Y * 10f, 0f);
    }

    public static PointerData ToPointerData(this PointerEventData eventData)
    {
        return new PointerData(eventData.button == PointerEventData.InputButton.Right, eventData.position.x, eventData.position.y);
    }

    #endregion

    #region Updates and strings

    /// <summary>
    /// The update's scene picture: the sprite named after the update (Resources/UpdateImages/), or
    /// null when there is none.
    /// </summary>
    public static Sprite GetSceneSprite(this VisibleUpdate update)
    {
        return MainManager.ResourceManager.GetImage(update.Name);
    }

    /// <summary>
    /// The parameter text under this key.
    /// </summary>
    public static string GetString(this string key)
    {
        return Parameters.GetString(key);
    }

    /// <summary>
    /// Replaces named placeholders: "{Title} ({Text})".Format("Title", a, "Text", b). Arguments come
    /// in name, value pairs.
    /// </summary>
    public static string Format(this string text, params object[] namesAndValues)
    {
        StringBuilder builder = new StringBuilder(text);
        for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
        {
            builder.Replace("{" + namesAndValues[i] + "}", namesAndValues[i + 1] == null ? string.Empty : namesAndValues[i + 1].ToString());
        }
        return builder.ToString();
    }

    #endregion
}
