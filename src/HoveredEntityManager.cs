using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>
/// Knows the entity under the pointer (a link in a text, a portrait) and tells its subscribers when
/// it changes: texts highlight the links related to it, and the contrast follows a hovered
/// character.
/// </summary>
internal class HoveredEntityManager : GalaxyUpdateLinkedBehaviour
{
    private readonly List<IHoveredEntityChangedHandler> HandlerList = new List<IHoveredEntityChangedHandler>();

    /// <summary>
    /// The object that set the hovered entity, so that it alone clears it when the pointer leaves
    /// it.
    /// </summary>
    private object Source;

    public EntityView HoveredEntity { get; private set; }

    public void InitializeHoveredEntityManager(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);
    }

    /// <summary>
    /// A galaxy update can hide the entity under the pointer, and no pointer exit comes for it.
    /// </summary>
    public override void UpdateContents()
    {
        if (HoveredEntity != null && !HoveredEntity.IsVisible)
        {
            ClearHoveredEntity(null);
        }
    }

    public void Subscribe(IHoveredEntityChangedHandler handler)
    {
        if (!HandlerList.Contains(handler))
        {
            HandlerList.Add(handler);
        }
    }

    public void Unsubscribe(IHoveredEntityChangedHandler handler)
    {
        HandlerList.Remove(handler);
    }

    /// <summary>
    /// Texts and portraits hover alike; the context is where the pointer found the entity.
    /// </summary>
    public void SetHoveredEntity(object source, EntityView entity, HoveredEntityContext context)
    {
        Source = source;

        if (entity != HoveredEntity)
        {
            HoveredEntity = entity;
            OnHoveredEntityChanged();
        }
    }

    /// <summary>
    /// With a source, clears only what that source set; with null, clears whatever is hovered.
    /// </summary>
    public void ClearHoveredEntity(object source)
    {
        if (source != null && source != Source)
        {
            return;
        }

        Source = null;

        if (HoveredEntity != null)
        {
            HoveredEntity = null;
            OnHoveredEntityChanged();
        }
    }

    private void OnHoveredEntityChanged()
    {
        // Handlers rebuild texts and may subscribe or unsubscribe others meanwhile, so a copy is
        // walked.
        foreach (IHoveredEntityChangedHandler handler in HandlerList.ToArray())
        {
            if (handler is UnityEngine.Object unityObject && unityObject == null)
            {
                HandlerList.Remove(handler);
                continue;
            }

            handler.HoveredEntityChanged(HoveredEntityChangedEventArgs.Empty);
        }
    }
}
