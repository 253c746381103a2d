/*
 * Drives the game through ProgramRun's typed commands to check saving, loading, deleting,
 * continuing and autosaving, asserting on both the screen text and the files in this version's
 * saves folder. PlayACampaign plays a new game in a fresh working folder, saves once from the menu
 * and ends a turn so an autosave follows, then returns the folder with the player, turn and money.
 * The load, delete and continue tests start a second run on that same folder. AssertLoaded then
 * waits for the worker-thread load before comparing that state.
 */
using System.IO;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;
using Xunit;

/// <summary>Save, load, delete, continue and autosave.</summary>
public class SaveLoadTests
{
    /// <summary>Saves/&lt;major&gt;.&lt;minor&gt;, where this version keeps its saves.</summary>
    private static string SavesFolder(string folder)
    {
        // With a version of 1.2.3 this gives Saves/1.2; the version is assumed to have at least a
        // major and a minor part.
        string[] version = Main.Version.ToString().Split('.');
        return Path.Combine(folder, "Saves", version[0] + "." + version[1]);
    }

    /// <summary>
    /// Null until a GameManager exists and its game is built, which makes it the wait condition for
    /// RunUntil.
    /// </summary>
    private static Game CurrentGame => Object.FindObjectOfType<GameManager>()?.Game;

    /// <summary>
    /// A campaign of two saves: turn 1 saved from the menu, then turn 2 autosaved. Returns the
    /// working folder and the state the autosave holds (player, turn, money).
    /// </summary>
    private static (string Folder, string Player, int Turn, float Money) PlayACampaign()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // The first OK dismits the welcome update, which otherwise refuses saves; End Turn
            // then brings the turn-2 autosave.
            run.Do("click OK", "frames 2", "key Escape", "frames 2", "click Save Game", "frames 3", "click End Turn", "frames 5");
            var player = CurrentGame.GalaxyView.PlayerCharacter;
            // Read before the run quits, as plain values rather than live views; Wealth is read
            // after End Turn so that it matches the autosave.
            return (run.Folder, player.GetName(), CurrentGame.GalaxyView.Turn, player.Wealth);
        }
    }

    private static void AssertLoaded(ProgramRun run, (string Folder, string Player, int Turn, float Money) saved)
    {
        // RunUntil stops after 500 tries of ten milliseconds and a frame without failing itself,
        // so a load that never ends surfaces in the asserts below.
        run.RunUntil(() => CurrentGame != null);
        Assert.Equal(saved.Player, CurrentGame.GalaxyView.PlayerCharacter.GetName());
        Assert.Equal(saved.Turn, CurrentGame.GalaxyView.Turn);
        // Compared exactly: the loaded wealth must be the very float read before quitting.
        Assert.Equal(saved.Money, CurrentGame.GalaxyView.PlayerCharacter.Wealth);
    }

    [Fact]
    public void SaveWritesTheFactionsFileOrSaysWhyNot()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            string saves = SavesFolder(run.Folder);

            // The welcome update waits for the player: the game cannot save.
            run.Do("key Escape", "frames 2");
            // Looked up while the menu is open, since FindObjectOfType skips inactive objects, so
            // the later checks can see it closed.
            MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
            run.Do("click Save Game", "frames 3");
            Assert.Contains("\"The game cannot be saved right now.\"", run.Screen());
            run.Do("click OK", "frames 2");
            // Dismissing the refusal closes the menu as well, rather than returning to it.
            Assert.False(menu.gameObject.activeSelf);
            Assert.Empty(Directory.GetFiles(saves));

            // This OK dismisses the welcome update itself, after which saving succeeds.
            run.Do("click OK", "frames 2");
            run.Do("key Escape", "frames 2", "click Save Game", "frames 3", "key Escape", "frames 2", "click Save Game", "frames 3");
            string faction = CurrentGame.GalaxyView.PlayerFaction.GetName(true).Replace(" ", string.Empty);
            // Names are the faction's name without spaces, and a second save gets "(1)"; ordinal
            // order puts "(" before ".", so "X(1).sav" sorts ahead of "X.sav".
            Assert.Equal(new[] { faction + "(1).sav", faction + ".sav" }, Directory.GetFiles(saves).Select(Path.GetFileName).OrderBy(f => f, System.StringComparer.Ordinal));
            Assert.False(menu.gameObject.activeSelf);
        }
    }

    [Fact]
    public void LoadGameListsTheCampaignsSavesAndLoadsOneBack()
    {
        var saved = PlayACampaign();
        // Reusing the campaign's folder is what lets this run see the first run's saves.
        using (var run = new ProgramRun(folder: saved.Folder))
        {
            run.OpenMenu();
            run.Do("click Load Game", "frames 2");
            Assert.Contains("\"Last played ", run.Screen());

            // Twelve frames of hover let the tooltip's delay pass before the screen is read.
            run.Do("click \"Saved File Panel/Saved Game Container\"", "frames 2",
                "hover \"Specific Saved File Panel/Saved Game Container/Image Cover\"", "frames 12");
            string screen = run.Screen();
            // Newest first, the autosave marked, and the tooltip naming who and where.
            Assert.Matches("\"Autosave: turn 2, Late 2500 \\|[^\n]*\n(.*\n)*.*\"Turn 1, Early 2500 \\|", screen);
            Assert.Contains(saved.Player + " of ", screen);

            // No frames are run here; AssertLoaded's RunUntil runs them until the game exists.
            run.Do("click \"Specific Saved File Panel/Saved Game Container\"");
            AssertLoaded(run, saved);
        }
    }

    [Fact]
    public void DeleteAsksThenRemovesTheSaveThenTheCampaign()
    {
        var saved = PlayACampaign();
        string saves = SavesFolder(saved.Folder);
        using (var run = new ProgramRun(folder: saved.Folder))
        {
            run.OpenMenu();
            run.Do("click Load Game", "click \"Saved File Panel/Saved Game Container\"",
                "click \"Specific Saved File Panel/Saved Game Container/DeleteContainer/Delete Icon\"");
            Assert.Contains("\"Delete?\"", run.Screen());
            // Both the menu save and the autosave are still there: the icon only asks.
            Assert.Equal(2, Directory.GetFiles(saves).Length);

            run.Do("click Delete");
            // The deleted file is the autosave, the newest save, which was the one selected.
            Assert.DoesNotContain(Directory.GetFiles(saves), f => f.Contains("_autosave"));
            Assert.Single(Directory.GetFiles(saves));
            run.Do("click \"Saved File Panel/Saved Game Container\"");
            Assert.DoesNotContain("Autosave:", run.Screen());
            Assert.Contains("\"Turn 1, Early 2500 |", run.Screen());

            // This icon belongs to the whole campaign, so its confirmation removes every remaining
            // save.
            run.Do("click \"Saved File Panel/Saved Game Container/DeleteContainer/Delete Icon\"");
            Assert.Contains("\"Every save of this campaign will be deleted.\"", run.Screen());
            run.Do("click Delete");
            Assert.Empty(Directory.GetFiles(saves));
            Assert.DoesNotContain("Last played", run.Screen());
        }
    }

    [Fact]
    public void ContinueLoadsTheMostRecentSaveAndADamagedOneBringsTheMenuBack()
    {
        var saved = PlayACampaign();
        using (var run = new ProgramRun(folder: saved.Folder))
        {
            run.OpenMenu();
            // A damaged save fails to load: the menu comes back, with Continue and no Save Game.
            string autosave = Directory.GetFiles(SavesFolder(saved.Folder)).Single(f => f.Contains("_autosave"));
            // The bytes are kept so the same run can restore the autosave and then load it
            // successfully.
            byte[] kept = File.ReadAllBytes(autosave);
            File.WriteAllText(autosave, "damaged");
            run.Do("click Continue");
            // The loading control goes both when a load finishes and when it fails; the assert
            // after this catches a timeout.
            run.RunUntil(() => GameObject.Find("Loading Control") == null);
            Assert.Null(GameObject.Find("Loading Control"));
            Assert.Contains("\"Continue\"", run.Screen());
            Assert.DoesNotContain("\"Save Game\"", run.Screen());

            File.WriteAllBytes(autosave, kept);
            // Continue takes the autosave, the newest save, so the state should match
            // PlayACampaign's.
            run.Do("click Continue");
            AssertLoaded(run, saved);
        }
    }

    [Fact]
    public void AutosaveWritesTheNumberedFileAtTurnStartUnderTheBanner()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // No frames after End Turn, so the banner is checked while it still shows.
            run.Do("click OK", "frames 2", "click End Turn");
            Assert.Contains("\"Autosaving...\"", run.Screen());
            run.Do("frames 3");
            Assert.DoesNotContain("Autosaving...", run.Screen());
            string faction = CurrentGame.GalaxyView.PlayerFaction.GetName(true).Replace(" ", string.Empty);
            // Only the autosave exists, numbered 1 for the campaign's first.
            Assert.Equal(new[] { faction + "_autosave1.sav" }, Directory.GetFiles(SavesFolder(run.Folder)).Select(Path.GetFileName));
        }
    }

    /// <summary>
    /// Autosaves wait for their tutorial lock, which the guided scenario opens from the start (no
    /// lesson opens it); locked, they wait. Its End Turn button stays locked until the lessons
    /// reach it, so the turn is ended as that button does.
    /// </summary>
    [Fact]
    public void AutosaveWaitsForTheTutorialLock()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            run.Do("click Guided Scenario");
            run.RunUntil(() => CurrentGame != null);
            GameManager manager = Object.FindObjectOfType<GameManager>();
            string saves = SavesFolder(run.Folder);

            manager.Game.TutorialStateManager.Lock(TutorialLock.ProvialFilesOnly);
            // Called on the action manager directly because the scenario's End Turn button is
            // still locked.
            manager.ActionManager.EndTurn();
            run.Do("frames 5");
            // While locked, five frames pass and no autosave is written.
            Assert.Empty(Directory.GetFiles(saves));

            manager.Game.TutorialStateManager.Unlock(TutorialLock.ProvialFilesOnly);
            manager.ActionManager.EndTurn();
            run.Do("frames 5");
            // Once unlocked, the next turn's autosave is written as the first numbered one.
            Assert.Single(Directory.GetFiles(saves), f => f.EndsWith("_autosave1.sav"));
        }
    }
}
