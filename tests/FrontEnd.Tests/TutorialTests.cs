using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Roles;

public class TutorialTests
{
    private readonly ITestOutputHelper Out;
    public TutorialTests(ITestOutputHelper o) { Out = o; }

    [Fact]
    public void ScratchWalk()
    {
        using (var run = new ProgramRun())
        {
            run.Do("frames 3");
            Settings.IsFirstEverLoad = false;
            Settings.HasSeenCurrentReleaseNotes = true;
            Out.WriteLine(run.Do("key Space", "frames 2"));
            var menu = UnityEngine.Object.FindObjectOfType<MainMenuController>();
            menu.NewGame(Difficulty.Medium, HouseRole.Diplomacy, isUsingTutorial: true);
            for (int i = 0; i < 50 && menu.CurrentGameManager == null; i++) Out.WriteLine(run.Do("frames 5"));
            Out.WriteLine(run.Do("frames 10"));
            Out.WriteLine("=== SCREEN 1"); Out.WriteLine(run.Screen());
            for (int k = 2; k <= 4; k++)
            {
                Out.WriteLine(run.Do("click Tutorial.Window.NextButton", "frames 3"));
                Out.WriteLine("=== SCREEN " + k); Out.WriteLine(run.Screen());
            }
            Out.WriteLine(run.Do("click " + menu.CurrentGameManager.Game.GalaxyView.PlayerCharacter.GetName(), "frames 3"));
            Out.WriteLine("=== SCREEN 5"); Out.WriteLine(run.Screen());
            Out.WriteLine(run.Do("click Tutorial.Window.NextButton", "frames 3"));
            Out.WriteLine("=== SCREEN 6"); Out.WriteLine(run.Screen());
        }
    }
}
