// Stand-in for the engine's ISteamworks: the Steam services the host hands the engine; the stand-in calls none of them.
namespace Telmetra.StarDynasties.Engine.Steam
{
    public interface ISteamworks
    {
    }
}
