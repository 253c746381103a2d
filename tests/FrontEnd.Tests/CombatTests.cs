using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CombatTests
{
    private readonly ITestOutputHelper Out;
    public CombatTests(ITestOutputHelper o) { Out = o; }

    [Fact]
    public void JwScratch()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            var game = Object.FindObjectOfType<GameManager>().Game;
            var pf = game.GalaxyView.PlayerCharacter.GetFaction();
            var home = game.GalaxyView.PlayerHomeSystem;
            var all = new System.Collections.Generic.List<Telmetra.StarDynasties.Engine.Views.StarSystemView> { home };
            for (int i = 0; i < all.Count; i++) foreach (var l in all[i].LinkedSystems) if (!all.Contains(l)) all.Add(l);
            var target = all.First(s => s.Faction != null && s.Faction != pf && s.LinkedSystems.Any(l => l.Faction == pf));
            run.Do("click OK", "frames 10", "rclick " + target.GetName(), "frames 10", "click Act", "frames 10");
            run.Do("click " + game.GalaxyView.PlayerCharacter.GetName() + " takes command", "frames 10");
            Out.WriteLine("=====BUILDUP " + game.GalaxyView.PlayerCharacter.Wealth);
            Out.WriteLine(run.Do("screen"));
            Out.WriteLine("=====HIRE");
            Out.WriteLine(run.Do("click 10 credits: 3", "frames 5", "screen"));
            Out.WriteLine("=====LAUNCH " + game.GalaxyView.PlayerCharacter.Wealth);
            Out.WriteLine(run.Do("click Launch Attack", "frames 10", "screen"));
            Out.WriteLine("=====COMBAT");
            Out.WriteLine(run.Do("frames 60", "screen"));
        }
    }
}
