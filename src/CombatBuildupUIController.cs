using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;

/// <summary>
/// Shows the engine's combat build-ups: when one starts, the build-up window opens with both
/// fleets, follows the build-up's log and changes, and closes when the build-up ends (in a battle,
/// which the combat window then shows, or a retreat).
/// </summary>
internal class CombatBuildupUIController
{
    private readonly GameManager GameManager;
    private readonly CombatBuildupWindowController Window;
    private CombatBuildupController Buildup;

    /// <summary>
    /// True from the start of a build-up until its window closes.
    /// </summary>
    public bool IsInBuildup { get; private set; }

    public CombatBuildupUIController(GameManager gameManager)
    {
        GameManager = gameManager;

        // One window serves every build-up; Set clears it for the next.
        Window = UIFactory.CreateWithComponent<CombatBuildupWindowController>(null);
        Window.InitializeCombatBuildupWindowController(GameManager);
        GameManager.TopLevelWindowsManager.Register(Window);

        GameManager.Game.GalaxyView.CombatResolution.BuildupStarted += CombatResolution_BuildupStarted;
    }

    /// <summary>
    /// Called by GameManager when the game's screen goes; the window goes with it.
    /// </summary>
    public void OnDestroy()
    {
        GameManager.Game.GalaxyView.CombatResolution.BuildupStarted -= CombatResolution_BuildupStarted;
        StopFollowing();
    }

    /// <summary>
    /// The build-up's events are followed at once, since the engine starts it as soon as this
    /// returns and its first moves must reach the log; the window work is queued, in order, as for
    /// the game's other engine events.
    /// </summary>
    private void CombatResolution_BuildupStarted(CombatBuildupController buildup, FleetView alliedFleet, FleetView enemyFleet)
    {
        StopFollowing();

        Buildup = buildup;
        IsInBuildup = true;
        Buildup.LogAdded += Buildup_LogAdded;
        Buildup.Changed += Buildup_Changed;
        Buildup.Finished += Buildup_Finished;

        MainManager.ActionQueue.Add(() => Open(buildup, alliedFleet, enemyFleet));
    }

    private void Buildup_LogAdded(LazyText line)
    {
        MainManager.ActionQueue.Add(() => Window.AddLogLine(line));
    }

    private void Buildup_Changed()
    {
        MainManager.ActionQueue.Add(() =>
        {
            Window.UpdateContents();
            Window.EnableInteraction();
        });
    }

    /// <summary>
    /// The engine announces the battle right after this, and the combat window queues its showing
    /// behind the close queued here, so the build-up window is gone by then.
    /// </summary>
    private void Buildup_Finished()
    {
        StopFollowing();
        MainManager.ActionQueue.Add(Close);
    }

    /// <summary>
    /// The build-up waits for the player, so the please-wait banner left by the choice that started
    /// it goes, and any other top-level window gives way. The buttons open as the tutorial allows.
    /// </summary>
    private void Open(CombatBuildupController buildup, FleetView alliedFleet, FleetView enemyFleet)
    {
        GameManager.PleaseWait.gameObject.SetActive(false);

        Window.Set(buildup, alliedFleet, enemyFleet);
        Window.DisableInteraction();
        GameManager.TopLevelWindowsManager.Hide();
        GameManager.TopLevelWindowsManager.Show(Window);
        Window.EnableInteraction();
    }

    private void Close()
    {
        IsInBuildup = false;
        GameManager.TopLevelWindowsManager.Hide(Window);
    }

    private void StopFollowing()
    {
        if (Buildup != null)
        {
            Buildup.LogAdded -= Buildup_LogAdded;
            Buildup.Changed -= Buildup_Changed;
            Buildup.Finished -= Buildup_Finished;
            Buildup = null;
        }
    }
}
