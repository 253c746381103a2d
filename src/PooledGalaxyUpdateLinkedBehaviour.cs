/// <summary>
/// A pooled component that shows galaxy state: refreshed through UpdateContents after every
/// galaxy update while it is out of the pool and active.
/// </summary>
internal class PooledGalaxyUpdateLinkedBehaviour : PooledBehaviour, IContentUpdater
{
    public GameManager GameManager { get; private set; }

    public bool AllowInactiveUpdate => false;

    /// <summary>
    /// Called again each time the object is taken from the pool, since release unsubscribes it.
    /// </summary>
    public void InitializePooledGalaxyUpdateLinkedBehaviour(GameManager gameManager)
    {
        GameManager = gameManager;
        GameManager.SubscribeToGalaxyUpdated(this);
    }

    public virtual void UpdateContents()
    {
    }

    /// <summary>
    /// GameManager is kept, so subclasses can still detach from it when they are destroyed later.
    /// </summary>
    public override void OnPoolRelease()
    {
        Unsubscribe();
        base.OnPoolRelease();
    }

    public virtual void OnDestroy()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        if (GameManager != null)
        {
            GameManager.UnsubscribeFromGalaxyUpdated(this);
        }
    }
}
