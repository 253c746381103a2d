/*
 * Starts the program three ways through ProgramRun and checks what the first frames lead to. An
 * owned start at the default 1920 by 1080 reaches the main menu with no Resolution Resetter. An
 * unowned start prints the Steam message and quits. A 1024 by 600 window passes through two
 * resolution screens and then exits.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: the Main scene, the resolution check, the Steam check, the main menu.</summary>
public class StartTests
{
    [Fact]
    public void OwnedStartPassesTheResolutionCheckAndOpensTheMainMenu()
    {
        using (var run = new ProgramRun())
        {
            run.Do("frames 5");
            Assert.NotNull(Object.FindObjectOfType<MainMenuController>());
            Assert.Null(GameObject.Find("Resolution Resetter"));
        }
    }

    [Fact]
    public void UnpaidStartQuitsWhenTheMainMenuTouchesSteam()
    {
        using (var run = new ProgramRun(owned: false))
        {
            // Do returns only the text printed since the previous Do, so the Steam message has to
            // appear within these five frames.
            string printed = run.Do("frames 5");
            Assert.Contains("must be started through Steam", printed);
            Assert.True(run.Runner.HasQuit);
        }
    }

    [Fact]
    public void SmallScreenShowsTheResolutionErrorAndItsButtonAnswers()
    {
        using (var run = new ProgramRun(width: 1024, height: 600))
        {
            run.Do("frames 10");
            Assert.Contains("The window is smaller than 1280 by 720", run.Screen());
            run.Do("click OK", "frames 10");
            Assert.Contains("The game needs a screen of at least 1280 by 720", run.Screen());
            Assert.Null(Object.FindObjectOfType<MainMenuController>());
            run.Do("click Exit");
            Assert.True(run.Runner.HasQuit);
        }
    }
}
