using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The tutorial of the guided scenario, which the first launch loads (tutorial.sav).</summary>
public class TutorialTests
{
    /// <summary>The player's portrait on the character card of the bottom-left toolbar.</summary>
    private const string CardPortrait = "click \"Character Card (Dex Kroath)/Portrait (Dex Kroath)\"";

    private static GameManager Game => Object.FindObjectOfType<GameManager>();

    private static void StartGuidedScenario(ProgramRun run)
    {
        run.Do("frames 3", "key Space");
        run.RunUntil(() => Game?.Game != null);
        run.Do("frames 3");
    }

    private static List<RectTransform> Annotations(string name)
    {
        return Game.TutorialUIAnnotationsCanvas.GetComponentsInChildren<Image>()
            .Where(image => image.name == name).Select(image => image.rectTransform).ToList();
    }

    private static string WindowTitle => Object.FindObjectOfType<TutorialWindow>()?.name;

    [Fact]
    public void WelcomeChainRunsFromInitThroughItsClicksTurnAndUpdatesToOpinionDetails()
    {
        using (var run = new ProgramRun())
        {
            StartGuidedScenario(run);
            Assert.Contains("\"Welcome\"", run.Screen());
            run.Do("frames 30");
            Assert.Contains("Playing music tutorial", run.Printed);

            run.Do("click Next");
            Assert.Contains("\"The Menu\"", run.Screen());
            Assert.True(Game.Game.TutorialStateManager.IsSeen<WelcomeMessage>());
            run.Do("click Next");
            Assert.Contains("\"The Map\"", run.Screen());
            run.Do("click Next");
            Assert.Contains("\"Your Character\"", run.Screen());
            Assert.DoesNotContain("\"Next\"", run.Screen());

            // Waits for EntitySelected, which the click on the player's card raises.
            run.Do(CardPortrait);
            Assert.Contains("\"Your Character Panel\"", run.Screen());
            Assert.DoesNotContain("\"Your Character\"", run.Screen());
            Assert.Same(Game.Game.GalaxyView.PlayerCharacter, Game.EntityViewManager.LeftEntity);

            // Each step's own title (the window is named after it) and no raw text key on screen.
            string spouse = Game.Game.GalaxyView.PlayerCharacter.Spouses.Last().GetName();
            string heir = Game.Game.GalaxyView.PlayerHouse.Heir.GetName();
            var steps = new (string Title, string[] Commands)[]
            {
                ("Traits", new[] { "click Next" }), ("Skills", new[] { "click Next" }), ("Tabs", new[] { "click Next" }),
                ("Colonies", new[] { "click Next" }), ("Factions", new[] { "click Next" }), ("Independence", new[] { "click Next" }),
                ("Leagues", new[] { "click Next" }), ("Vassalage", new[] { "click Next" }), ("Unsettled Systems", new[] { "click Next" }),
                ("Houses", new[] { "click Next" }), ("Members", new[] { "click Next" }),
                // Waits for a member of the house, picked in the family tab of the panel the chain left.
                ("Inheritance", new[] { "click [people]", "click \"" + heir + "\"" }),
                ("Victory and Loss", new[] { "click Next" }), ("End Turn", new[] { "click Next" }),
                ("Events", new[] { "click End Turn", "frames 5" }), ("Reactions", new string[0]),
                ("Happiness", new[] { "click Next" }), ("Opinions", new[] { "click Next" }),
                // Waits for the player's own panel, opened from the card, and the spouse contrasted beside it.
                ("Opinion Details", new[] { CardPortrait, "click [people]", "drag \"" + spouse + "\" \"Slot (1)\"" }),
            };
            foreach ((string title, string[] commands) in steps)
            {
                run.Do(commands);
                // The first turn ends with decisions: the first brings Events, the next Reactions.
                run.SeeUpdates(Game, () => WindowTitle == "Tutorial Window (" + title + ")");
                Assert.Equal("Tutorial Window (" + title + ")", WindowTitle);
                Assert.DoesNotContain("Tutorial.", run.Screen());
                if (title == "Events" || title == "Reactions")
                {
                    // Each of the first turn's two petitions comes from a system of the faction that people live in.
                    string from = Regex.Match(run.Screen(), "A failed harvest has left (\\w+) hungry").Groups[1].Value;
                    Assert.Contains(Game.Game.GalaxyView.PlayerFaction.Systems, system => system.GetName() == from && system.IsPopulated);
                }
                if (title == "End Turn")
                {
                    // The welcome update closes; End Turn, where the step points, is on screen and enabled.
                    run.Do("click OK");
                    Assert.True(Game.ActionManager.BottomRightToolbarController.isActiveAndEnabled);
                    Assert.False(run.IsShownDisabled("End Turn"));
                }
            }

            run.Do("click Next");
            Assert.Null(WindowTitle);
            Assert.True(Game.Game.TutorialStateManager.IsSeen<OpinionDetailsMessage>());
            Assert.DoesNotContain("Missing text parameter", run.Printed);
        }
    }

    [Fact]
    public void WindowSitsAtItsStepsCornerAndStaysOnScreenAfterADrag()
    {
        using (var run = new ProgramRun())
        {
            StartGuidedScenario(run);
            run.Do("click Next", "click Next");
            // The Map step: its title and body from its keys, the Next button, the top-right
            // corner 150 in from both edges.
            Assert.Matches("\"The map shows the star systems[^\n]*\"\n(.*\n)*.*\"Next\"\n(.*\n)*.*\"The Map\"", run.Screen());
            RectTransform window = (RectTransform)Object.FindObjectOfType<TutorialWindow>().transform;
            Assert.Equal(new Vector2(1f, 1f), window.anchorMin);
            Assert.Equal(new Vector2(-150f, -150f), window.anchoredPosition);

            // Dragged by its header down onto the card: it follows, but stops at the screen's bottom edge.
            run.Do("drag \"Tutorial Window (The Map)/Window/GameObject/Window Header\" \"Character Card (Dex Kroath)\"");
            Assert.InRange(window.anchoredPosition.x, -(1920f - window.rect.width), -400f);
            Assert.Equal(-(1080f - window.rect.height), window.anchoredPosition.y);
        }
    }

    [Fact]
    public void AnnotationsAppearWhereTheStepsSayFollowTheMapAndClearWithTheStep()
    {
        using (var run = new ProgramRun())
        {
            StartGuidedScenario(run);
            run.Do("click Next", "click Next", "click Next");
            // Your Character: a fixed arrow pointing down at the card, 60 long.
            Rect card = BottomLeftToolbarController.CardRect;
            RectTransform arrow = Assert.Single(Annotations("Tutorial Arrow"));
            Assert.Equal(new Vector2((card.xMin + card.xMax) / 2f + 8f, card.yMax + 20f), arrow.anchoredPosition);
            Assert.Equal(new Vector2(60f, 12f), arrow.sizeDelta);
            Assert.Equal(-90f, arrow.localEulerAngles.z);

            run.Do(CardPortrait);
            Assert.Empty(Annotations("Tutorial Arrow"));

            // Factions: a glow over each system of the player's faction and an arrow at the home
            // system, kept over them while the camera moves there.
            run.Do("click Next", "click Next", "click Next", "click Next", "click Next", "frames 60");
            Assert.Contains("\"Your house leads a faction: the glowing systems are all of it.\"", run.Screen());
            Camera camera = Game.MapCameraMovement.Camera;
            FactionView faction = Game.Game.GalaxyView.PlayerFaction;
            List<RectTransform> glows = Annotations("Tutorial Glow");
            Assert.Equal(faction.Systems.Count(), glows.Count);
            Assert.All(faction.Systems, system => Assert.Contains(glows,
                glow => glow.anchoredPosition == camera.WorldToScreenPoint(system.GetPosition()).Scale()));
            Vector2 home = camera.WorldToScreenPoint(Game.Game.GalaxyView.PlayerHomeSystem.GetPosition() + new Vector3(20f, 20f, 0f)).Scale();
            Assert.Contains(Annotations("Tutorial Arrow"), a => a.anchoredPosition == home);

            run.Do("click Next");
            Assert.Empty(Annotations("Tutorial Glow"));
            Assert.Empty(Annotations("Tutorial Arrow"));
            // Leagues: a glow over each star the map shows (all in the league), none over hidden systems.
            run.Do("click Next");
            Transform stars = GameObject.Find("Stars").transform;
            int shown = Enumerable.Range(0, stars.childCount).Count(i => stars.GetChild(i).gameObject.activeSelf);
            Assert.Equal(shown, Annotations("Tutorial Glow").Count);
            Assert.True(shown < Game.Game.GalaxyView.PlayerLeague.NumSystems);

            // Nothing starts the Council lesson that leads to Family, so it is shown directly: a box
            // over the player's panel, gone once that panel closes.
            Game.TutorialDisplayManager.ShowMessage<FamilyMessage>();
            run.Do("frames 2");
            Assert.Single(Annotations("Tutorial Rectangle"));
            run.Do("click Left RevisedCharacterPanelController/Header/Button (window_close_button)", "frames 2");
            Assert.Null(Game.EntityViewManager.LeftEntity);
            Assert.Empty(Annotations("Tutorial Rectangle"));
        }
    }

    [Fact]
    public void StepsOpenTheirLocksCountersCountAndTheLastStepOpensEverything()
    {
        using (var run = new ProgramRun())
        {
            StartGuidedScenario(run);
            // Before Your Character unlocks PlayerCharacterSelfSelectable, the card does not select.
            run.Do("click Next", "click Next", CardPortrait);
            Assert.Null(Game.EntityViewManager.LeftEntity);
            run.Do("click Next", CardPortrait);
            Assert.Same(Game.Game.GalaxyView.PlayerCharacter, Game.EntityViewManager.LeftEntity);
            Assert.DoesNotContain("\"End Turn\"", run.Screen());

            // Nothing starts the Health lesson that leads to the last step, so it is shown directly.
            Game.TutorialDisplayManager.ShowMessage<HaveFunMessage>();
            run.Do("frames 2");
            Assert.Contains("\"Have Fun\"", run.Screen());
            Assert.Contains("\"End Turn\"", run.Screen());
            Assert.False(run.IsShownDisabled("End Turn"));
            Assert.Contains("Steam overlay: achievement unlocked: CompleteTutorial", run.Printed);
            Assert.True(SteamUserStats.GetStat("Funnel_080_TutorialTurn10", out int ended) && ended == 1);

            run.Do("click Next");
            Assert.True(Game.Game.TutorialStateManager.IsSeen<HaveFunMessage>());
            Assert.False(run.IsShownDisabled("Victory"));

            // The codex button counts its clicks; the count is kept with the save.
            run.Do("click OK", "click ?", "key Escape", "click Save Game");
            string save = Assert.Single(Directory.GetFiles(Path.Combine(run.Folder, "Saves"), "*.sav", SearchOption.AllDirectories));
            Assert.Contains("\"CodexButtonClickCounter\": 1", File.ReadAllText(save));
        }
    }

    [Fact]
    public void LoadingShowsTheSavedStepAgainAndTheChainGoesOn()
    {
        string folder;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            StartGuidedScenario(run);
            run.Do("click Next");
            // The welcome update waits for the player, so the menu cannot save yet: the game saves itself.
            Directory.CreateDirectory(Path.Combine(folder, "Saves", "1.2"));
            Game.Game.Save(Path.Combine(folder, "Saves", "1.2", "Tutorial.sav"));
        }
        using (var run = new ProgramRun(folder: folder))
        {
            run.OpenMenu();
            run.Do("click Continue");
            run.RunUntil(() => Game?.Game != null);
            run.Do("frames 3");
            Assert.Contains("\"The Menu\"", run.Screen());
            Assert.DoesNotContain("\"Welcome\"", run.Screen());
            run.Do("click Next");
            Assert.Contains("\"The Map\"", run.Screen());
        }
    }
}
