/*
 * Keeps the set of star system views the UI has asked to highlight. Initialize hooks two UIManager
 * events. A highlight request replaces the whole set with the given list, and a clear request
 * empties it. Both then call MapManager.UpdateHighlighting so the map can query IsHighlighted.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;

class HighlightedSystemsController
{
    private readonly GameManager GameManager;
    private readonly ISet<StarSystemView> StarSystemSet = new HashSet<StarSystemView>();

    public HighlightedSystemsController(GameManager gameManager)
    {
        GameManager = gameManager;
    }

    public void Initialize()
    {
        GameManager.Game.UIManager.HighlightSystemsRequested += UIManager_HighlightSystemsRequested;
        GameManager.Game.UIManager.ClearHighlightedSystemsRequested += UIManager_ClearHighlightedSystemsRequested;
    }
  
    public bool IsHighlighted(StarSystemView starSystem)
    {
        return this.StarSystemSet.Contains(starSystem);
    }

    /// <summary>
    /// An empty list has the same effect as a clear request, and repeated entries collapse into one
    /// set member.
    /// </summary>
    private void UIManager_HighlightSystemsRequested(IList<StarSystemView> list)
    {
        StarSystemSet.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            StarSystemSet.Add(list[i]);
        }

        GameManager.MapManager.UpdateHighlighting();
    }

    private void UIManager_ClearHighlightedSystemsRequested()
    {
        StarSystemSet.Clear();

        GameManager.MapManager.UpdateHighlighting();
    }
}
