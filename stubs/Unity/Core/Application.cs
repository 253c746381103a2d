// Stand-in for UnityEngine.Application and Debug: quitting ends the runner's loop, URLs and log lines are printed to the runner's output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool QuitRequested;
        internal static string WorkingDirectory = Environment.CurrentDirectory;

        /// <summary>The player's data folder beside its executable, as in a standalone build.</summary>
        public static string dataPath => Path.Combine(WorkingDirectory, "Player_Data");

        public static string persistentDataPath { get; internal set; } = Path.Combine(Environment.CurrentDirectory, "UserData");

        /// <summary>The runner ends its loop after the current frame.</summary>
        public static void Quit()
        {
            QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Write("OpenURL " + url);
        }
    }

    public static class Debug
    {
        private const int RecentLimit = 200;
        internal static readonly Queue<string> RecentLines = new Queue<string>();

        public static void Log(object message)
        {
            Write(message?.ToString() ?? "Null");
        }

        public static void LogWarning(object message)
        {
            Write(message?.ToString() ?? "Null");
        }

        public static void LogError(object message)
        {
            Write(message?.ToString() ?? "Null");
        }

        public static void LogError(object message, Object context)
        {
            Write(message?.ToString() ?? "Null");
        }

        /// <summary>The exception's text; the frames of the reflection call that ran the message method are left out.</summary>
        public static void LogException(Exception exception)
        {
            Write(string.Join("\n", exception.ToString().Split('\n').Where(l => !l.TrimStart().StartsWith("at System.Reflection.") && !l.TrimStart().StartsWith("at InvokeStub_"))));
        }

        /// <summary>Pauses the editor; a player has none, so it does nothing.</summary>
        public static void Break()
        {
        }

        internal static void Write(string line)
        {
            lock (RecentLines)
            {
                RecentLines.Enqueue(line);

                while (RecentLines.Count > RecentLimit)
                {
                    RecentLines.Dequeue();
                }
            }

            TextWriter output = Runner.Current?.Output ?? Console.Out;

            lock (output)
            {
                output.WriteLine(line);
            }
        }
    }
}
