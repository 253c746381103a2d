// Stand-in for the engine's TutorialLock: the features the guided tutorial holds back until it has explained them (ProvialFilesOnly: saving and autosaves).
namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    public enum TutorialLock
    {
        ACouncilLeaderSelfSelectable,
        ActionsTutorial,
        AllowCombatRetreatChoice,
        ArmyLeft,
        Assignments,
        AssignmentsTutorial,
        BeginAssignments,
        CanAddHeir,
        CanDisbandArmy,
        CanSelectHeir,
        CloseFragmentedUpdates,
        CompleteConceptMessages,
        DisplayHermit,
        DisplayPunish,
        DukeInLeftPanel,
        END_OF_TUTORIAL,
        EndPlayerTurn,
        EndTurn,
        EnemyCanBeSelected,
        ExpeditionUpdateSeen,
        FleetLeft,
        HeirDoesntMatter,
        InApp,
        InformationMenu,
        Installations_Panel,
        IntrigueControls,
        KnownSecretsShown,
        LoadGame,
        MapButton,
        Marriage,
        PausedGame,
        PlayerCharacterSelfSelectable,
        Power,
        ProvialFilesOnly,
        RebellionRiskShown,
        RefineMenuCanBeOpened,
        Resources,
        RulerInLeftPanel,
        SpyControls,
        SystemMapsAvailable,
        TUTORIAL_HEALTH,
        TUTORIAL_VASSAL_LIMIT,
        TargetAnnotationsDisplayed,
        TargetRightEntityWithOtherControls,
        TutorialCharacterSelfSelectable,
        Tutorial_Key_Relationships_Panel_Show,
        Tutorial_Key_Relationships_Player_Faction_Flag_Shown,
        UnlockArrests,
        UnlockDealFailedTooltip,
        VICTORY_SCORE_PANEL,
        VassalLimitShown,
        WarsLeft,

        // Names the front end reads that no lesson opens, where the lesson that explains the same
        // control opens it under another name: each is that name (same value).

        // src/TurnAndEvents.cs:22-25: the End Turn step points at the End Turn button and opens
        // EndTurn, which src/GameManager.cs:463 reads to show the bottom-right toolbar.
        EndTurnButton = EndTurn,
        ShowBottomRightPanel = EndTurn,
        // src/ActionsTabMessage.cs:14,38,42: chained from src/RightClickMessage.cs:20, which opens
        // ActionsTutorial, it boxes the toolbar's Actions button and the panel's Actions tab.
        ActionsButton = ActionsTutorial,
        ActionsTab = ActionsTutorial,
        // src/IntrigueMessage.cs:28-31: opens SpyControls, then refreshes the expeditions panel
        // that src/ExpeditionsPanelController.cs:94 shows.
        ExpeditionTab = SpyControls,
        // src/TutorialMessage.HaveFunTutorial.cs:48-51: opens END_OF_TUTORIAL and points at the
        // hints panel (src/BottomLeftToolbarController.cs:105,236, src/GameManager.cs:467,
        // src/RevisedSuggestionPanelController.cs:66).
        Navigate = END_OF_TUTORIAL,
        StarSystemSuggestions = END_OF_TUTORIAL,
        Galaxy = END_OF_TUTORIAL
    }
}
