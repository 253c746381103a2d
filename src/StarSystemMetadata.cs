using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// What the map shows of a star system that the engine does not hold: the colour of its star.
/// It is drawn from the game's ID and the system's name, so a system looks the same on every
/// load of the same game.
/// </summary>
internal class StarSystemMetadata
{
    /// <summary>
    /// Blue-white, white, yellow, orange and red stars.
    /// </summary>
    private static readonly Color[] StarColors =
    {
        new Color(0.75f, 0.85f, 1f),
        new Color(1f, 1f, 1f),
        new Color(1f, 0.95f, 0.7f),
        new Color(1f, 0.8f, 0.55f),
        new Color(1f, 0.6f, 0.5f),
    };

    private readonly GameManager GameManager;

    public StarSystemMetadata(GameManager gameManager)
    {
        GameManager = gameManager;
    }

    public Color GetStarColor(StarSystemView starSystem)
    {
        // string.GetHashCode differs between runs, so the name is hashed here.
        int seed = GameManager.Game.ID.GetHashCode();
        foreach (char c in starSystem.GetName())
        {
            seed = unchecked(seed * 31 + c);
        }

        return StarColors[new System.Random(seed).Next(StarColors.Length)];
    }
}
