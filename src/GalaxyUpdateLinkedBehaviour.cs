/// <summary>
/// A component that shows galaxy state: once initialized it is refreshed through UpdateContents
/// after every galaxy update while it is active, until it is destroyed.
/// </summary>
internal class GalaxyUpdateLinkedBehaviour : ExtendedBehaviour, IContentUpdater
{
    public GameManager GameManager { get; private set; }

    public bool AllowInactiveUpdate { get; protected set; }

    /// <summary>
    /// Without registerForGalaxyChanges the component only keeps the game manager, and its owner
    /// calls UpdateContents itself.
    /// </summary>
    public void InitializeGalaxyUpdateLinkedBehaviour(GameManager gameManager, bool registerForGalaxyChanges = true)
    {
        GameManager = gameManager;

        if (registerForGalaxyChanges)
        {
            GameManager.SubscribeToGalaxyUpdated(this);
        }
    }

    /// <summary>
    /// Refreshes what the component shows from the galaxy state.
    /// </summary>
    public virtual void UpdateContents()
    {
    }

    protected virtual void OnDestroy()
    {
        if (GameManager != null)
        {
            GameManager.UnsubscribeFromGalaxyUpdated(this);
        }
    }
}
