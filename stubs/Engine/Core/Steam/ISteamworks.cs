// Stand-in for the engine's ISteamworks: the Steam services the host hands the engine (stats, achievements, server time).
using System;

namespace Telmetra.StarDynasties.Engine.Steam
{
    public interface ISteamworks
    {
        bool GetStat(SteamStatBoolKey key);

        void SetStat(SteamStatBoolKey key, bool value);

        int GetStat(SteamStatIntKey key);

        void SetStat(SteamStatIntKey key, int value);

        void UnlockAchievement(SteamAchievementKey key);

        void DumpGlobalStats();

        DateTime GetServerDateTime();
    }
}
