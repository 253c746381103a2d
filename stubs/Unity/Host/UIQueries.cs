// Stand-in for what Unity's canvas system decides per object: raycast blocking, visibility, interactability and sorting.
using UnityEngine.UI;

namespace UnityEngine.Host
{
    internal static class UIQueries
    {
        /// <summary>False under a CanvasGroup that blocks no raycasts, a disabled Canvas, or a mask whose rect leaves the point out.</summary>
        internal static bool ReceivesRaycasts(GameObject gameObject, Vector2 position)
        {
            bool groupsCount = true;

            for (Transform t = gameObject.transform; t != null; t = t.parent)
            {
                GameObject g = t.gameObject;
                CanvasGroup group = g.GetComponent<CanvasGroup>();

                if (groupsCount && group != null && group.enabled)
                {
                    if (!group.blocksRaycasts)
                    {
                        return false;
                    }

                    groupsCount = !group.ignoreParentGroups;
                }

                Canvas canvas = g.GetComponent<Canvas>();

                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }

                if (g != gameObject && t is RectTransform rect && (IsEnabled(g.GetComponent<Mask>()) || IsEnabled(g.GetComponent<RectMask2D>()))
                    && !RectTransformUtility.RectangleContainsScreenPoint(rect, position))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>True when a CanvasGroup with alpha 0 or a disabled Canvas hides the object.</summary>
        internal static bool IsHidden(GameObject gameObject)
        {
            CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
            Canvas canvas = gameObject.GetComponent<Canvas>();
            return (group != null && group.enabled && group.alpha <= 0) || (canvas != null && !canvas.enabled);
        }

        /// <summary>False when a CanvasGroup above (up to one that ignores its parents) is not interactable.</summary>
        internal static bool GroupsAllowInteraction(GameObject gameObject)
        {
            for (Transform t = gameObject.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();

                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }

                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }

            return true;
        }

        /// <summary>The sorting order of the nearest canvas that sorts on its own: one with overrideSorting, else the root canvas (0 outside canvases).</summary>
        internal static int SortingOrder(GameObject gameObject)
        {
            int order = 0;

            for (Transform t = gameObject.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.gameObject.GetComponent<Canvas>();

                if (canvas != null)
                {
                    order = canvas.sortingOrder;

                    if (canvas.overrideSorting)
                    {
                        return order;
                    }
                }
            }

            return order;
        }

        private static bool IsEnabled(Behaviour behaviour)
        {
            return behaviour != null && behaviour.enabled;
        }
    }
}
