/*
 * Each test drives a running copy of the program through scripted clicks and keys on the options
 * menu, then checks the audio, the canvas scale or the on-screen text. Most tests keep the first
 * run's folder, dispose that run, and start a second run on the same folder. The second run shows
 * what the preferences file kept. The Play helper runs one fixed sequence in a new game and
 * reports three observed behaviours as a tuple, so one settings state can be compared with
 * another.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The options menu and the settings it keeps in the preferences file.</summary>
public class OptionsTests
{
    /// <summary>
    /// Each of these commands clicks the named slider object; the Do output shows whether the press
    /// triggered an effect sound.
    /// </summary>
    private const string MusicSlider = "click \"Music Volume Label and Slider/Slider(Clone)\"";
    private const string EffectsSlider = "click \"Sound Effects Volume Label and Slider/Slider(Clone)\"";

    /// <summary>Starts the runner again on the folder (its preferences file) and opens the options menu.</summary>
    private static ProgramRun Restart(string folder)
    {
        // This uses the default screen size, so only tests whose stored settings do not depend on
        // resolution use it.
        var run = new ProgramRun(folder: folder);
        run.OpenMenu();
        run.Do("click Options");
        return run;
    }

    [Fact]
    public void VolumeSlidersSetTheAudioAndPersistAndReleasingTheEffectsSliderPlaysAClick()
    {
        // The folder is declared outside the using block so that it is still available after the
        // first run is disposed, and the second run reads the same preferences file.
        string folder;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            run.OpenMenu();
            run.Do("click Options");
            // A press halfway along the slider.
            Assert.DoesNotContain("ButtonClick", run.Do(MusicSlider));
            Assert.Equal(0.5f, MainManager.AudioManager.GetComponent<AudioSource>().volume, 3);
            // The music slider's press plays no ButtonClick, but the effects slider plays one when
            // it is released.
            Assert.Contains("Playing effect separately ButtonClick", run.Do(EffectsSlider));
        }
        using (var run = Restart(folder))
        {
            Assert.Equal(0.5f, MainManager.AudioManager.GetComponent<AudioSource>().volume, 3);
            // After the restart, the music volume and the effects slider's value both read back as
            // the 0.5 stored by the first run.
            Assert.Equal(0.5f, GameObject.Find("Sound Effects Volume Label and Slider").GetComponentInChildren<Slider>().value, 3);
        }
    }

    [Fact]
    public void UIScaleButtonsRescaleTheMenuAndANewStartUsesTheStoredScale()
    {
        string folder;
        // The scale buttons offered depend on the screen size: at 2560x1440 a 1.75x option is
        // listed but 2x is not.
        using (var run = new ProgramRun(width: 2560, height: 1440))
        {
            folder = run.Folder;
            run.OpenMenu();
            run.Do("click Options");
            string screen = run.Screen();
            Assert.Contains("\"1.75x\"", screen);
            Assert.DoesNotContain("\"2x\"", screen);

            run.Do("click 1.5x");
            Assert.Equal(1.5f, GameObject.Find("Main Canvas").GetComponent<Canvas>().scaleFactor);
        }
        // The run is built directly rather than through Restart, so that it has the same screen
        // size and reaches only the main menu.
        using (var run = new ProgramRun(folder: folder, width: 2560, height: 1440))
        {
            run.OpenMenu();
            Assert.Equal(1.5f, GameObject.Find("Main Canvas").GetComponent<Canvas>().scaleFactor);
        }
    }

    [Fact]
    public void AutosaveChoicePersistsAndTheTurnStartFollowsIt()
    {
        string folder;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            run.OpenMenu();
            run.Do("click Options", "click \"1 / 4\"");
            // Choosing one save in four clears the Every turn toggle.
            Assert.Contains("Toggle: [ ]\n    Text Renderer: \"Every turn\"", run.Screen());
        }
        using (var run = new ProgramRun(folder: folder))
        {
            run.StartNewGame();
            run.EndTurn();
            run.EndTurn();
            run.EndTurn();
            string saves = Path.Combine(run.Folder, "Saves");
            // After three ended turns, no autosave file exists anywhere under Saves. The fourth
            // ended turn produces exactly one, which matches the one-in-four choice.
            Assert.Empty(Directory.GetFiles(saves, "*_autosave*", SearchOption.AllDirectories));
            run.EndTurn();
            Assert.Single(Directory.GetFiles(saves, "*_autosave*", SearchOption.AllDirectories));
        }
    }

    [Fact]
    public void HelpLinksAndPanningTogglesPersistAndTheGameFollowsThem()
    {
        string folder;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            run.StartNewGame();
            // The tuple reads (arrow keys pan, summary click opens the Codex, name click takes the
            // choice). Defaults give (true, true, false), and clicking all three toggles flips
            // each value in the next run.
            Assert.Equal((true, true, false), Play(run));
            run.Do("key Escape", "click Options", "click \"Show help tooltips\"", "click \"Links in choices\"", "click \"Pan with the mouse only\"");
        }
        using (var run = new ProgramRun(folder: folder))
        {
            run.StartNewGame();
            Assert.Equal((false, false, true), Play(run));
        }
    }

    /// <summary>
    /// In a new game: whether an arrow key pans the map, a click on an action's summary opens its
    /// Codex topic, and a click on a name in a decision's choice takes the choice.
    /// </summary>
    private static (bool, bool, bool) Play(ProgramRun run)
    {
        run.Do("click OK", "frames 3");
        Vector3 camera = GameObject.Find("Camera").transform.position;
        run.Do("key LeftArrow");
        // Panning counts as any change in the camera's position between the two reads.
        bool isPanning = GameObject.Find("Camera").transform.position != camera;

        run.Do("click Actions", Drill, Drill, "click \"Host a Feast\"", "frames 2");
        bool isHelpShown = run.Screen().Contains("\"Codex: Happiness\"");

        // Which family action the list offers first depends on the world; the test acts on the
        // marriage as its Act button does.
        GameManager game = Object.FindObjectOfType<GameManager>();
        // DoAction is called directly with the first action whose title starts with Arrange a
        // Marriage, so the result does not depend on the list's order.
        game.ActionManager.DoAction(game.Game.GalaxyView.GetActions(null).First(a => a.Title.ToString().StartsWith("Arrange a Marriage")));
        run.Do("frames 5");
        string choice = game.UpdatePanelsManager.CurrentDecision.GetChoices().First().Title.ToString();
        // This takes the text between "Marry " and the first " of ": a choice titled "Marry A of
        // B" yields "A". If " of " is absent, IndexOf returns -1 and Substring throws.
        string name = choice.Substring("Marry ".Length, choice.IndexOf(" of ") - "Marry ".Length);
        run.Do("click \"" + name + "\"", "frames 3");
        return (isPanning, isHelpShown, run.Screen().Contains(" weds "));
    }

    /// <summary>Drills into the first group row of the All Actions window.</summary>
    private const string Drill = "click \"Action List Item/IconStyledButtonController\"";

    [Fact]
    public void DevToolsToggleShowsAndHidesTheEditorAndUploaderButtons()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            Assert.DoesNotContain("\"EDITOR\"", run.Screen());
            // The On/Off toggle adds both the EDITOR and UPLOADER buttons, and a second click
            // removes them again.
            run.Do("click Options", "click On/Off");
            string screen = run.Screen();
            Assert.Contains("\"EDITOR\"", screen);
            Assert.Contains("\"UPLOADER\"", screen);
            run.Do("click On/Off");
            Assert.DoesNotContain("\"UPLOADER\"", run.Screen());
        }
    }

    [Fact]
    public void ResetRestoresTheDefaultsAndKeepsTheLaunchFlagsUnlessLeftShiftIsHeld()
    {
        using (var run = new ProgramRun(width: 2560, height: 1440))
        {
            run.OpenMenu();
            // Three settings are moved away from their defaults before the reset.
            run.Do("click Options", MusicSlider, "click \"Show help tooltips\"", "click 1.5x");
            run.Do("click \"Reset Settings\"");

            Assert.Equal(1f, MainManager.AudioManager.GetComponent<AudioSource>().volume);
            Assert.Equal(1f, GameObject.Find("Main Canvas").GetComponent<Canvas>().scaleFactor);
            Assert.Contains("Toggle: [x]\n    Text Renderer: \"Show help tooltips\"", run.Screen());
            // A plain reset leaves the launch flags as they were: not a first load, and release
            // notes seen.
            Assert.False(Settings.IsFirstEverLoad);
            Assert.True(Settings.HasSeenCurrentReleaseNotes);

            // With LeftShift held, the reset clears those flags as well.
            run.Do("key LeftShift click \"Reset Settings\"");
            Assert.True(Settings.IsFirstEverLoad);
            Assert.False(Settings.HasSeenCurrentReleaseNotes);
        }
    }
}
