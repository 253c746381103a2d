using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Turns, actions, updates and decisions in a running game.</summary>
public class TurnTests
{
    [Fact]
    public void EndTurnRunsTheTurnBehindThePleaseWaitBannerAndStartsTheNext()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            bool isBannerShownWhileTheEngineWorks = false;
            game.Game.PlayerTurnStarted += (s, e) => isBannerShownWhileTheEngineWorks = game.PleaseWait.gameObject.activeSelf;

            string printed = run.Do("click End Turn", "frames 5");

            Assert.True(isBannerShownWhileTheEngineWorks);
            Assert.False(game.PleaseWait.gameObject.activeSelf);
            Assert.Contains("Playing effect separately progressbeep", printed);
            Assert.Single(Directory.GetFiles(Path.Combine(run.Folder, "Saves"), "*_autosave1.sav", SearchOption.AllDirectories));
            string screen = run.Screen();
            Assert.Contains("\"Late 2500\"", screen);
            Assert.Contains("paid their dues", screen);
            Assert.True(run.IsShownDisabled("End Turn"));

            SeeUpdates(run, game);
            Assert.True(game.ActionManager.IsActingEnabled);
            Assert.False(run.IsShownDisabled("End Turn"));
        }
    }

    /// <summary>Sees the waiting updates: OK on each, the last choice (a free one) on a decision.</summary>
    private static void SeeUpdates(ProgramRun run, GameManager game)
    {
        for (int i = 0; i < 10 && game.UpdatePanelsManager.CurrentUpdate != null; i++)
        {
            var decision = game.UpdatePanelsManager.CurrentDecision;
            run.Do(decision == null ? "click OK" : "click \"" + decision.GetChoices().Last().Title + "\"", "frames 3");
        }
    }
}
public class TurnExplore
{
    [Fact]
    public void Explore()
    {
        using (var run = new ProgramRun())
        {
            PlayerPrefs.SetInt("FirstTimeLoad", 0);
            run.Do("frames 3", "key Space", "frames 3", "click New Game", "frames 3", "click Custom", "frames 2", "click \"Family: Large Family\"", "frames 2", "screen");
            File.WriteAllText("/tmp/jt-printed.txt", run.Printed);
        }
    }
}
