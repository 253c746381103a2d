/*
 * Gives a full-screen overlay for stepping a ProfilingGame by hand and recording memory figures
 * after each action. InitializeSimulationProfilerBlocking stretches the object over its parent and
 * adds an image named Click Blocker, coloured black at half alpha, under the IMGUI controls. OnGUI
 * draws the Start, Tick, Back to Menu and GC Collect buttons and the log box. Each action writes
 * its messages through ProfilerLog, which adds a memory snapshot after every message and keeps the
 * log to its last 40 lines.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Telmetra.StarDynasties.Engine;
using UnityEngine.Profiling;

namespace Assets.Scripts.Profiling
{
    internal class SimulationProfilerBlocking : ExtendedBehaviour
    {
        Telmetra.StarDynasties.Engine.ProfilingGame Game;
        private string LogText;
        private GUIStyle LogStyle;

        public SimulationProfilerBlocking()
        {
        }

        public void InitializeSimulationProfilerBlocking(MainMenuController mainMenuController)
        {
            gameObject.AddComponent<RectTransform>();
            UIFactory.SetCustomStretch(gameObject, 0.0f, 0.0f, 1f, 1f);

            var blocker = UIFactory.CreateWithComponent<Image>("Click Blocker", gameObject);
            UIFactory.SetCustomStretch(blocker.gameObject, 0.0f, 0.0f, 1f, 1f);
            blocker.SetConcise(new Color(0.0f, 0.0f, 0.0f, 0.5f), null, null);
        }

        void OnGUI()
        {
            // GUI.skin can only be read while OnGUI runs, so the style is built on the first call
            // and reused afterwards.
            if (LogStyle == null)
            {
                LogStyle = new GUIStyle(GUI.skin.box);
                LogStyle.alignment = TextAnchor.UpperLeft;
                LogStyle.wordWrap = true;
            }

            if (GUI.Button(new Rect(10f, 10f, 100f, 25f), "Start"))
                StartGame();

            // The Tick button is drawn only once a game exists.
            if (Game != null && GUI.Button(new Rect(10f, 40f, 100f, 25f), "Tick"))
                TickGame();

            // Hiding the object keeps Game and LogText, so reopening the overlay shows the same
            // game and log.
            if (GUI.Button(new Rect(10f, 70f, 100f, 25f), "Back to Menu"))
                gameObject.SetActive(false);

            if (GUI.Button(new Rect(10f, 100f, 100f, 25f), "GC Collect"))
                GCCollect();

            GUI.Box(new Rect(10f, 130f, 1580f, 760f), LogText, LogStyle);
        }

        void StartGame()
        {
            // Pressing Start again while a game exists does nothing.
            if (Game == null)
            {
                ProfilerLog("Creating new game");
                Game = new Telmetra.StarDynasties.Engine.ProfilingGame();
                ProfilerLog("Created new game");
            }
        }

        void TickGame()
        {
            if (Game != null)
            {
                ProfilerLog("Ticking Game");
                Game.Tick();
                ProfilerLog("Ticked Game");
            }
        }

        void GCCollect()
        {
            ProfilerLog("Triggering GC Collect");
            System.GC.Collect();
            ProfilerLog("Finished GC Collect");
        }

        void ProfilerLog(string message)
        {
            LogText += message + Environment.NewLine;

            Debug.Log(message);

            // Each figure uses the "N0" format, with group separators and no decimals, so 1234567
            // shows as "1,234,567" under an English culture.
            var finalLine = "Memory Usage Snapshot > MonoHeapSize=" + Profiler.GetMonoHeapSizeLong().ToString("N0")
                + "; MonoUsedSize=" + Profiler.GetMonoUsedSizeLong().ToString("N0")
                + "; TotalAllocatedMemory=" + Profiler.GetTotalAllocatedMemoryLong().ToString("N0")
                + "; TotalReservedMemory=" + Profiler.GetTotalReservedMemoryLong().ToString("N0")
                + "; TotalUnusedReservedMemory=" + Profiler.GetTotalUnusedReservedMemoryLong().ToString("N0")
                + Environment.NewLine;

            LogText += finalLine;
            Debug.Log(finalLine);

            int index = -1;
            int newLineCount = 0;

            // The snapshot line ends with a newline, so each ProfilerLog call adds two lines to
            // the count.
            while ((index = LogText.IndexOf(Environment.NewLine, index + 1)) != -1)
            {
                ++newLineCount;
            }

            // Whole lines are cut from the front until 40 are left; with 42 newlines the first two
            // lines are removed.
            while (newLineCount > 40)
            {
                LogText = LogText.Substring(LogText.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
                --newLineCount;
            }
        }
    }
}
