// Stand-in for the engine's Vessel: the kinds of ship a fleet's strength is counted in.
namespace Telmetra.StarDynasties.Engine.Simulation.Military
{
    public enum Vessel
    {
        Corvette,
        Frigate,
        Cruiser,
    }
}
