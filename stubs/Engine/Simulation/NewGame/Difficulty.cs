// Stand-in for the engine's Difficulty: the difficulty levels a new game is started at.
namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// Stored by the front end as its integer value (Settings.NewGame_Difficulty), so the order is fixed.
    /// </summary>
    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
        VeryHard,
        Insane,
        Custom,
    }
}
