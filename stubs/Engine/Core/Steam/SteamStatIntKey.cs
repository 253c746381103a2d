// Stand-in for the engine's SteamStatIntKey: the numeric Steam stats.
namespace Telmetra.StarDynasties.Engine.Steam
{
    public enum SteamStatIntKey
    {
        TESTING_INT
    }
}
