using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine.EventSystems;

/// <summary>
/// Pooled args of a click on an entity's portrait or card; obtain them through Get and dispose
/// after raising. A handler sets CancelRequested to keep the click from being passed on.
/// </summary>
internal class EntityClickedEventArgs : DisposablePooledObject
{
    private EntityClickedEventArgs()
    {
    }

    public static EntityClickedEventArgs Get(PointerEventData pointerEventData, EntityView entity)
    {
        var args = Get(() => new EntityClickedEventArgs());
        args.PointerEventData = pointerEventData;
        args.Entity = entity;
        args.CancelRequested = false;
        return args;
    }

    /// <summary>
    /// Drops the references on release so a pooled instance holds no view or event data.
    /// </summary>
    protected override void OnRelease()
    {
        PointerEventData = null;
        Entity = null;
        CancelRequested = false;
    }

    public PointerEventData PointerEventData { get; private set; }

    public EntityView Entity { get; private set; }

    public bool CancelRequested { get; set; }
}
