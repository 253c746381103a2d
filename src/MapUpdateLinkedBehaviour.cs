/// <summary>
/// A map object (star lane, star decorator) refreshed through UpdateContents after every galaxy
/// update and whenever the map manager refreshes the map.
/// </summary>
internal class MapUpdateLinkedBehaviour : GalaxyUpdateLinkedBehaviour
{
    /// <summary>
    /// With allowInactiveUpdate the object is refreshed while hidden too, so one that hid itself
    /// (a lane between two unseen systems) shows again when the galaxy changes.
    /// </summary>
    public void InitializeMapUpdateLinkedBehaviour(GameManager gameManager, bool allowInactiveUpdate)
    {
        AllowInactiveUpdate = allowInactiveUpdate;
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);
    }
}
