// Stand-in for the engine's TutorialCounter: what the guided tutorial counts the player doing.
namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    public enum TutorialCounter
    {
        AddedQuickbarCharacter,
        CodexButtonClickCounter,
        DisableImportanceCounter,
        MapModeButton,
        PerformedAnActionOnTheAllActionsPanel,
        PerformedAnActionOnTheContextualActionsControl,
        SideEventModeToggled
    }
}
