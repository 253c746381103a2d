namespace Assets.Scripts.Profiling
{
    /// <summary>
    /// The developer console's second profiler screen. No run reaches the console
    /// (Settings.IsDevToolsShowingInternal is always false), so this holds only what
    /// MainMenuDevHelper uses: it is built, initialised and left inactive.
    /// </summary>
    internal class SimulationProfilerAsync : ExtendedBehaviour
    {
        public void InitializeSimulationProfilerAsync(MainMenuController mainMenuController)
        {
        }
    }
}
