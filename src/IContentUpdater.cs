/// <summary>
/// Something GameManager refreshes after each galaxy update (GameManager.SubscribeToGalaxyUpdated).
/// </summary>
internal interface IContentUpdater
{
    /// <summary>
    /// When false, a MonoBehaviour updater is only refreshed while it is active in the hierarchy.
    /// </summary>
    bool AllowInactiveUpdate { get; }

    void UpdateContents();
}
