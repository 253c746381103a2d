// Stand-in for the engine's ProgressStatType: the statistics kept per turn for the progress graphs.
namespace Telmetra.StarDynasties.Engine.Simulation.Core.Components
{
    /// <summary>
    /// Values run 0..N-1 (the graphs cast indices to this enum). Students has no graph.
    /// </summary>
    public enum ProgressStatType
    {
        Score,
        TotalPower,
        Bloodline,
        IncomePerTurn,
        Stability,
        Territory,
        Happiness,
        Students,
        OverallStat,
    }
}
