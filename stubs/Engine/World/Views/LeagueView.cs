// Stand-in for the engine's LeagueView: a league of factions under an archon house.
using System.Linq;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    /// <summary>
    /// A league: the factions that answer to one archon, with a capital system.
    /// </summary>
    public class LeagueView : EntityView
    {
        internal LeagueView(World world, LeagueData data) : base(world)
        {
            Data = data;
        }

        internal LeagueData Data { get; }

        public override string GetName(bool simple = false)
        {
            return Data.Name;
        }

        public override bool IsVisible => true;

        public override Telmetra.StarDynasties.Engine.Views.HouseView GetHouse() => ArchonHouse;

        public override Telmetra.StarDynasties.Engine.Views.StarSystemView GetStarSystem() => CapitalSystem;

        public override Telmetra.StarDynasties.Engine.Views.FactionView GetFaction() => ArchonHouse?.GetFaction();

        public override LeagueView GetLeague() => this;

        public Telmetra.StarDynasties.Engine.Views.HouseView ArchonHouse => World.House(Data.ArchonHouseID);

        public Telmetra.StarDynasties.Engine.Views.CharacterView CurrentArchon => ArchonHouse?.CurrentHead;

        public Telmetra.StarDynasties.Engine.Views.StarSystemView CapitalSystem => World.System(Data.CapitalSystemID);

        public int NumSystems => World.Systems.Count(s => s.League == this);
    }
}
