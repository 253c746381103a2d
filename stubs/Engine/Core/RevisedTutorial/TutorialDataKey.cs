// Stand-in for the engine's TutorialDataKey: the entities the guided tutorial points at (the front end names this type without a namespace).
public enum TutorialDataKey
{
    AssignmentStarSystem,
    Candidate,
    InstallationRangeTargetSystem,
    LastVisitorData,
    TargetSystem,
    TutorialTargetSystem,
    TutorialVassalSystem,
    VassalSystem
}
