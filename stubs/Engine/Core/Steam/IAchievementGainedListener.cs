// Stand-in for the engine's IAchievementGainedListener: told when an achievement has just been unlocked.
namespace Telmetra.StarDynasties.Engine.Steam
{
    public interface IAchievementGainedListener
    {
        void OnAchievementUnlocked();
    }
}
