/*
 * Drives the running game through ProgramRun's scripted steps ("click", "hover", "rclick", "drag",
 * "key", "frames N") and checks the printed screen text against values read straight from the
 * GameManager and its engine objects. Each test opens its own run, and most start a new game and
 * click OK to close the welcome update, because the toolbar buttons stay disabled until then.
 * Tooltip checks hover a control and wait 30 frames before reading the screen, while clicks wait
 * only a few frames. SlotPortrait and WindowTitle build the object paths and parse the screen text
 * that several assertions share.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The in-game HUD: toolbars, hints, quickbar, banners.</summary>
public class HudTests
{
    [Fact]
    public void BottomLeftToolbarShowsTheEnginesValuesAndItsLabelsOpenTheirCodexTopics()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // OK closes the welcome update, and the frames let the toolbar refresh before the
            // engine values are read.
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            var pc = game.Game.GalaxyView.PlayerCharacter;
            var faction = game.Game.GalaxyView.PlayerFaction;
            // The vassal label reads "count/limit", so 1 vassal of 3 gives "1/3". The same text
            // serves as both the hover target and the click target further down.
            string vassals = faction.NumVassals + "/" + faction.MaxVassals;
            string screen = run.Screen();
            Assert.Equal("Revised Character Card (" + pc.GetName() + ")", game.ActionManager.BottomLeftToolbarController.gameObject.GetComponentInChildren<RevisedCharacterCardController>().name);
            // Wealth is floored, not rounded, so 123.9 credits shows as "123". The pattern expects
            // the quoted number, then its icon on the next line of the screen text.
            Assert.Matches("\"" + Math.Floor(pc.Wealth) + "\"\\n\\s*Money Icon", screen);
            Assert.Matches("\"" + vassals + "\"\\n\\s*Vassal Icon", screen);
            Assert.Matches("\"3\"\\n\\s*AP Icon", screen);

            run.Do("hover \"Reputation Indicator\"", "frames 30");
            // GeneralOpinion is a fraction shown as a rounded percent, so 0.426 becomes "43%".
            // Tooltip lines appear joined by " | " in the screen text.
            Assert.Contains("\"Reputation " + Math.Round(pc.GeneralOpinion * 100) + "% |", run.Screen());
            run.Do("hover \"" + vassals + "\"", "frames 30");
            Assert.Contains("\"Vassals: " + vassals + " | " + faction.VassalLimitDesc + " |", run.Screen());
            run.Do("hover \"3\"", "frames 30");
            // The breakdown's newlines become " | " because the screen prints tooltip lines that
            // way.
            Assert.Contains("\"" + pc.ActionPointsBreakdown.ToString().Replace("\n", " | "), run.Screen());

            string money = Math.Floor(pc.Wealth).ToString();
            run.Do("hover " + money, "frames 30");
            // Income uses the "n1" format, so 12.345 becomes "12.3" under the current culture's
            // separators.
            Assert.Contains("\"" + money + " credits. Income: " + pc.House.FinalIncomeThisTick.ToString("n1") + " a turn. |", run.Screen());
            // Clicking the money label opens the player's house on its Accounts tab.
            run.Do("click " + money, "frames 3");
            screen = run.Screen();
            Assert.Contains("\"" + pc.House.GetName() + "\"", screen);
            Assert.Contains("\"Accounts\"", screen);

            // Each label is paired with the codex topic it opens. The last two labels are the
            // vassal text and the AP count, so they must still match the values shown above.
            foreach ((string label, string topic) in new[] { ("Reputation Indicator", "Opinion"), ("Happiness Indicator", "Happiness"), (vassals, "Vassal Limit"), ("3", "Action Points") })
            {
                run.Do("click \"" + label + "\"", "frames 2");
                Assert.Contains("\"Codex: " + topic + "\"", run.Screen());
                // OK closes the codex window before the next label is clicked.
                run.Do("click OK", "frames 2");
            }

            // The labels follow what an action spends.
            run.Do("click Actions", "frames 3", TurnTests.Drill, "frames 2", TurnTests.Drill, "frames 2", "click Act", "frames 3", "click \"Wait for better offers\"", "frames 5");
            // Waiting cost one action point, so the label drops from 3 to 2.
            Assert.Matches("\"2\"\\n\\s*AP Icon", run.Screen());
        }
    }

    [Fact]
    public void HintsOpenTheSuggestedEntityAndARightClickHidesOneForFourTurns()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            var heir = game.Game.GalaxyView.PlayerCharacter.House.Heir;
            // The three tooltip lines, joined by " | " as the screen prints them.
            string hint = "Your heir " + heir.GetName() + " is of age and unmarried. | Click to look at it. | Right-click to hide this hint for 4 turns.";
            // On a fresh game the first hint is the one about the heir.
            run.Do("hover " + FirstHint, "frames 30");
            Assert.Contains(hint, run.Screen());

            run.Do("click " + FirstHint, "frames 3");
            // The heir's panel opens on the Family tab the hint names, not on its first tab.
            Assert.Same(heir, game.EntityViewManager.LeftEntity);
            Assert.Contains("\"Family\"", run.Screen());
            Assert.DoesNotContain("\"Feelings\"", run.Screen());

            // After the right-click, hovering again must no longer bring up the tooltip.
            run.Do("rclick " + FirstHint, "frames 2", "hover " + FirstHint, "frames 30");
            Assert.DoesNotContain(hint, run.Screen());
            // Four ended turns use up the hiding period, after which the hint shows again.
            for (int turn = 0; turn < 4; turn++)
            {
                run.EndTurn();
            }
            run.Do("hover " + FirstHint, "frames 30");
            Assert.Contains(hint, run.Screen());
        }
    }

    [Fact]
    public void BottomRightToolbarOpensItsWindowsOnlyOnThePlayersTurn()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            GameManager game = Object.FindObjectOfType<GameManager>();
            // The welcome update waits for the player: the window buttons and End Turn wait too.
            Assert.True(run.IsShownDisabled("Secrets"));
            Assert.True(run.IsShownDisabled("End Turn"));
            // The disabled button opens nothing, so WindowTitle finds no header tab and returns
            // null.
            run.Do("click Secrets", "frames 2");
            Assert.Null(WindowTitle(run.Screen()));
            // Once the welcome is closed, the date label's tooltip names the turn and the
            // difficulty.
            run.Do("click OK", "frames 3", "hover \"Early 2500\"", "frames 30");
            Assert.Contains("\"Turn 1 | Difficulty: " + Telmetra.StarDynasties.Engine.GameConfig.GetName(game.Game.Difficulty) + "\"", run.Screen());

            // Each toolbar button is paired with the title of the window it opens. The last button
            // has no text of its own, so it is addressed by its object path.
            foreach ((string button, string title) in new[] { ("Secrets", "Known Secrets"), ("Actions", "All Actions"), ("Victory", "Victory"), ("Contacts", "Contacts"), ("Events", "Recent Events"), ("?", "Codex"), ("\"Bottom Right Toolbar/IconStyledButtonController\"", "Popup Settings") })
            {
                run.Do("click " + button, "frames 3");
                Assert.Equal(title, WindowTitle(run.Screen()));
                run.Do("click OK", "frames 2");
            }

            // The [security] icon button switches the map mode to unrest.
            run.Do("click [security]", "frames 2");
            Assert.Equal("Unrest", game.MapManager.MapMode.Icon.Text);
            run.Do("click [icon_feedback]", "frames 2");
            // The feedback button writes exactly one report file into the run's UserReports
            // folder.
            Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(run.Folder, "UserReports")));
        }
    }

    [Fact]
    public void GuidedScenarioKeepsTheBottomRightToolbarAndEndTurnBehindTheirLocks()
    {
        using (var run = new ProgramRun())
        {
            // This run never calls StartNewGame. In a fresh folder, a key at the intro loads the
            // guided scenario instead of building the menu.
            run.Do("frames 3", "key Space", "frames 3");
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            run.Do("frames 5");
            var tutorial = Object.FindObjectOfType<GameManager>().Game.TutorialStateManager;
            // While its lock is closed, End Turn is left off the screen entirely, not merely shown
            // disabled.
            Assert.DoesNotContain("\"End Turn\"", run.Screen());

            // The guided scenario's messages open the locks as it goes: the End Turn step opens the
            // one that the toolbar and its End Turn button both read.
            tutorial.Unlock(TutorialLock.EndTurn);
            run.Do("frames 2");
            Assert.Contains("\"End Turn\"", run.Screen());
            // After the unlock the button is both shown and enabled.
            Assert.False(run.IsShownDisabled("End Turn"));
        }
    }

    [Fact]
    public void QuickbarPinsADroppedEntityKeepsItInTheSaveAndLetsItGo()
    {
        // These values outlive the first run, so the second run on the same folder can check the
        // saved quickbar.
        string folder, name;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            name = game.Game.GalaxyView.PlayerCharacter.GetName();

            // Quickbar is indexed from 0 while slot names count from 1, so "Slot (2)" is
            // Quickbar[1].
            run.Do("drag \"Portrait (" + name + ")\" \"Slot (2)/Background Test\"", "frames 2");
            Assert.Same(game.Game.GalaxyView.PlayerCharacter, game.Quickbar[1]);
            // Holding Ctrl while right-clicking the pinned portrait unpins it.
            run.Do("key LeftControl rclick " + SlotPortrait(2, name), "frames 2");
            Assert.Null(game.Quickbar[1]);
            // Dragging a pinned portrait off the quickbar onto another control also empties its
            // slot.
            run.Do("drag \"Portrait (" + name + ")\" \"Slot (3)/Background Test\"", "frames 2", "drag " + SlotPortrait(3, name) + " \"End Turn\"", "frames 2");
            Assert.Null(game.Quickbar[2]);

            // Escape opens the in-game menu, and Save Game writes the save that the next run's
            // Continue loads.
            run.Do("drag \"Portrait (" + name + ")\" \"Slot (4)/Background Test\"", "frames 2", "key Escape", "frames 2", "click Save Game", "frames 3");
        }
        // A second run on the same folder plays the part of the next launch.
        using (var run = new ProgramRun(folder: folder))
        {
            run.OpenMenu();
            run.Do("click Continue");
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            run.Do("frames 5");
            // Slot 4 is Quickbar[3]. The ?. makes an empty slot fail the equality check instead of
            // throwing.
            Assert.Equal(name, Object.FindObjectOfType<GameManager>().Quickbar[3]?.GetName());
        }
    }

    [Fact]
    public void ContrastFollowsHoverThenPinThenPlayerAndTheFlipButtonSwapsItWithTheFocus()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            var pc = game.Game.GalaxyView.PlayerCharacter;
            var heir = pc.House.Heir;
            // The player's own card carries the "(you)" suffix.
            Assert.Contains("\"" + pc.GetName() + " (you)\"", run.Screen());

            // The heir's hint opens the heir's panel, whose portrait is dropped on the contrast slot.
            run.Do("click " + FirstHint, "frames 2", "drag \"Portrait (" + heir.GetName() + ")\" \"Slot (1)/Background Test\"", "frames 2");
            // Slot 1 is the contrast slot, so the character pinned there becomes the contrast.
            Assert.Same(heir, game.ContrastedCharacterManager.ContrastCharacter);
            Assert.Contains("\"" + heir.GetName() + " of " + pc.House.GetName() + "\"", run.Screen());
            // Hovering a portrait overrides the pin for as long as it lasts. Hovering End Turn,
            // which holds no character, falls back to the pinned heir.
            run.Do("hover \"Portrait (" + pc.GetName() + ")\"", "frames 2");
            Assert.Same(pc, game.ContrastedCharacterManager.ContrastCharacter);
            run.Do("hover \"End Turn\"", "frames 2");
            Assert.Same(heir, game.ContrastedCharacterManager.ContrastCharacter);

            // With the player focused, the flip button swaps them: the heir becomes the focus and
            // the player takes the pin.
            run.Do("click \"Portrait (" + pc.GetName() + ")\"", "frames 2", "click [verticalflip]", "frames 2");
            Assert.Same(heir, game.EntityViewManager.LeftEntity);
            Assert.Same(pc, game.Quickbar.ContrastedCharacter);

            // Unpinning slot 1 leaves no pin, so the contrast falls back to the player.
            run.Do("key LeftControl rclick " + SlotPortrait(1, pc.GetName()), "frames 2");
            Assert.Null(game.Quickbar.ContrastedCharacter);
            Assert.Same(pc, game.ContrastedCharacterManager.ContrastCharacter);
        }
    }

    [Fact]
    public void ExpeditionsPanelFillsEachTurnAndOpensItsCodexTopic()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            run.Do("hover \"Expeditions Panel/Tooltip Detector\"", "frames 30");
            // A fresh game starts with 0 of the 1,300 points the panel counts towards.
            Assert.Contains("\"Expedition points: 0 of 1,300. |", run.Screen());

            run.Do("click End Turn", "frames 5", "hover \"Expeditions Panel/Tooltip Detector\"", "frames 30");
            // "n0" groups thousands under the current culture, so 1234 becomes "1,234".
            Assert.Contains("\"Expedition points: " + game.Game.GalaxyView.ExpeditionPoints.ToString("n0") + " of 1,300. |", run.Screen());
            Assert.True(game.Game.GalaxyView.ExpeditionPoints > 0);
            // The bar holds the fraction of 1300, so 325 points give 0.25.
            Assert.Equal(game.Game.GalaxyView.ExpeditionPoints / 1300f, game.ActionManager.BottomRightToolbarController.ExpeditionsPanel.gameObject.GetComponentInChildren<BarController>().Value);

            run.Do("click \"Expeditions Panel/Tooltip Detector\"", "frames 2");
            Assert.Equal("Codex: Expeditions", WindowTitle(run.Screen()));
        }
    }

    /// <summary>The portrait of the character card in a quickbar slot (numbered from 1).</summary>
    private static string SlotPortrait(int slot, string name)
    {
        // The path runs through the card's nested objects, and each level is named after the
        // character.
        return "\"Slot (" + slot + ")/Entity Card (" + name + ")/Revised Character Card (" + name + ")/Character Card (" + name + ")/Portrait (" + name + ")\"";
    }

    /// <summary>The title on the header tab of the window shown, if any.</summary>
    private static string WindowTitle(string screen)
    {
        // The capture stops at the next quote, which gives the text of the renderer under the
        // window's header tab.
        Match title = Regex.Match(screen, "Tab: \\[window_header_tab\\]\\n\\s*Text Renderer: \"([^\"]*)\"");
        // A null result means no window is shown. Tests use this to assert that a disabled button
        // opened nothing.
        return title.Success ? title.Groups[1].Value : null;
    }

    private const string FirstHint = "\"Hints Panel/IconStyledButtonController\"";
}
