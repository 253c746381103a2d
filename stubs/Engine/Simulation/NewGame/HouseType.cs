// Stand-in for the engine's HouseType: what kind of house a domain is.
namespace Telmetra.StarDynasties.Engine
{
    public enum HouseType
    {
        Faction,
        League,
        MINI,
        Noble,
        Player,
        Ruling,
    }
}
