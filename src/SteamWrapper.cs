/*
 * Adapts the SteamStatManager component on the SteamManager object to the engine's ISteamworks
 * interface. Each stat and achievement call is gated on FeatureToggles.UseSteam: when Steam is
 * off, writes are dropped, boolean stats read true and integer stats read 0.
 */
using System;
using Telmetra.StarDynasties.Engine.Steam;
using Steamworks;
using UnityEngine;

public class SteamWrapper : ISteamworks
{
    SteamStatManager StatManager;
    
    internal SteamWrapper(SteamManager steamManager)
    {
        var gameObject = steamManager.gameObject;
        // The stat manager is looked up once, so it must already be on the object; SteamManager
        // adds it before building this wrapper.
        StatManager = gameObject.GetComponent<SteamStatManager>();
    }

    public bool GetStat(SteamStatBoolKey key)
    {
        if (FeatureToggles.UseSteam)
        {
            return StatManager.GetStat(key);
        }
        return true;
    }

    public void SetStat(SteamStatBoolKey key, bool value)
    {
        if (FeatureToggles.UseSteam)
        {
            StatManager.SetStat(key, value);
        }
    }

    public int GetStat(SteamStatIntKey key)
    {
        if (FeatureToggles.UseSteam)
        {
            return StatManager.GetStat(key);
        }
        return 0;
    }

    public void SetStat(SteamStatIntKey key, int value)
    {
        if (FeatureToggles.UseSteam)
        {
            StatManager.SetStat(key, value);
        }
    }

    public void UnlockAchievement(SteamAchievementKey key)
    {
        if (FeatureToggles.UseSteam)
        {
            StatManager.UnlockAchievement(key);
        }
    }

    public void DumpGlobalStats()
    {
        if (FeatureToggles.UseSteam)
        {
            StatManager.DumpGlobalStats();
        }
    }

    public System.DateTime GetServerDateTime()
    {
        // Steam's server time counts seconds from the Unix epoch in UTC and is converted to local
        // time here. This call is not gated on the toggle.
        var result = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        result = result.AddSeconds(SteamUtils.GetServerRealTime()).ToLocalTime();
        return result;
    }
}
