// Stand-in for UnityEngine.EventSystems: EventSystem (current, RaycastAll over the UI graphics), event data and RaycastResult.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem CurrentValue;

        /// <summary>The event system of the scene (the last one enabled).</summary>
        public static EventSystem current
        {
            get { return CurrentValue != null && CurrentValue.isActiveAndEnabled ? CurrentValue : (CurrentValue = FindObjectOfType<EventSystem>()); }
        }

        protected override void OnEnable()
        {
            CurrentValue = this;
        }

        /// <summary>
        /// The active objects with a raycast-target Graphic whose rect (and every masking ancestor's) contains
        /// the pointer, front first: higher canvas sortingOrder first, then later in drawing order (later
        /// siblings and deeper children are drawn over). Objects under a CanvasGroup that blocks no
        /// raycasts, or under a disabled Canvas, are skipped.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.AddRange(Raycast(eventData.position).Select(g => new RaycastResult { gameObject = g }));
        }

        internal static List<GameObject> Raycast(Vector2 position)
        {
            List<(GameObject, int, int)> hits = new List<(GameObject, int, int)>();
            int drawIndex = 0;

            foreach (GameObject gameObject in SceneState.AllActiveObjects())
            {
                drawIndex++;
                Graphic graphic = gameObject.GetComponent<Graphic>();

                if (graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget && gameObject.transform is RectTransform rect
                    && RectTransformUtility.RectangleContainsScreenPoint(rect, position) && UIQueries.ReceivesRaycasts(gameObject, position))
                {
                    hits.Add((gameObject, UIQueries.SortingOrder(gameObject), drawIndex));
                }
            }

            return hits.OrderByDescending(h => h.Item2).ThenByDescending(h => h.Item3).Select(h => h.Item1).ToList();
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        /// <summary>Screen pixels from the bottom left.</summary>
        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        public int pointerId { get; set; } = -1;

        public bool dragging { get; set; }

        public int clickCount { get; set; }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    /// <summary>Stands for the event-trigger component, which one file imports statically without using its members.</summary>
    public class EventTrigger : MonoBehaviour
    {
    }
}
