using System;
using System.Collections.Generic;
using log4net;

/// <summary>
/// Runs work on the front end thread: actions added from any thread (engine events among them)
/// run in order in the next Update.
/// </summary>
internal class ActionQueue : ExtendedBehaviour
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(ActionQueue));

    private readonly object Lock = new object();
    private List<Action> PendingActions = new List<Action>();
    private List<Action> RunningActions = new List<Action>();

    /// <summary>
    /// Safe to call from any thread.
    /// </summary>
    public void Add(Action action)
    {
        lock (Lock)
        {
            PendingActions.Add(action);
        }
    }

    /// <summary>
    /// Runs what was queued before this frame's run began; actions added while it runs wait for
    /// the next frame. An action that throws is logged and the rest still run.
    /// </summary>
    private void Update()
    {
        lock (Lock)
        {
            List<Action> swap = RunningActions;
            RunningActions = PendingActions;
            PendingActions = swap;
        }

        for (int i = 0; i < RunningActions.Count; i++)
        {
            try
            {
                RunningActions[i]();
            }
            catch (Exception e)
            {
                Log.Error("Queued action failed: " + e);
            }
        }
        RunningActions.Clear();
    }
}
