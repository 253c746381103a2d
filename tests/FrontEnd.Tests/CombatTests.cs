using System.Collections.Generic;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using UnityEngine;
using Xunit;

/// <summary>Combat: the build-up before a battle and the battle's rounds, from the Attack System action.</summary>
public class CombatTests
{
    private FleetView PlayerFleet;

    /// <summary>
    /// A new game; Attack System on the system the All Actions window offers, from that system's
    /// context actions, with the player in command: the build-up window opens.
    /// </summary>
    private Game StartAttack(ProgramRun run)
    {
        run.StartNewGame();
        Game game = Object.FindObjectOfType<GameManager>().Game;
        game.GalaxyView.CombatResolution.BuildupStarted += (buildup, allied, enemy) => PlayerFleet = allied;
        run.Do("click OK", "click Actions", "frames 2");
        string target = Regex.Match(run.Screen(), "Attack System: (\\w+)").Groups[1].Value;
        run.Do("click Back", "rclick " + target, "frames 2", "click Act", "frames 2",
            "click " + game.GalaxyView.PlayerCharacter.GetName() + " takes command", "frames 5");
        return game;
    }

    [Fact]
    public void HiredMercenariesCostMoneyAndStrengthenThePlayersFleetBeforeTheLaunch()
    {
        using (var run = new ProgramRun())
        {
            var player = StartAttack(run).GalaxyView.PlayerCharacter;
            float wealth = player.Wealth;
            float strength = PlayerFleet.Strength.Total;
            Assert.Contains("moves to attack", run.Screen());
            Assert.Contains("\"Retreat\"", run.Screen());

            run.Do("click 10 credits: 3", "frames 2");
            Assert.Equal(wealth - 10f, player.Wealth);
            Assert.Equal(strength + 3f, PlayerFleet.Strength.Total);
            Assert.Contains("hires 1 mercenary unit for 10 credits.", run.Screen());
            // The toolbar shows the money left at once, before the battle.
            Assert.Matches("\"" + (int)player.Wealth + "\"\\n\\s*Money Icon", run.Screen());

            run.Do("click Launch Attack", "frames 5");
            Assert.DoesNotContain("Preparing for Battle", run.Screen());
            Assert.Contains("Battle of ", run.Screen());
        }
    }

    /// <summary>
    /// The window's placement is measured from the canvas's centre; it was once set as if from the
    /// left edge, which put the window against the right edge.
    /// </summary>
    [Fact]
    public void BuildupWindowStaysCentredWhenTheUIScaleChanges()
    {
        using (var run = new ProgramRun())
        {
            StartAttack(run);
            run.Do("key Escape", "click Options", "click 1.25x", "key Escape", "frames 2");

            Vector3[] corners = new Vector3[4];
            ((RectTransform)Object.FindObjectOfType<CombatBuildupWindowController>().transform).GetWorldCorners(corners);
            Assert.Equal(Screen.width / 2f, (corners[0].x + corners[2].x) / 2f, 1);
        }
    }

    [Fact]
    public void ChosenTacticsPlayTheRoundsAndOKFinishesTheCombatWithAWinner()
    {
        using (var run = new ProgramRun())
        {
            Game game = StartAttack(run);
            var events = new List<TutorialEvent>();
            game.TutorialStateManager.EventTriggered += events.Add;
            run.Do("click Launch Attack", "frames 5");

            // Each round a row of the player's tactic panel (the left, the attacker's), then the
            // round plays out until the tutorial hears it continue; OK opens once the battle is over.
            for (int round = 1; round <= 5 && run.Screen().Contains("OK Button: (disabled)"); round++)
            {
                run.Do("click \"Text Button#2\"");
                for (int wait = 0; wait < 30 && events.FindAll(e => e == TutorialEvent.CombatContinue).Count < round; wait++)
                {
                    run.Do("frames 10");
                }
                run.Do("frames 2");
            }
            // The first round's steps in order: tactics, (counters,) rolls, damage.
            Assert.Matches("Round 1 \\| Choose your tactic on the left\\. \\| Attacker: Flank \\| Defender: [^|]+ \\|.* Attacker rolls 10-40:\\d+ \\| "
                + "Defender rolls 10-40:\\d+ \\|  \\| Attacker deals [\\d.]+ \\| Defender deals [\\d.]+", run.Screen());
            Assert.Matches("(wins the battle|holds the field)\\.", run.Screen());
            Assert.Contains("Playing effect suspense", run.Printed);

            run.Do("click OK", "frames 5");
            Assert.DoesNotContain("Battle of ", run.Screen());
            Assert.Matches("(Victory|Defeat) at ", run.Screen());
            Assert.Contains(TutorialEvent.CombatFinished, events);
        }
    }
}
