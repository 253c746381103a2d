using System;
using System.IO;
using Steamworks;
using UnityEngine.Host;

/// <summary>
/// Starts the program as the player does (the Main scene on the stand-in's runner) in a working
/// folder of its own, with its own preferences, and drives it with typed commands.
/// </summary>
internal sealed class ProgramRun : IDisposable
{
    private readonly StringWriter Output = new StringWriter();
    private readonly TextWriter ConsoleOut = Console.Out;
    private int Read;
    private static bool CleanedEndedRoots;

    public Runner Runner { get; }
    public string Folder { get; }

    /// <param name="owned">Makes the Steam stand-in owned, as only a test's own call may.</param>
    /// <param name="folder">A working folder to reuse (a restart); a new one when null.</param>
    public ProgramRun(bool owned = true, string folder = null, int width = 1920, int height = 1080, Action<string> prepare = null)
    {
        Folder = folder ?? CreateFolder();
        prepare?.Invoke(Folder);
        SteamStandIn.IsOwned = owned;
        // What the stand-ins and log4net print to the console belongs to the run's output too.
        Console.SetOut(Output);
        SteamReset.AllowNewSession();
        Runner = new Runner(Output);
        Runner.Start(Folder, width, height);
        Program.BuildMainScene();
    }

    /// <summary>
    /// A fresh working folder holding the Resources and Config folders and the guided scenario's save,
    /// as the install folder does.
    /// </summary>
    private static string CreateFolder()
    {
        // One root per test process; a restart reuses its folder, so a run cannot delete its own
        // when it ends. The roots of test processes that have ended go at the first start.
        string tests = Path.Combine(Path.GetTempPath(), "frontend-tests");
        string root = Path.Combine(tests, Environment.ProcessId.ToString());
        if (!CleanedEndedRoots && Directory.Exists(tests))
        {
            CleanedEndedRoots = true;
            foreach (string other in Directory.GetDirectories(tests))
            {
                if (!int.TryParse(Path.GetFileName(other), out int id) || !IsRunning(id))
                {
                    Directory.Delete(other, true);
                }
            }
        }
        string folder = Path.Combine(root, Guid.NewGuid().ToString("N"));
        foreach (string name in new[] { "Resources", "Config" })
        {
            string source = Path.Combine(AppContext.BaseDirectory, name);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(folder, name, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
        File.Copy(Path.Combine(AppContext.BaseDirectory, "tutorial.sav"), Path.Combine(folder, "tutorial.sav"));
        return folder;
    }

    private static bool IsRunning(int processId)
    {
        try
        {
            return !System.Diagnostics.Process.GetProcessById(processId).HasExited;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    /// <summary>Runs the commands and returns what the program printed meanwhile.</summary>
    public string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Runner.Execute(command);
        }
        string all = Output.ToString();
        string added = all.Substring(Read);
        Read = all.Length;
        return added;
    }

    /// <summary>
    /// Starts a new game with the New Game screen's defaults, past the first launch (which would load
    /// the guided scenario) and the intro, and runs until its first turn shows.
    /// </summary>
    public string StartNewGame()
    {
        UnityEngine.PlayerPrefs.SetInt("FirstTimeLoad", 0);
        string printed = Do("frames 3", "key Space", "frames 3", "click New Game", "frames 3", "click Start");
        // The engine builds the galaxy on a worker thread; the game joins the frames once it is done.
        for (int i = 0; i < 500 && UnityEngine.Object.FindObjectOfType<GameManager>()?.Game == null; i++)
        {
            System.Threading.Thread.Sleep(10);
            printed += Do("frames 1");
        }
        return printed + Do("frames 5");
    }

    /// <summary>Past the first launch (which would load the guided scenario) and the intro: the main menu.</summary>
    public string OpenMenu()
    {
        UnityEngine.PlayerPrefs.SetInt("FirstTimeLoad", 0);
        return Do("frames 3", "key Space", "frames 3");
    }

    /// <summary>Runs frames until the condition holds: the engine loads and creates games on a worker thread.</summary>
    public string RunUntil(Func<bool> condition)
    {
        string printed = string.Empty;
        for (int i = 0; i < 500 && !condition(); i++)
        {
            System.Threading.Thread.Sleep(10);
            printed += Do("frames 1");
        }
        return printed;
    }

    /// <summary>
    /// Sees the updates on show (OK on each, the last choice on a decision), ends the turn and sees
    /// the next turn's updates, as a player does.
    /// </summary>
    public string EndTurn()
    {
        GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
        string printed = SeeUpdates(game) + Do("click End Turn", "frames 5");
        return printed + SeeUpdates(game);
    }

    /// <summary>Sees the updates on show, until one shows that isDone accepts.</summary>
    public string SeeUpdates(GameManager game, Func<bool> isDone = null)
    {
        string printed = string.Empty;
        for (int i = 0; i < 10 && game.UpdatePanelsManager.CurrentUpdate != null && isDone?.Invoke() != true; i++)
        {
            var decision = game.UpdatePanelsManager.CurrentDecision;
            printed += Do(decision == null ? "click OK" : "click \"" + System.Linq.Enumerable.Last(decision.GetChoices()).Title + "\"", "frames 3");
        }
        return printed;
    }

    public string Screen()
    {
        return Runner.Screen();
    }

    /// <summary>Whether `screen` shows the control holding this text as disabled.</summary>
    public bool IsShownDisabled(string text)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(Screen(), @"\(disabled\)\n\s*[^\n]*: ""?" + System.Text.RegularExpressions.Regex.Escape(text) + @"""?\n");
    }

    /// <summary>Everything printed since the start.</summary>
    public string Printed => Output.ToString();

    public void Dispose()
    {
        if (!Runner.HasQuit)
        {
            Runner.Execute("quit");
        }
        SteamStandIn.IsOwned = false;
        SteamStandIn.ClearSubscribedItems();
        Console.SetOut(ConsoleOut);
        // What the run printed, for `dotnet test --logger "console;verbosity=detailed"`.
        ConsoleOut.Write(Output.ToString());
    }

    /// <summary>
    /// Adds preferences to a working folder before the start, in the file the Unity stand-in
    /// reads (UserData/PlayerPrefs.txt); an int, float or string value each.
    /// </summary>
    public static void WritePreferences(string folder, params (string Key, object Value)[] preferences)
    {
        Directory.CreateDirectory(Path.Combine(folder, "UserData"));
        foreach ((string key, object value) in preferences)
        {
            string type = value is int ? "int" : value is float ? "float" : "string";
            File.AppendAllText(Path.Combine(folder, "UserData", "PlayerPrefs.txt"),
                type + "\t" + key + "\t" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) + "\n");
        }
    }

    /// <summary>
    /// Unity starts each play session with fresh statics; the runner keeps one process, so the
    /// once-per-process Steam flag is cleared between runs.
    /// </summary>
    private class SteamReset : SteamManager
    {
        public static void AllowNewSession()
        {
            s_EverInitialized = false;
        }
    }
}
