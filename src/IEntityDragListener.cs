using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>
/// A component that takes part in entity drags: EntityDraggingController finds it under the
/// pointer, tells it when a dragged entity comes over it and leaves, and when one is dropped on it.
/// </summary>
internal interface IEntityDragListener
{
    void OnEntityHoverEnter(EntityView entity);

    void OnEntityHoverExit(EntityView entity);

    void OnEntityDropped(EntityView entity);
}
