/*
 * Passes left-button drags on a UI object to the GameManager's drag controller, together with the
 * entity set on this handler, and tracks IsDragging. No drag starts until Set has given it an
 * entity. Switching to another entity ends any drag this handler owned. The controller calls
 * OnDraggedAway when a drop ends outside this object's rect, which raises DraggedAway.
 */
using System;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine.EventSystems;

/// <summary>
/// Will initiate the drag and drop tracking when this object is dragged.
/// </summary>
internal class EntityDragHandler : ExtendedBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public event Action DraggedAway;

    private GameManager GameManager;
    private EntityView Entity;

    public bool IsDragging { get; private set; } = false;

    public void InitializeEntityDragHandler(GameManager gameManager)
    {
        GameManager = gameManager;
    }

    /// <summary>
    /// Disabling mid-drag tells the controller to drop this handler, so no floating card or hover
    /// state is left behind. The null check covers a handler that was never initialized.
    /// </summary>
    private void OnDisable()
    {
        IsDragging = false;

        if (GameManager != null)
        {
            GameManager.DragController.Clear(this);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Entity != null && eventData.button == PointerEventData.InputButton.Left)
        {
            GameManager.DragController.OnBeginDrag(eventData, this, Entity);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Entity != null && eventData.button == PointerEventData.InputButton.Left)
        {
            IsDragging = true;
            GameManager.DragController.OnDrag(eventData, this);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Reset for any button, since OnDrag may have set it before the drag ended.
        IsDragging = false;
        
        if (Entity != null && eventData.button == PointerEventData.InputButton.Left)
        {
            GameManager.DragController.OnEndDrag(eventData, this);
        }
    }

    public void Set(EntityView entity)
    {
        // Setting the same entity again keeps any drag in progress. A new entity cancels it, so a
        // drag never carries an entity this object no longer shows.
        if (entity != Entity)
        {
            IsDragging = false;
            GameManager.DragController.Clear(this);
            Entity = entity;
        }
    }

    public void OnDraggedAway()
    {
        DraggedAway?.Invoke();
    }

    /// <summary>
    /// Removes every DraggedAway subscriber at once.
    /// </summary>
    public void ClearSubscribers()
    {
        DraggedAway = null;
    }
}
