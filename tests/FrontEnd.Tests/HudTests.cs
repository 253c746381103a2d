using System;
using System.Linq;
using System.Text.RegularExpressions;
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
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            var pc = game.Game.GalaxyView.PlayerCharacter;
            var faction = game.Game.GalaxyView.PlayerFaction;
            string vassals = faction.NumVassals + "/" + faction.MaxVassals;
            string screen = run.Screen();
            Assert.Equal("Revised Character Card (" + pc.GetName() + ")", game.ActionManager.BottomLeftToolbarController.GetComponentInChildren<RevisedCharacterCardController>().name);
            Assert.Matches("\"" + Math.Floor(pc.Wealth) + "\"\\n\\s*Money Icon", screen);
            Assert.Matches("\"" + vassals + "\"\\n\\s*Vassal Icon", screen);
            Assert.Matches("\"3\"\\n\\s*AP Icon", screen);

            run.Do("hover \"Reputation Indicator\"", "frames 30");
            Assert.Contains("\"Reputation " + Math.Round(pc.GeneralOpinion * 100) + "% |", run.Screen());
            run.Do("hover \"" + vassals + "\"", "frames 30");
            Assert.Contains("\"Vassals: " + vassals + " | " + faction.VassalLimitDesc + " |", run.Screen());
            run.Do("hover \"3\"", "frames 30");
            Assert.Contains("\"" + pc.ActionPointsBreakdown.ToString().Replace("\n", " | "), run.Screen());

            string money = Math.Floor(pc.Wealth).ToString();
            run.Do("hover " + money, "frames 30");
            Assert.Contains("\"" + money + " credits. Income: " + pc.House.FinalIncomeThisTick.ToString("n1") + " a turn. |", run.Screen());
            run.Do("click " + money, "frames 3");
            screen = run.Screen();
            Assert.Contains("\"" + pc.House.GetName() + "\"", screen);
            Assert.Contains("\"Accounts\"", screen);

            foreach ((string label, string topic) in new[] { ("Reputation Indicator", "Opinion"), ("Happiness Indicator", "Happiness"), (vassals, "Vassal Limit"), ("3", "Action Points") })
            {
                run.Do("click \"" + label + "\"", "frames 2");
                Assert.Contains("\"Codex: " + topic + "\"", run.Screen());
                run.Do("click OK", "frames 2");
            }

            // The labels follow what an action spends.
            run.Do("click Actions", "frames 3", Drill, "frames 2", Drill, "frames 2", "click Act", "frames 3", "click \"Wait for better offers\"", "frames 5");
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
            string hint = "Your heir " + heir.GetName() + " is of age and unmarried. | Click to look at it. | Right-click to hide this hint for 4 turns.";
            run.Do("hover " + FirstHint, "frames 30");
            Assert.Contains(hint, run.Screen());

            run.Do("click " + FirstHint, "frames 3");
            Assert.Same(heir, game.EntityViewManager.LeftEntity);
            Assert.Contains("\"Family\"", run.Screen());

            run.Do("rclick " + FirstHint, "frames 2", "hover " + FirstHint, "frames 30");
            Assert.DoesNotContain(hint, run.Screen());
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
            run.Do("click Secrets", "frames 2");
            Assert.Null(WindowTitle(run.Screen()));
            run.Do("click OK", "frames 3", "hover \"Early 2500\"", "frames 30");
            Assert.Contains("\"Turn 1 | Difficulty: " + Telmetra.StarDynasties.Engine.GameConfig.GetName(game.Game.Difficulty) + "\"", run.Screen());

            foreach ((string button, string title) in new[] { ("Secrets", "Known Secrets"), ("Actions", "All Actions"), ("Victory", "Victory"), ("Contacts", "Contacts"), ("Events", "Recent Events"), ("?", "Codex"), ("\"Bottom Right Toolbar/IconStyledButtonController\"", "Popup Settings") })
            {
                run.Do("click " + button, "frames 3");
                Assert.Equal(title, WindowTitle(run.Screen()));
                run.Do("click OK", "frames 2");
            }

            run.Do("click [security]", "frames 2");
            Assert.Equal("Unrest", game.MapManager.MapMode.Icon.Text);
            run.Do("click [icon_feedback]", "frames 2");
            Assert.True(GameObject.Find("UserReportForm").GetComponent<Canvas>().enabled);
            Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(run.Folder, "UserReports")));
        }
    }

    /// <summary>The title on the header tab of the window shown, if any.</summary>
    private static string WindowTitle(string screen)
    {
        Match title = Regex.Match(screen, "Tab: \\[window_header_tab\\]\\n\\s*Text Renderer: \"([^\"]*)\"");
        return title.Success ? title.Groups[1].Value : null;
    }

    private const string FirstHint = "\"Hints Panel/IconStyledButtonController\"";

    private const string Drill = "click \"Action List Item/IconStyledButtonController\"";
}

public class HudExplore
{
    [Fact]
    public void Explore()
    {
        using (var run = new ProgramRun())
        {
            run.Do("frames 3", "key Space", "frames 3");
            for (int i = 0; i < 300 && Object.FindObjectOfType<GameManager>()?.Game == null; i++) { System.Threading.Thread.Sleep(10); run.Do("frames 1"); }
            run.Do("frames 10", "screen");
            var game = Object.FindObjectOfType<GameManager>();
            var t = game.Game.TutorialStateManager;
            System.IO.File.WriteAllText("/tmp/jt-hud.txt", run.Printed + "\nLOCKS " + string.Join(",", System.Enum.GetValues(typeof(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock)).Cast<Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock>().Where(l => t.IsUnlocked(l))) + " tut=" + t.IsTutorialGame);
        }
    }
}
