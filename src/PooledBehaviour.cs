/// <summary>
/// A component that MainManager.GlobalObjectPool hands out and takes back. A released object is
/// kept inactive under the pool and handed out again, so subclasses reset their state in the two
/// hooks instead of relying on Awake.
/// </summary>
internal class PooledBehaviour : ExtendedBehaviour
{
    /// <summary>
    /// Called each time the pool hands the object out, after it is parented and activated.
    /// </summary>
    public virtual void OnPoolGet()
    {
    }

    /// <summary>
    /// Called each time the object goes back to the pool, after it is deactivated and parented
    /// under the pool.
    /// </summary>
    public virtual void OnPoolRelease()
    {
    }
}
