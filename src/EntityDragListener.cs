using System;
using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>
/// Drop target for dragged entities: re-raises the drag calls on its object as events.
/// </summary>
internal class EntityDragListener : ExtendedBehaviour, IEntityDragListener
{
    public event Action<EntityView> EntityDropped;
    public event Action<EntityView> EntityHoverEntered;
    public event Action<EntityView> EntityHoverExited;

    public void OnEntityHoverEnter(EntityView entity)
    {
        EntityHoverEntered?.Invoke(entity);
    }

    public void OnEntityHoverExit(EntityView entity)
    {
        EntityHoverExited?.Invoke(entity);
    }

    public void OnEntityDropped(EntityView entity)
    {
        EntityDropped?.Invoke(entity);
    }

    private void OnDestroy()
    {
        EntityDropped = null;
        EntityHoverEntered = null;
        EntityHoverExited = null;
    }
}
