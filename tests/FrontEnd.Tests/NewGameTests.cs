/*
 * Drives the new-game flow through a fresh ProgramRun in each test: the test opens the menu or
 * starts a game, sends click, type, key and frames commands through Do, then checks the screen
 * text and the live selector or GameManager objects. Choices on the new-game screen are held by
 * HouseSelector, TraitsSelector and GameSettingsSelector until Start hands them to the loading
 * control. RunUntil waits until a GameManager holds a Game before a test reads it. Choose fills
 * TraitsSelector's list directly, for trait sets that the typed commands cannot reach.
 */
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using UnityEngine;
using Xunit;

/// <summary>A new game: the new-game screen, Start, the guided scenario.</summary>
public class NewGameTests
{
    [Fact]
    public void NewGameOpensTheScreenAndItsSelectorsAnswer()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            run.Do("click New Game", "frames 2");
            string screen = run.Screen();
            // Each feature row's label shows on screen as quoted text, so the quotes keep a name
            // such as "Hair" from matching inside "Hair Colour".
            foreach (string feature in new[] { "Accessory", "Cloth Colour", "Clothing", "Mouth", "Nose", "Eye Colour", "Eyes", "Eyebrows", "Hair Colour", "Hair", "Face", "Facing", "Skin Colour", "Sex" })
            {
                Assert.Contains("\"" + feature + "\"", screen);
            }
            Assert.Contains("\"Randomize\"", screen);
            Assert.Contains("\"Mods (0)\"", screen);
            Assert.Contains("Emblem: [emblem_", screen);

            // The house and faction names follow the character's last name until edited.
            HouseSelector house = Object.FindObjectOfType<HouseSelector>();
            // The last word of the typed name, Vey, becomes the house name and appears in the
            // faction name.
            run.Do("type \"Portrait Selector/Input Field\" Anna Vey");
            Assert.Equal("Vey", house.HouseNameInput.Text);
            Assert.Contains("Vey", house.FactionNameInput.Text);
            // Once the house name has been edited to Orsini, a new last name still reaches the
            // faction name but no longer changes the house name.
            run.Do("type Vey Orsini", "type \"Portrait Selector/Input Field\" Anna Kell");
            Assert.Equal("Orsini", house.HouseNameInput.Text);
            Assert.Contains("Kell", house.FactionNameInput.Text);

            // The Accessory row's left arrow changes the live portrait.
            string accessory = run.Screen().Split('\n').First(l => l.Contains("accessory: ["));
            run.Do("click \"Portrait Selector/Label/IconStyledButtonController\"");
            Assert.DoesNotContain(accessory, run.Screen());

            // Removing every trait frees the whole budget (Easy: 8); the list's first trait costs
            // its score; Hard leaves 6 points fewer.
            TraitsSelector traits = Object.FindObjectOfType<TraitsSelector>();
            // Each click removes the first trait in the list, so the loop ends only because every
            // pass shrinks the list.
            while (traits.TraitList.Count > 0)
            {
                run.Do("click \"Trait Item/IconStyledButtonController\"");
            }
            Assert.Contains("\"Points left: 8\"", run.Screen());
            // Clicking the first item's image adds that trait back as the only one.
            run.Do("click \"Trait Item/Image\"");
            // For example, a trait scoring 3 leaves 8 - 3 = 5 points, and Hard then shows 5 - 6 =
            // -1.
            int left = 8 - traits.TraitList.Single().Score;
            Assert.Contains("\"Points left: " + left + "\"", run.Screen());
            run.Do("click Hard");
            Assert.Contains("\"Points left: " + (left - 6) + "\"", run.Screen());

            // The dropdown has to be opened before its Diplomacy entry can be clicked.
            run.Do("click \"Traits Selector/Dropdown/Button\"", "click Diplomacy");
            Assert.Equal(HouseRole.Diplomacy, traits.StartingSkill);
        }
    }

    [Fact]
    public void StartWithValidChoicesBuildsTheGameFromThem()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            run.Do("click New Game", "click Hard", "type \"Portrait Selector/Input Field\" Anna Vey", "type Vey Orsini",
                "click \"Traits Selector/Dropdown/Button\"", "click Diplomacy");
            // One trait: the list's first (Personality: Honourable, reputation +4).
            TraitsSelector traits = Object.FindObjectOfType<TraitsSelector>();
            while (traits.TraitList.Count > 0)
            {
                run.Do("click \"Trait Item/IconStyledButtonController\"");
            }
            run.Do("click \"Trait Item/Image\"");
            IStartingTrait chosen = traits.TraitList.Single();
            string faction = Object.FindObjectOfType<HouseSelector>().FactionNameInput.Text;

            // The loading screen hands over to the game and goes.
            Assert.Contains("GameLoadingControl - gameConfig.Seed", run.Do("click Start"));
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            run.Do("frames 5");
            // Once it has handed over, the loading control is gone from the scene.
            Assert.Null(GameObject.Find("Loading Control"));

            Game game = Object.FindObjectOfType<GameManager>().Game;
            Assert.Equal("Anna Vey", game.GalaxyView.PlayerCharacter.GetName());
            Assert.Equal("Orsini", game.GalaxyView.PlayerHouse.GetName(true));
            Assert.Equal(faction, game.GalaxyView.PlayerFaction.GetName());
            Assert.Equal(Difficulty.Hard, game.Difficulty);
            Assert.Equal(HouseRole.Diplomacy, game.GalaxyView.PlayerCharacter.BestRole);
            // The player's general opinion has a single top entry, and its Traits child holds the
            // traits' share.
            float traitsOpinion = game.GalaxyView.PlayerCharacter.GetGeneralOpinionHierarchy().Single().Children.Single(f => f.Text.ToString() == "Traits").Value;
            // The share is the reputation divided by 40, so a reputation of +4 gives 0.1.
            Assert.Equal(chosen.Reputation / 40f, traitsOpinion);
            Assert.NotEqual(0f, traitsOpinion);
            string screen = run.Screen();
            Assert.Contains("\"" + faction + "\"", screen);
            Assert.Contains("\"Anna Vey (you)\"", screen);
        }
    }

    [Fact]
    public void StartWithAGameRunningAsksFirst()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            GameManager first = Object.FindObjectOfType<GameManager>();
            // With a game already running, New Game followed by Start asks for confirmation
            // instead of starting.
            run.Do("key Escape", "frames 2", "click New Game", "click Start");
            Assert.Contains("\"Are you sure?\"", run.Screen());
            run.Do("click No", "frames 2");
            // No keeps the running game and its GameManager.
            Assert.Same(first, Object.FindObjectOfType<GameManager>());

            run.Do("click New Game", "click Start", "click Yes");
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            Assert.NotSame(first, Object.FindObjectOfType<GameManager>());
            // Unity's Object equality reports a destroyed object as equal to null, so this shows
            // that the first manager was destroyed when the new game replaced it.
            Assert.True(first == null);
        }
    }

    /// <summary>
    /// Each set breaks one rule of TraitsSelector.IsValid, and Start does not start. The sets are
    /// put in the selector's list: the typed commands reach only the first trait of the list.
    /// </summary>
    [Fact]
    public void InvalidTraitsKeepStartFromStarting()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            // Easy, the difficulty of a first start.
            run.Do("click New Game");
            TraitsSelector traits = Object.FindObjectOfType<TraitsSelector>();
            string[][] invalidSets =
            {
                // 10 points, over Easy's 8.
                new[] { "Personality: Schemer", "Wealth: Rich Coffers", "Family: Large Family", "Fleet: Veteran Crews" },
                // None from the mandatory (personality) group.
                new[] { "Health: Robust" },
                // Nine, one more than any difficulty but Custom allows.
                new[] { "Personality: Greedy", "Personality: Reckless", "Personality: Schemer", "Wealth: Debts", "Family: Orphan", "Fleet: Old Hulls", "Health: Frail", "Education: Unschooled", "Past: Scandal" },
            };
            // After each invalid set, Start must not bring up a GameLoadingControl.
            foreach (string[] set in invalidSets)
            {
                Choose(traits, set);
                run.Do("click Start", "frames 3");
                Assert.Null(Object.FindObjectOfType<GameLoadingControl>());
            }

            // A valid set of ill repute shows the reputation warning, and starts.
            Choose(traits, "Personality: Ruthless", "Past: Scandal");
            // The reputation warning is drawn with the mod_outdated icon, and Start still goes
            // ahead.
            Assert.Contains("[mod_outdated]", run.Screen());
            run.Do("click Start");
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            Assert.NotNull(Object.FindObjectOfType<GameManager>());
        }
    }

    private static void Choose(TraitsSelector traits, params string[] titles)
    {
        // Clearing first makes each set replace the previous one instead of adding to it.
        traits.TraitList.Clear();
        foreach (string title in titles)
        {
            // Single throws unless exactly one starting trait has the title, so a mistyped title
            // fails the test.
            traits.TraitList.Add(GameConfig.StartingTraitList.Single(t => t.Title == title));
        }
        // The list was changed outside the selector's own commands, so its display and points are
        // refreshed here.
        traits.UpdateContents();
    }

    [Fact]
    public void GuidedScenarioLoadsTheTutorialSaveIntoATutorialGame()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            run.Do("click Guided Scenario");
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            run.Do("frames 5");

            Game game = Object.FindObjectOfType<GameManager>().Game;
            Assert.True(game.TutorialStateManager.IsTutorialGame);
            // The player's name matches the one recorded in the tutorial save's summary.
            Assert.Equal(GameLoader.GetSaveSummary("tutorial.sav").CharacterName, game.GalaxyView.PlayerCharacter.GetName());
            // The tutorial is already showing a message once the game has loaded.
            Assert.NotNull(game.TutorialStateManager.CurrentlyShownMessageType);
        }
    }

    /// <summary>
    /// Unchecking Custom with nothing else checked keeps Custom: the difficulty shown, saved and
    /// handed to the new game stay one.
    /// </summary>
    [Fact]
    public void UncheckingCustomKeepsCustom()
    {
        using (var run = new ProgramRun())
        {
            run.OpenMenu();
            // The first click checks Custom and the second unchecks it; with nothing else checked,
            // both the saved setting and the selector must still read Custom.
            run.Do("click New Game", "click Custom", "click Custom");
            Assert.Equal(Difficulty.Custom, Settings.NewGame_Difficulty);
            Assert.Equal(Difficulty.Custom, Object.FindObjectOfType<GameSettingsSelector>().Difficulty);
        }
    }
}
