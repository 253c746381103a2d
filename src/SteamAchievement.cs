/*
 * Holds one achievement's Steam name and defers reporting it. Unlock only marks the achievement
 * and notifies the listener. A later SetAchievement call sends it to Steam once and clears the
 * mark. Unlock does nothing while FeatureToggles.UnlockAchievements is off.
 */
using Telmetra.StarDynasties.Engine.Steam;
using System;

internal class SteamAchievement
{
    public readonly SteamAchievementKey Key;
    private readonly String Name;
    private readonly IAchievementGainedListener Listener;

    private bool SendUnlockMessage;

    public SteamAchievement(SteamAchievementKey key, String name, IAchievementGainedListener listener)
    {
        Key = key;
        Name = name;
        Listener = listener;
    }

    public void SetAchievement()
    {
        if (SendUnlockMessage)
        {
            Steamworks.SteamUserStats.SetAchievement(Name);
        }
        SendUnlockMessage = false;
    }

    public void Unlock()
    {
        if (FeatureToggles.UnlockAchievements)
        {
            SendUnlockMessage = true;
            Listener.OnAchievementUnlocked();
        }
    }
}
