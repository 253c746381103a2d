// Stand-in for the engine's SteamAchievementKey: the game's Steam achievements.
namespace Telmetra.StarDynasties.Engine.Steam
{
    public enum SteamAchievementKey
    {
        CUSTOMIZE_CHARACTER,
        WIN_COMBAT,
        COMPLETE_10_TURNS,
        COMPLETE_20_TURNS,
        COMPLETE_TUTORIAL,
        CONQUER_SYSTEM,
        FILL_COUNCIL,
        ASSIGN_TASK,
        HAVE_10_TASKS_ASSIGNED,
        PRESS_CLAIM,
        TRIGGER_EXPEDITION_EVENT,
        REPAIR_INSTALLATION,
        HAVE_LEAGUE_OF_15_SYSTEMS,
        HAVE_LEAGUE_OF_30_SYSTEMS,
        HOST_FEAST,
        START_AFFAIR,
        WIN_TOURNAMENT,
        WIN_GAME,
        HAVE_250_CREDITS,
        HAVE_ALL_HOUSE_SCORES_ABOVE_200,
        HAVE_BARON_ACCEPT_ALLEGIANCE,
        HAVE_DUKE_ACCEPT_ALLEGIANCE_OR_VASSALAGE,

        // Names src unlocks that SteamStatManager does not register: each is the registered key
        // the code's evidence points to (same value, so the registry finds it).

        // src/GameManager.cs:639: unlocked at turn 11, once 10 turns are complete.
        MakeMoney = COMPLETE_10_TURNS,
        // src/GameManager.cs:647: turn 21.
        TipTheScales = COMPLETE_20_TURNS,
        // src/GameManager.cs:664: the player's league has 15 or more systems.
        SwallowUp = HAVE_LEAGUE_OF_15_SYSTEMS,
        // src/GameManager.cs:667: 30 or more systems.
        SimplePossession = HAVE_LEAGUE_OF_30_SYSTEMS,
        // src/TutorialMessage.HaveFunTutorial.cs:24: the tutorial's last step.
        TUTORIAL_ENDED = COMPLETE_TUTORIAL
    }
}
