// Stand-in for the engine's SteamStatBoolKey: the yes/no Steam stats (the play funnel).
namespace Telmetra.StarDynasties.Engine.Steam
{
    public enum SteamStatBoolKey
    {
        FUNNEL_010_LOADED,
        FUNNEL_020_TUTORIAL_WELCOME,
        FUNNEL_030_TUTORIAL_KEY_CONCEPTS,
        FUNNEL_040_TUTORIAL_TURN_1,
        FUNNEL_050_TUTORIAL_PRE_COMBAT,
        FUNNEL_060_TUTORIAL_COMBAT,
        FUNNEL_070_TUTORIAL_SCRIPTED_SECTION,
        FUNNEL_080_TUTORIAL_TURN_10,
        FUNNEL_090_NEW_GAME_START,
        FUNNEL_100_NEW_GAME_TURN_4,
        FUNNEL_110_NEW_GAME_TURN_8,
        FUNNEL_120_NEW_GAME_TURN_16,
        FUNNEL_130_NEW_GAME_TURN_32,
        FUNNEL_140_NEW_GAME_TURN_64,
        FUNNEL_150_VICTORY_10_PERCENT,
        FUNNEL_160_VICTORY_25_PERCENT,
        FUNNEL_170_VICTORY_50_PERCENT,
        FUNNEL_180_VICTORY_75_PERCENT,
        FUNNEL_190_VICTORY,

        // Names src sets that SteamStatManager does not register: each is the registered key the
        // code's evidence points to (same value, so the registry finds it).

        // src/GameManager.cs:631: set when a non-tutorial game reaches turn 4.
        Halfway = FUNNEL_100_NEW_GAME_TURN_4,
        // src/GameManager.cs:635: turn 8.
        Noviceway = FUNNEL_110_NEW_GAME_TURN_8,
        // src/GameManager.cs:643: turn 16.
        Journeyway = FUNNEL_120_NEW_GAME_TURN_16,
        // src/GameManager.cs:651: turn 32.
        Wayfarerway = FUNNEL_130_NEW_GAME_TURN_32,
        // src/GameManager.cs:655: turn 64.
        Hardcoreway = FUNNEL_140_NEW_GAME_TURN_64,
        // src/GameLoadingControl.cs:119: set on the new-game path only.
        HasStartedGame = FUNNEL_090_NEW_GAME_START,
        // src/MainMenuController.cs:127: set when the main menu opens (the game has loaded).
        TIMES_CAMPAIGN_MENU_OPENED = FUNNEL_010_LOADED,
        // src/TutorialMessage.HaveFunTutorial.cs:23: the tutorial's last step.
        TUTORIAL_ENDED = FUNNEL_080_TUTORIAL_TURN_10,
        // src/TutorialMessage.cs:222: closing YourCharacter ends the welcome chain.
        CharacterProfileViewed = FUNNEL_020_TUTORIAL_WELCOME,
        // src/TutorialMessage.HousesTutorial.cs:110: closing Victory ends the key concepts.
        TUTORIAL_EXPLAINED_VICTORY_LOSS = FUNNEL_030_TUTORIAL_KEY_CONCEPTS,
        // src/WarfareTutorial.cs:233: the Military step comes before the combat steps.
        MilitaryTutorial = FUNNEL_050_TUTORIAL_PRE_COMBAT,
        // src/TutorialMessage.cs:110: closing WarActions ends the combat steps.
        TutorialComplete = FUNNEL_060_TUTORIAL_COMBAT
    }
}
