// Stand-in for the engine's TutorialLockIDs: tutorial locks kept by name (the combat build-up's controls).
namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    /// <summary>
    /// Locks named by id rather than by TutorialLock; they are open unless locked by name.
    /// </summary>
    public static class TutorialLockIDs
    {
        public const string CombatLockID_LaunchAttack = "Combat.LaunchAttack";

        public const string CombatLockID_Retreat = "Combat.Retreat";

        public const string CombatLockID_HireMercs = "Combat.HireMercs";
    }
}
