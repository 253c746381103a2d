// Stand-in for the engine's FactionView: a faction, its leading house, systems, vassals and wars.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// A faction: the systems one leading house holds. A faction may be the vassal of another.
    /// </summary>
    public class FactionView : EntityView
    {
        internal FactionView(World world, FactionData data) : base(world)
        {
            Data = data;
        }

        internal FactionData Data { get; }

        #region EntityView

        public override string GetName(bool simple = false)
        {
            return Data.Name;
        }

        /// <summary>The player knows their own faction, those they have met and those holding a system they can see.</summary>
        public override bool IsVisible => Data.IsKnown || this == World.PlayerCharacter.GetFaction() || Systems.Any(s => s.Data.IsColonized && s.IsVisible);

        public override HouseView GetHouse() => LeadingHouse;

        public override StarSystemView GetStarSystem() => Systems.FirstOrDefault(s => s.IsCapitalSystem) ?? Systems.FirstOrDefault();

        public override FactionView GetFaction() => this;

        public override LeagueView GetLeague() => League;

        #endregion

        public bool IsDead => Data.IsDead;

        public HouseView LeadingHouse => World.House(Data.LeadingHouseID);

        public CharacterView CurrentLeader => LeadingHouse?.CurrentHead;

        public LeagueView League => World.League(Data.LeagueID);

        public HouseFlag Flag => LeadingHouse.Flag;

        public IEnumerable<StarSystemView> Systems => World.Systems.Where(s => s.Data.FactionID == Data.ID);

        public bool IsVassalFaction => World.Faction(Data.MasterFactionID) != null;

        public bool IsMasterFaction => Vassals.Any();

        internal IEnumerable<FactionView> Vassals => World.Factions.Where(f => f.Data.MasterFactionID == Data.ID && !f.IsDead);

        public int NumVassals => Vassals.Count();

        /// <summary>One vassal per two systems held, at least one.</summary>
        public int MaxVassals => System.Math.Max(1, Systems.Count() / 2);

        public LazyText VassalLimitDesc => LazyText.Get("One vassal per two systems held (", Systems.Count().ToString(), "), at least one.");

        public bool AtWarWith(FactionView faction)
        {
            return faction != null && (Data.AtWarWith.Contains(faction.Data.ID) || faction.Data.AtWarWith.Contains(Data.ID));
        }
    }
}
