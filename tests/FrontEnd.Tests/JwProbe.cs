using System.Linq;
using System.Threading;
using Telmetra.StarDynasties.Engine;
using Xunit;
using Xunit.Abstractions;

public class JwProbe
{
    private readonly ITestOutputHelper Out;
    public JwProbe(ITestOutputHelper o) { Out = o; }

    [Fact]
    public void JwSeeds()
    {
        int none = 0;
        for (int seed = 1; seed <= 2000; seed++)
        {
            var loader = new GameLoader();
            Game game = null;
            var done = new ManualResetEventSlim();
            loader.GameCreated += (s, e) => { game = e.Game; done.Set(); };
            var config = new GameConfig { Seed = seed };
            loader.CreateGame(config);
            done.Wait(5000);
            var gv = game.GalaxyView;
            var pf = gv.PlayerCharacter.GetFaction();
            var all = new System.Collections.Generic.List<Telmetra.StarDynasties.Engine.Views.StarSystemView> { gv.PlayerHomeSystem };
            for (int i = 0; i < all.Count; i++) foreach (var l in all[i].LinkedSystems) if (!all.Contains(l)) all.Add(l);
            bool any = all.Any(s => s.Faction != null && s.Faction != pf && s.LinkedSystems.Any(l => l.Faction == pf));
            if (!any) { none++; Out.WriteLine("no target seed " + seed); foreach (var x in all) Out.WriteLine("  " + x.GetName() + " " + (x.FactionEvenIfEmpty?.GetName() ?? "-") + (x.IsColonized ? " col" : "") + " -> " + string.Join(",", x.LinkedSystems.Select(l => l.GetName()))); }
        }
        Out.WriteLine("none " + none);
    }
}
