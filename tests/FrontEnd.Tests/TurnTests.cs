/*
 * Plays new games through ProgramRun's typed commands (clicks, right-clicks, hovers, typing and
 * frame steps). Each test checks both the printed screen and the engine or Settings state behind
 * it. Every test starts with StartNewGame, which runs until the first turn shows. Most tests then
 * click OK on the first update, because the actions answer "You cannot act now." while an update
 * is on show. Screen checks match quoted labels in Runner.Screen, so a label's exact wording
 * matters. The update-box test depends on its choice surviving a second run in the same folder.
 */
using System.IO;
using System.Linq;
using Telmetra.StarDynasties.Engine.Steam;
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
            // The handler records whether the banner is active at the moment the engine raises
            // PlayerTurnStarted. The banner must therefore be up while the turn runs, and the next
            // assert checks that it is gone afterwards.
            game.Game.PlayerTurnStarted += (s, e) => isBannerShownWhileTheEngineWorks = game.PleaseWait.gameObject.activeSelf;

            // Do returns only the output since the last Do, so the sound check sees just this
            // turn's output.
            string printed = run.Do("click End Turn", "frames 5");

            Assert.True(isBannerShownWhileTheEngineWorks);
            Assert.False(game.PleaseWait.gameObject.activeSelf);
            Assert.Contains("Playing effect separately progressbeep", printed);
            // Exactly one autosave file must exist anywhere under Saves after one ended turn.
            Assert.Single(Directory.GetFiles(Path.Combine(run.Folder, "Saves"), "*_autosave1.sav", SearchOption.AllDirectories));
            string screen = run.Screen();
            Assert.Contains("\"Late 2500\"", screen);
            Assert.Contains("paid their dues", screen);
            // End Turn stays disabled while the new turn's updates are on show. SeeUpdates clicks
            // OK through them, or the last choice on a decision, and only then is acting enabled
            // again.
            Assert.True(run.IsShownDisabled("End Turn"));

            run.SeeUpdates(game);
            Assert.True(game.ActionManager.IsActingEnabled);
            Assert.False(run.IsShownDisabled("End Turn"));

            // The fourth turn is a stat of its own.
            Assert.False(SteamManager.Wrapper.GetStat(SteamStatBoolKey.Halfway));
            // Turn counting: the start is turn 1, the End Turn above makes turn 2, and these two
            // calls make turns 3 and 4. The flag is set by the fourth turn.
            run.EndTurn();
            run.EndTurn();
            Assert.True(SteamManager.Wrapper.GetStat(SteamStatBoolKey.Halfway));
        }
    }

    [Fact]
    public void AllActionsWindowDrillsIntoGroupsAndBackAndActsOnAnAction()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // OK dismisses the first turn's update, so the Actions button can open the All Actions
            // window.
            run.Do("click OK", "frames 3", "click Actions", "frames 3");
            string screen = run.Screen();
            // Dynasty holds Household alone, so the two fold into one group.
            Assert.Contains("\"HOUSEHOLD\"", screen);
            Assert.DoesNotContain("\"DYNASTY\"", screen);
            Assert.Contains("\"Travel\"", screen);
            // A row's moral tokens explain themselves under their header.
            run.Do("hover [moral_thoushaltnot]", "frames 30");
            Assert.Contains("\"How others will judge it |  | Attack System", run.Screen());

            // Drill clicks the first group row. At the root that row is the folded HOUSEHOLD
            // group, which shows FAMILY and its actions, and the root-only Travel is gone. A
            // second drill reaches the list holding Host a Feast.
            run.Do(Drill, "frames 2");
            screen = run.Screen();
            Assert.Contains("\"FAMILY\"", screen);
            Assert.Contains("\"Assign a Task\"", screen);
            Assert.DoesNotContain("\"Travel\"", screen);
            run.Do(Drill, "frames 2");
            Assert.Contains("\"Host a Feast\"", run.Screen());

            // Back and Back again from inside the folded group reach the root.
            run.Do("click Back", "frames 2", "click Back", "frames 2");
            Assert.Contains("\"Travel\"", run.Screen());

            // Two drills and Act take an action from the inner list. The window closes and the "A
            // match for" decision opens. The action costs one point: 3 before, as the travel
            // test's Cancel check shows, and 2 after.
            run.Do(Drill, "frames 2", Drill, "frames 2", "click Act", "frames 5");
            screen = run.Screen();
            Assert.DoesNotContain("\"All Actions\"", screen);
            Assert.Contains("\"A match for ", screen);
            Assert.Equal(2, Object.FindObjectOfType<GameManager>().Game.GalaxyView.PlayerCharacter.ActionPoints);
        }
    }

    [Fact]
    public void DecisionShowsItsChoicesAndTheChosenOneReachesTheEngine()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // This is the same path as the drill test's Act, and it leads to the match decision.
            run.Do("click OK", "frames 3", "click Actions", "frames 3", Drill, "frames 2", Drill, "frames 2");
            string printed = run.Do("click Act", "frames 5");
            GameManager game = Object.FindObjectOfType<GameManager>();
            // The choice titles come from the decision on show, so the test does not depend on
            // their wording.
            var choices = game.UpdatePanelsManager.CurrentDecision.GetChoices().ToList();
            string screen = run.Screen();
            Assert.Contains("Playing effect separately Notification", printed);
            Assert.Contains("\"" + choices[0].Title + "\"", screen);
            Assert.Contains("[status_respect]", screen);
            Assert.Contains("\"Wait for better offers\"", screen);
            // A decision shows its choices in place of an OK button.
            Assert.DoesNotContain("\"OK\"", screen);

            run.Do("click \"" + choices[0].Title + "\"", "frames 5");
            // The chosen match is checked on the house's heir, so the decision concerns the heir.
            var character = game.Game.GalaxyView.PlayerCharacter.House.Heir;
            Assert.True(character.IsMarried);
            Assert.Contains(" weds ", run.Screen());

            // The context tree lists the decision that led here; its row opens it again.
            run.Do("hover \"Context image\"", "frames 3");
            Assert.Contains("\"Context\"", run.Screen());
            // The context row's text is the decision's question, built from the heir's name.
            run.Do("click \"Whom shall " + character.GetName() + " marry?\"", "frames 3");
            Assert.Contains("\"A match for ", run.Screen());
            // OK closes the reopened decision, and the wedding update shows again.
            run.Do("click OK", "frames 3");
            Assert.Contains(" weds ", run.Screen());
        }
    }

    [Fact]
    public void ActionsTabOfAnEntityPanelListsItsActionsWhileThePlayerCanAct()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            var pc = Object.FindObjectOfType<GameManager>().Game.GalaxyView.PlayerCharacter;
            // The portrait opens the player character's entity panel, and Actions opens its tab.
            // The first update is still showing, so the tab refuses to act.
            run.Do("click \"Portrait (" + pc.GetName() + ")\"", "frames 3", "click Actions", "frames 3");
            Assert.Contains("\"You cannot act now.\"", run.Screen());

            // Once the update is dismissed, the tab lists the character's actions under PERSONAL.
            run.Do("click OK", "frames 3");
            string screen = run.Screen();
            Assert.DoesNotContain("\"You cannot act now.\"", screen);
            Assert.Contains("\"PERSONAL\"", screen);
            Assert.Contains("\"Travel\"", screen);
            Assert.Contains("\"Host a Feast\"", screen);

            // Act here leads to the travel question. While that question is open, the tab falls
            // back to "You cannot act now."
            run.Do("click Act", "frames 5");
            screen = run.Screen();
            Assert.Contains("\"Where shall " + pc.GetName() + " travel?\"", screen);
            Assert.Contains("\"You cannot act now.\"", screen);
        }
    }

    [Fact]
    public void DataEntryDecisionTakesTheTypedName()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            // The name of the free system next to the player's system, read from the Found a
            // Colony action.
            string site = ColonySite(game);

            // Right-clicking the system opens its context actions, and Act founds the colony. This
            // brings up a decision that asks for a name and sets IsPlayerTyping while it is open.
            run.Do("rclick " + site, "frames 3", "click Act", "frames 5");
            Assert.Contains("\"A colony at " + site + "\"", run.Screen());
            Assert.True(game.IsPlayerTyping);
            // The type command fills the field named "Input Field" with the words after the name.
            // OK then submits that text as the colony's name.
            run.Do("type \"Input Field\" New Hope", "frames 2", "click OK", "frames 5");

            Assert.Contains("\"The colony of New Hope\"", run.Screen());
            Assert.False(game.IsPlayerTyping);
            // The new system is listed among the player faction's systems under the typed name.
            Assert.Contains(game.Game.GalaxyView.PlayerFaction.Systems, s => s.GetName() == "New Hope");
        }
    }

    [Fact]
    public void ContextActionsWindowShowsTheEntitysActionsAndClosesOnAnActionOrOnExit()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            string site = ColonySite(game);

            run.Do("rclick " + site, "frames 3");
            string screen = run.Screen();
            Assert.Contains("\"Centre in Map\"", screen);
            Assert.DoesNotContain("\"Contrast\"", screen);
            Assert.Contains("\"ECONOMY\"", screen);
            Assert.Contains("\"Found a Colony\"", screen);
            // Moving the pointer onto the context window and then away to End Turn closes the
            // window.
            run.Do("hover \"Centre in Map\"", "hover \"End Turn\"", "frames 2");
            Assert.DoesNotContain("\"Centre in Map\"", run.Screen());

            // Acting from the context window also closes it and spends one of the three points.
            run.Do("rclick " + site, "frames 3", "click Act", "frames 5");
            Assert.DoesNotContain("\"Centre in Map\"", run.Screen());
            Assert.Equal(2, game.Game.GalaxyView.PlayerCharacter.ActionPoints);
        }
    }

    [Fact]
    public void ModeButtonDocksTheUpdateBoxAndTheChoicePersists()
    {
        string folder;
        using (var run = new ProgramRun())
        {
            folder = run.Folder;
            run.StartNewGame();
            // The update box starts in the locked mode. The mode button, found by its object path,
            // switches it to the dynamic mode and sets the Settings flag.
            Assert.Contains("[update_locked]", run.Screen());
            run.Do("click \"Update Box/Window/Content/IconStyledButtonController\"", "frames 2");
            Assert.Contains("[update_dynamic]", run.Screen());
            Assert.True(Settings.Prototyping_NewEventSystem_SideEvent);
        }
        // A second run on the same folder reads the kept preference, so the new game starts in the
        // dynamic mode.
        using (var run = new ProgramRun(folder: folder))
        {
            run.StartNewGame();
            Assert.Contains("[update_dynamic]", run.Screen());
        }
    }

    [Fact]
    public void RecentEventsListsTheTurnsUpdatesByImportanceAndItsFiltersPersist()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // EndTurn sees every update, so all of them are already shown. With the three filters
            // on, the list is empty. The clicks that follow turn each filter off, as the Settings
            // check shows.
            run.EndTurn();
            GameManager game = Object.FindObjectOfType<GameManager>();

            run.Do("click Events", "frames 3");
            Assert.Contains("\"No updates match the filters.\"", run.Screen());
            run.Do("click \"Hide yours\"", "click \"Hide already shown\"", "click \"Hide trivial\"", "frames 2");
            Assert.False(Settings.TurnLog_HideYours || Settings.TurnLog_HideAlreadyShown || Settings.TurnLog_HideTrivial);
            string screen = run.Screen();
            // The welcome update must be listed above the income update, and both must be present.
            int welcome = screen.IndexOf(" takes the lead of ");
            int income = screen.IndexOf(" collected ");
            Assert.True(welcome >= 0 && welcome < income);
            // The welcome names five characters: the lead card and four in the bank.
            var welcomeRow = game.TurnSummaryController.GetComponentsInChildren<Telmetra.StarDynasties.Engine.UI.LargeUpdateRowController>()
                .Single(r => r.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text.Contains(" takes the lead of ")));
            Assert.Equal(5, welcomeRow.GetComponentsInChildren<ReactionCharacterCardController>().Length);

            // Clicking the income row's summary closes Recent Events and opens that update in
            // full.
            run.Do("click \"" + game.Game.GetTurnSummary().Single(u => u.Name == "Economy.IncomeUpdate").Summary + "\"", "frames 3");
            screen = run.Screen();
            Assert.DoesNotContain("\"Recent Events\"", screen);
            Assert.Contains("\"Income of ", screen);

            // After the update is closed, Space closes a reopened Recent Events window.
            run.Do("click OK", "frames 3", "click Events", "frames 3", "key Space", "frames 2");
            Assert.DoesNotContain("\"Recent Events\"", run.Screen());
        }
    }

    [Fact]
    public void ChooseSystemPanelAsksWhereToTravelAndTakesTheFocusedCandidateOrNone()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            var pc = game.Game.GalaxyView.PlayerCharacter;
            var candidate = pc.Location.LinkedSystems.First();
            // A right-click on the player's portrait opens the context actions, and Act there asks
            // where to travel.
            string travel = "rclick \"Portrait (" + pc.GetName() + ")\"";

            run.Do(travel, "frames 3", "click Act", "frames 5");
            string screen = run.Screen();
            Assert.Contains("\"Where shall " + pc.GetName() + " travel?\"", screen);
            // Cancel closes the question without spending a point, so the character keeps all
            // three.
            run.Do("click Cancel", "frames 3");
            Assert.DoesNotContain(" travel?\"", run.Screen());
            Assert.Equal(3, pc.ActionPoints);

            // Hovering a candidate names it with its owning faction, or with "(unclaimed)" when it
            // has none.
            run.Do(travel, "frames 3", "click Act", "frames 5", "hover " + candidate.GetName(), "frames 2");
            Assert.Contains("\"" + candidate.GetName() + (candidate.Faction == null ? " (unclaimed)" : " of " + candidate.Faction.GetName()) + "\"", run.Screen());
            // Clicking the candidate takes it and moves the character there.
            run.Do("click " + candidate.GetName(), "frames 5");
            Assert.DoesNotContain(" travel?\"", run.Screen());
            Assert.Equal(candidate, pc.Location);
            Assert.Contains(" arrives at " + candidate.GetName(), run.Screen());
        }
    }

    [Fact]
    public void PopupSettingsDropdownsSetTheImportanceModifiersAndPersist()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // The bottom right toolbar's button opens the Popup Settings window.
            run.Do("click OK", "frames 3", "click \"Bottom Right Toolbar/IconStyledButtonController\"", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            var window = Object.FindObjectOfType<Telmetra.StarDynasties.Engine.UI.UpdatePopupsSettingsWindowController>();
            Assert.Contains("\"Popup Settings\"", run.Screen());
            // The label and the dropdown fill the width between the side margins.
            Assert.Equal(140 + 100 + 10 + 10, ((RectTransform)window.transform).rect.width);

            // Each dropdown starts at Normal, and each "click Normal" opens the next dropdown
            // still showing it. Less, More and Highest therefore set kin to -1, house members to 1
            // and overall to 2, in that order.
            run.Do("click Normal", "click List/Less", "click Normal", "click List/More", "click Normal", "click List/Highest", "frames 2");
            var galaxy = game.Game.GalaxyView;
            Assert.Equal((-1, 1, 2), (galaxy.KinImportanceModifier, galaxy.HouseMembersImportanceModifier, galaxy.OverallImportanceModifier));
            // The same three values are kept in PlayerPrefs.
            Assert.Equal((-1, 1, 2), (PlayerPrefs.GetInt("Popups_KinImportanceModifier"), PlayerPrefs.GetInt("Popups_HouseMembersImportanceModifier"), PlayerPrefs.GetInt("Popups_OverallImportanceLevel")));
            Assert.True(Settings.Popups_SettingsSetAtLeastOnce);
        }
    }

    [Fact]
    public void NewsOfOthersPopsUpAsABubbleThatDetailsOpensInFull()
    {
        using (var run = new ProgramRun())
        {
            // Popup settings kept from an earlier game: every update pops up.
            Settings.Popups_OverallImportanceModifier = 2;
            Settings.Popups_SettingsSetAtLeastOnce = true;
            run.StartNewGame();
            // The first update is dismissed and the turn ended, but the next turn's updates are
            // left on show.
            run.Do("click OK", "frames 3", "click End Turn", "frames 5");
            GameManager game = Object.FindObjectOfType<GameManager>();
            Assert.Equal(2, game.Game.GalaxyView.OverallImportanceModifier);
            // Updates are clicked through, at most ten, until one shows a Details button, which is
            // the bubble form.
            run.SeeUpdates(game, () => run.Screen().Contains("\"Details\""));

            var update = game.UpdatePanelsManager.CurrentUpdate;
            // The bubble belongs to an update that does not concern the player character.
            Assert.False(update.IsRelatedToPC);
            string screen = run.Screen();
            Assert.Contains("\"" + update.Summary + "\"", screen);
            // The bubble shows the summary only. Details opens the full view with the title and
            // description and without the Details button.
            Assert.DoesNotContain("\"" + update.Description + "\"", screen);
            run.Do("click Details", "frames 2");
            screen = run.Screen();
            Assert.Contains("\"" + update.Title + "\"", screen);
            Assert.Contains("\"" + update.Description + "\"", screen);
            Assert.DoesNotContain("\"Details\"", screen);
        }
    }

    [Fact]
    public void PopupSettingsNoticeComesAfterManyUpdatesAndItsTogglesDoWhatTheySay()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            // Turns end until the notice first shows, up to twenty. Updates are cleared only while
            // it has not shown, so the notice stays on screen for the checks below.
            for (int turn = 0; turn < 20 && Settings.NumTimesPopupsNoticeShown == 0; turn++)
            {
                run.Do("click End Turn", "frames 5");
                if (Settings.NumTimesPopupsNoticeShown == 0)
                {
                    run.SeeUpdates(game);
                }
            }

            // At least sixteen updates were shown before the notice came.
            Assert.True(game.Game.NumUpdatesShown >= 16);
            string screen = run.Screen();
            Assert.Contains("\"Many updates have popped up. You can have fewer.\"", screen);
            // On its first showing the notice offers no "Do not show again".
            Assert.DoesNotContain("\"Do not show again\"", screen);
            // Docking sets the side-event flag. Fewer updates sets the overall modifier to -1 in
            // both the game and Settings.
            run.Do("click \"Dock updates at the side\"", "click \"Show fewer updates\"", "frames 2");
            Assert.True(Settings.Prototyping_NewEventSystem_SideEvent);
            Assert.Equal(-1, game.Game.GalaxyView.OverallImportanceModifier);
            Assert.Equal(-1, Settings.Popups_OverallImportanceModifier);
        }
    }

    /// <summary>The free system next to the player's, where Found a Colony settles.</summary>
    private static string ColonySite(GameManager game)
    {
        // Single requires exactly one Found a Colony action for the player. The system's name is
        // the part of its title after ": ".
        return game.Game.GalaxyView.GetActions(null).Single(a => a.Title.ToString().StartsWith("Found a Colony")).Title.ToString().Split(": ")[1];
    }

    /// <summary>Drills into the first group row of the All Actions window.</summary>
    internal const string Drill = "click \"Action List Item/IconStyledButtonController\"";
}
