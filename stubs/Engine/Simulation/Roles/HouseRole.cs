// Stand-in for the engine's HouseRole: the council roles, one per skill, and the scout.
namespace Telmetra.StarDynasties.Engine.Simulation.Roles
{
    /// <summary>
    /// The five skill roles come first, as 0-4, in the order the skills bar shows them (the front end
    /// casts 0-4 to a role); Scout leads expeditions.
    /// </summary>
    public enum HouseRole
    {
        Administration,
        Military,
        Diplomacy,
        Security,
        Technology,
        Scout,
    }
}
