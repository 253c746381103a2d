/*
 * Runs one drag at a time, owned by the handler held in Handler; calls from any other handler are
 * ignored. While a drag runs it shows a copy of the entity card under the pointer and sends hover
 * enter and exit calls to IEntityDragListener components under the pointer. On release it sends a
 * drop to each listener still under the pointer. Clear, OnEndDrag and loss of application focus
 * all send hover exits to the entered listeners and hide the card.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Controller that provides the draggable needed for the EntityDragHandler.
/// </summary>
internal class EntityDraggingController : ExtendedBehaviour
{
    /// <summary>
    /// Floating card that is 48 units tall, with its width taken from the card aspect ratio. It is
    /// always centred on the pointer.
    /// </summary>
    private static readonly Vector2 CardSize = new Vector2(EntityCardController.AspectRatio * 48, 48);

    private GameManager GameManager;
    private EntityCardController Card;

    private EntityDragHandler Handler;
    private EntityView Entity;

    /// <summary>
    /// EnteredList keeps the listeners that have received an enter call across drag events.
    /// CurrentList is rebuilt on each OnDrag so the two can be compared to find exits.
    /// </summary>
    private List<IEntityDragListener> EnteredList = new List<IEntityDragListener>();
    private List<IEntityDragListener> CurrentList = new List<IEntityDragListener>();
    private List<RaycastResult> Results = new List<RaycastResult>();

    public EntityDraggingController()
    {
    }

    private void Awake()
    {
        Card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
    }

    public void InitializeEntityDraggingController(GameManager gameManager)
    {
        GameManager = gameManager;

        // The card is created in Awake, so this has to run after Awake.
        Card.InitializeEntityCardController(GameManager, false, false);
        Card.gameObject.SetActive(false);
    }

    /// <summary>
    /// When the application loses focus the drag is abandoned without a drop, because the pointer
    /// release may never arrive.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            for (var i = 0; i < EnteredList.Count; i++)
            {
                EnteredList[i].OnEntityHoverExit(Entity);
            }
            EnteredList.Clear();

            Card.gameObject.SetActive(false);
            Handler = null;
            Entity = null;
        }
    }

    public void OnBeginDrag(PointerEventData eventData, EntityDragHandler handler, EntityView entity)
    {
        // If the state cannot be read, the drag is not taken over, so later OnDrag and OnEndDrag
        // calls from this handler do not match Handler and do nothing.
        if (GameManager.CanReadState)
        {
            Debug.Log("Beginning drag of " + entity + " at time " + Time.time);

            // Passing the current owner always matches, so any earlier drag is closed out before
            // the new owner takes over.
            Clear(Handler);
            Handler = handler;
            Entity = entity;

            Card.gameObject.SetActive(true);
            Card.Set(entity);

            // Converts the screen position to UI units, then offsets by half the card size so the
            // card is centred on the pointer.
            var position = MainManager.UIScaleManager.Scale(eventData.position);
            UIFactory.SetPositionInFixedParent(Card.gameObject, new Rect(position.x-CardSize.x/2, position.y-CardSize.y/2, CardSize.x, CardSize.y));
        }
    }

    public void OnDrag(PointerEventData eventData, EntityDragHandler handler)
    {
        if (handler == Handler)
        {
            CurrentList.Clear();
            Results.Clear();
            EventSystem.current.RaycastAll(eventData, Results);

            for (var i = 0; i < Results.Count; i++)
            {
                // Example: if listener A had an enter call last time and only B is under the
                // pointer now, B gets an enter call here and A gets an exit call in the loop
                // below.
                var listener = Results[i].gameObject.GetComponent<IEntityDragListener>();
                if (listener != null)
                {
                    CurrentList.Add(listener);
                    if (!EnteredList.Contains(listener))
                    {
                        EnteredList.Add(listener);
                        listener.OnEntityHoverEnter(Entity);
                    }
                }
            }

            // Iterates backwards so that RemoveAt does not skip the next entry.
            for (var i = EnteredList.Count - 1; i >= 0; i--)
            {
                if (!CurrentList.Contains(EnteredList[i]))
                {
                    EnteredList[i].OnEntityHoverExit(Entity);
                    EnteredList.RemoveAt(i);
                }
            }

            var position = MainManager.UIScaleManager.Scale(eventData.position);
            UIFactory.SetPositionInFixedParent(Card.gameObject, new Rect(position.x - CardSize.x / 2, position.y - CardSize.y / 2, CardSize.x, CardSize.y));
        }
    }

    public void OnEndDrag(PointerEventData eventData, EntityDragHandler handler)
    {
        Debug.Log("Ending drag at time " + Time.time);
        if (handler == Handler)
        {
            // Hover exits go out before the drops, so a listener sees its hover end and then the
            // drop.
            for (var i = 0; i < EnteredList.Count; i++)
            {
                EnteredList[i].OnEntityHoverExit(Entity);
            }
            EnteredList.Clear();

            Results.Clear();
            EventSystem.current.RaycastAll(eventData, Results);

            for (var i = 0; i < Results.Count; i++)
            {
                var listener = Results[i].gameObject.GetComponent<IEntityDragListener>();
                if (listener != null)
                {
                    listener.OnEntityDropped(Entity);
                }
            }

            if (Handler != null)
            {
                var rectTransform = Handler.GetComponent<RectTransform>();
                // Compares the screen release point with the source object's rect. Releasing
                // outside it raises DraggedAway on the source handler.
                if (rectTransform != null && !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, eventData.position))
                {
                    Handler.OnDraggedAway();
                }
            }

            Card.gameObject.SetActive(false);
            Handler = null;
            Entity = null;
        }
    }

    public void Clear(EntityDragHandler handler)
    {
        if (handler == Handler)
        {
            for (var i = 0; i < EnteredList.Count; i++)
            {
                EnteredList[i].OnEntityHoverExit(Entity);
            }
            EnteredList.Clear();

            Card.gameObject.SetActive(false);
            Handler = null;
            Entity = null;
        }
    }
}
