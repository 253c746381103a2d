/// <summary>
/// The map's next level down (a star system's own map), layered between the map overlay and the
/// game's panels. Nothing in the game opens a system's map, so the galaxy map is the only level
/// shown and CloseIfOpen, which the tutorial calls before it points at the galaxy, finds nothing
/// open.
/// </summary>
internal class MapLevelContainerController : ExtendedBehaviour
{
    private void Awake()
    {
        name = "Map Level Container";
    }

    public void InitializeMapLevelContainerController(GameManager gameManager)
    {
    }

    /// <summary>
    /// Returns to the galaxy map if a system's map is open; none ever is.
    /// </summary>
    public void CloseIfOpen()
    {
    }
}
