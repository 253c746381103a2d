using UnityEngine;
using UnityEngine.UI;
using System;
using System.Threading.Tasks;
using UnityEngine.Profiling;

namespace Assets.Scripts.Profiling
{
    /// <summary>
    /// Debug screen like SimulationProfilerBlocking, but the profiling game is created and ticked,
    /// and garbage collected, on a worker thread, so the front end keeps running meanwhile. Each
    /// step is logged with memory figures on the front end thread, through MainManager.ActionQueue.
    /// </summary>
    internal class SimulationProfilerAsync : ExtendedBehaviour
    {
        Telmetra.StarDynasties.Engine.ProfilingGame Game;
        private string LogText;
        private GUIStyle LogStyle;

        /// <summary>
        /// Set while a step runs on the worker; one step at a time, so the game is never ticked
        /// by two threads.
        /// </summary>
        private bool IsWorking;

        /// <summary>
        /// Stretches this object over the whole parent and lays a half-transparent black image on
        /// top, so clicks do not reach the menu underneath.
        /// </summary>
        public void InitializeSimulationProfilerAsync(MainMenuController mainMenuController)
        {
            gameObject.AddComponent<RectTransform>();
            UIFactory.SetCustomStretch(gameObject, 0.0f, 0.0f, 1f, 1f);

            var blocker = UIFactory.CreateWithComponent<Image>("Click Blocker", gameObject);
            UIFactory.SetCustomStretch(blocker.gameObject, 0.0f, 0.0f, 1f, 1f);
            blocker.SetConcise(new Color(0.0f, 0.0f, 0.0f, 0.5f), null, null);
        }

        /// <summary>
        /// The step buttons are left out while a step runs.
        /// </summary>
        void OnGUI()
        {
            if (LogStyle == null)
            {
                LogStyle = new GUIStyle(GUI.skin.box);
                LogStyle.alignment = TextAnchor.UpperLeft;
                LogStyle.wordWrap = true;
            }

            if (!IsWorking && GUI.Button(new Rect(10f, 10f, 100f, 25f), "Start"))
                StartGame();

            if (!IsWorking && Game != null && GUI.Button(new Rect(10f, 40f, 100f, 25f), "Tick"))
                TickGame();

            if (GUI.Button(new Rect(10f, 70f, 100f, 25f), "Back to Menu"))
                gameObject.SetActive(false);

            if (!IsWorking && GUI.Button(new Rect(10f, 100f, 100f, 25f), "GC Collect"))
                GCCollect();

            GUI.Box(new Rect(10f, 130f, 1580f, 760f), LogText, LogStyle);
        }

        void StartGame()
        {
            // A second Start press keeps the existing game rather than replacing it.
            if (Game == null)
            {
                RunOnWorker("Creating new game", () => Game = new Telmetra.StarDynasties.Engine.ProfilingGame(), "Created new game");
            }
        }

        void TickGame()
        {
            if (Game != null)
            {
                RunOnWorker("Ticking Game", () => Game.Tick(), "Ticked Game");
            }
        }

        void GCCollect()
        {
            RunOnWorker("Triggering GC Collect", () => System.GC.Collect(), "Finished GC Collect");
        }

        /// <summary>
        /// Logs the start here, runs the work on a worker thread, and logs its end (or its failure)
        /// back on the front end thread, where the step is also marked done.
        /// </summary>
        void RunOnWorker(string startMessage, Action work, string endMessage)
        {
            IsWorking = true;
            ProfilerLog(startMessage);

            Task.Run(() =>
            {
                string message = endMessage;
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    message = startMessage + " failed: " + e.Message;
                }

                MainManager.ActionQueue.Add(() =>
                {
                    IsWorking = false;
                    ProfilerLog(message);
                });
            });
        }

        /// <summary>
        /// Appends the message and a memory snapshot to both the on-screen log and the Unity
        /// console.
        /// </summary>
        void ProfilerLog(string message)
        {
            LogText += message + Environment.NewLine;

            Debug.Log(message);

            var finalLine = "Memory Usage Snapshot > MonoHeapSize=" + Profiler.GetMonoHeapSizeLong().ToString("N0")
                + "; MonoUsedSize=" + Profiler.GetMonoUsedSizeLong().ToString("N0")
                + "; TotalAllocatedMemory=" + Profiler.GetTotalAllocatedMemoryLong().ToString("N0")
                + "; TotalReservedMemory=" + Profiler.GetTotalReservedMemoryLong().ToString("N0")
                + "; TotalUnusedReservedMemory=" + Profiler.GetTotalUnusedReservedMemoryLong().ToString("N0")
                + Environment.NewLine;

            LogText += finalLine;
            Debug.Log(finalLine);

            // Each call adds two lines (message plus snapshot); the on-screen log keeps the last 40.
            int index = -1;
            int newLineCount = 0;

            while ((index = LogText.IndexOf(Environment.NewLine, index + 1)) != -1)
            {
                ++newLineCount;
            }

            while (newLineCount > 40)
            {
                LogText = LogText.Substring(LogText.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
                --newLineCount;
            }
        }
    }
}
