/*
 * Checks the main menu's screens and buttons by driving ProgramRun and reading back its screen
 * text, printed output, PlayerPrefs, files in the run's folder and Runner.HasQuit. Several tests
 * open further runs on the same folder to check what a later launch keeps, such as the release
 * notes shown once and the chosen language. Game() finds the live GameManager and gives null while
 * only the menu is up, so tests poll it with ?. until a game has loaded.
 */
using System.IO;
using Telmetra.StarDynasties.Engine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu: intro, first launch, release notes and credits, its buttons, exit, language, feedback, links.</summary>
public class MainMenuTests
{
    /// <summary>
    /// Returns null before any game exists, which is why callers write Game()?.Game.
    /// </summary>
    private static GameManager Game()
    {
        return Object.FindObjectOfType<GameManager>();
    }

    [Fact]
    public void IntroShowsItsTextAndMusicThenAnyKeyBuildsTheMenu()
    {
        using (var run = new ProgramRun())
        {
            // FirstTimeLoad 0 marks the launch as past the first one, so the key press below
            // builds the menu instead of loading the guided scenario.
            PlayerPrefs.SetInt("FirstTimeLoad", 0);
            // Do returns the output printed while its steps run.
            Assert.Contains("Playing music intro", run.Do("frames 3"));
            Assert.Contains("Press any key.", run.Screen());
            Assert.DoesNotContain("New Game", run.Screen());

            run.Do("key Space");
            string screen = run.Screen();
            Assert.DoesNotContain("Press any key.", screen);
            Assert.Contains("Title: [logolandscape]", screen);
            Assert.Contains("\"New Game\"", screen);
            Assert.Contains("\"Version 1.2.0.0\"", screen);
            Assert.Contains("Telmetra Games Logo", screen);
            Assert.Contains("Discord Logo", screen);
        }
    }

    [Fact]
    public void FirstLaunchLoadsTheGuidedScenarioAndLaterLaunchesShowTheReleaseNotesOnce()
    {
        string folder;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            // In a fresh folder this is the first launch, so the key press loads the guided
            // scenario and not the menu.
            run.Do("frames 3", "key Space");
            run.RunUntil(() => Game()?.Game != null);
            run.Do("frames 30");
            Assert.True(Game().Game.TutorialStateManager.IsTutorialGame);
            // Printed holds everything the run has printed so far, not only the last step's
            // output.
            Assert.Contains("Playing music tutorial", run.Printed);
        }
        // The second launch on the folder shows the release notes and starts no game.
        using (var run = new ProgramRun(folder: folder))
        {
            run.Do("frames 3", "key Space");
            Assert.Contains("Release Notes Sub Menu", run.Screen());
            Assert.Null(Game());
        }
        // By the third launch the notes have been seen, so the menu opens directly.
        using (var run = new ProgramRun(folder: folder))
        {
            run.Do("frames 3", "key Space");
            Assert.DoesNotContain("Release Notes Sub Menu", run.Screen());
        }
    }

    [Fact]
    public void ChangeLogListsTheVersionsTheVersionLabelOpensTheLatestAndCreditsScroll()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            run.Do("click \"Change Log\"");
            Assert.Contains("\"1.0.0.0\"", run.Screen());
            // Clicking an entry in the list opens that version's notes.
            run.Do("click 1.1.0.0");
            Assert.Contains("The load screen groups saves by campaign", run.Screen());
            Assert.Contains("\"Release Notes 1.1.0.0\"", run.Screen());

            // The version label opens the latest notes without going through the list.
            run.Do("click \"Version 1.2.0.0\"");
            Assert.Contains("The new-game screen shows your character", run.Screen());

            // The credits' content is taller than their viewport: it starts at the top, then scrolls.
            run.Do("click Credits");
            ScrollRect credits = GameObject.Find("Credits Sub Menu").GetComponentInChildren<ScrollRect>();
            // ScrollRect measures from 1 at the top down to 0 at the bottom.
            Assert.Equal(1f, credits.verticalNormalizedPosition);
            run.Do("frames 60");
            Assert.Contains("Thank you for playing!", run.Screen());
            // After 60 frames the credits have moved down from the top.
            Assert.True(credits.verticalNormalizedPosition < 1);
        }
    }

    [Fact]
    public void MenuButtonsOpenTheirScreens()
    {
        // prepare runs on the folder before the program starts.
        using (var run = new ProgramRun(prepare: folder =>
        {
            // A save of an earlier campaign: Continue is offered.
            Directory.CreateDirectory(Path.Combine(folder, "Saves", "1.2"));
            // A copy of the guided scenario's save, placed under a campaign folder, gives Continue
            // something to load.
            File.Copy(Path.Combine(folder, "tutorial.sav"), Path.Combine(folder, "Saves", "1.2", "Earlier.sav"));
        }))
        {
            run.OpenMenu();
            run.Do("click \"New Game\"");
            Assert.Contains("New Game Menu:", run.Screen());
            run.Do("click \"Load Game\"");
            Assert.Contains("Choose Dynasty Menu:", run.Screen());
            run.Do("click Options");
            Assert.Contains("Game Settings Menu:", run.Screen());

            run.Do("click Continue");
            run.RunUntil(() => Game()?.Game != null);
            // Matching the save summary's ID proves that Continue loaded the copied save.
            Assert.Equal(GameLoader.GetSaveSummary(Path.Combine("Saves", "1.2", "Earlier.sav")).ID, Game().Game.ID.ToString());
        }
    }

    [Fact]
    public void ExitQuits()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            run.Do("click Exit");
            Assert.True(run.Runner.HasQuit);
        }
    }

    [Fact]
    public void EscapeSwitchesBetweenGameAndMenuAndExitWithAGameAsksFirst()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // Escape during a game opens the in-game menu with Save Game.
            run.Do("key Escape");
            Assert.Contains("\"Save Game\"", run.Screen());
            run.Do("click Resume");
            Assert.DoesNotContain("\"Resume\"", run.Screen());
            // The first Escape opens the menu and the second closes it again.
            run.Do("key Escape", "key Escape");
            Assert.DoesNotContain("\"Resume\"", run.Screen());

            // With a game running, Exit asks for confirmation first.
            run.Do("key Escape", "click Exit");
            Assert.Contains("\"Are you sure?\"", run.Screen());
            run.Do("click No");
            Assert.False(run.Runner.HasQuit);
            Assert.DoesNotContain("\"Are you sure?\"", run.Screen());
            Assert.NotNull(Game());
            // The menu is still open after No, so Exit asks again, and Yes quits.
            run.Do("click Exit", "click Yes");
            Assert.True(run.Runner.HasQuit);
        }
    }

    /// <summary>
    /// The restart quits and starts the program's own executable again (here the test host, which
    /// starts and ends at once); the test's next start on the folder stands for the new process.
    /// </summary>
    [Fact]
    public void ChoosingALanguageKeepsItForTheNextStartAndRestarts()
    {
        string folder;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            run.OpenMenu();
            // Choosing a language quits the program so that it can restart.
            run.Do("click Deutsch");
            Assert.True(run.Runner.HasQuit);
        }
        using (var run = new ProgramRun(folder: folder))
        {
            run.OpenMenu();
            // The next start reads the saved choice back.
            Assert.Equal(Language.German, Main.Language);
            // The German toggle is the ticked one.
            Assert.Contains("Text Toggle: [x]\n  Text Renderer: \"Deutsch\"", run.Screen());
            Assert.Contains("\"Neues Spiel\"", run.Screen());
        }
    }

    [Fact]
    public void LanguageWithAGameRunningAsksFirst()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // With a game running, changing the language asks first, and No writes no language
            // file.
            run.Do("key Escape", "click Deutsch");
            Assert.Contains("\"Are you sure?\"", run.Screen());
            run.Do("click No");
            Assert.False(run.Runner.HasQuit);
            Assert.False(File.Exists(Path.Combine(run.Folder, "UserData", "language.txt")));
        }
    }

    [Fact]
    public void FeedbackFromTheMenuAndFromTheGameWritesAReport()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // One report comes from the game's toolbar button and one from the menu's Feedback
            // button, which makes two files.
            run.Do("click [icon_feedback]", "key Escape", "click Feedback");
            Assert.Equal(2, Directory.GetFiles(Path.Combine(run.Folder, "UserReports")).Length);
            // The form is sent at once and closes, so Space closes Recent Events again.
            Assert.False(MainManager.IsShowingFeedbackForm());
            run.Do("click Resume", "click OK", "frames 3", "click Events", "frames 3", "key Space", "frames 2");
            Assert.DoesNotContain("\"Recent Events\"", run.Screen());
        }
    }

    [Fact]
    public void SocialLinksOpenTheirPagesAndTheWishlistLinkStaysOff()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            // The logo's click prints the OpenURL call it makes.
            Assert.Contains("OpenURL https://chat.example/invite/community", run.Do("click \"Discord Logo\""));
            // The menu never creates the wishlist link's controller.
            Assert.Null(Object.FindObjectOfType<WishlistLinkController>());
        }
    }
}
