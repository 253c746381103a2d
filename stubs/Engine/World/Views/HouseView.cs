// Stand-in for the engine's HouseView: a noble house, its members, head, heir and domain.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// A house. Its kind follows from what it holds: the archon house of a league, the leading
    /// house of a faction, a house ruling a system, or a plain noble house.
    /// </summary>
    public class HouseView : EntityView, IDomainView
    {
        internal HouseView(World world, HouseData data) : base(world)
        {
            Data = data;
        }

        internal HouseData Data { get; }

        #region EntityView

        public override string GetName(bool simple = false)
        {
            return simple ? Data.Name : "House " + Data.Name;
        }

        public override bool IsVisible => true;

        public override HouseView GetHouse() => this;

        public override StarSystemView GetStarSystem() => CurrentHead?.Location;

        public override FactionView GetFaction() => World.Faction(Data.FactionID);

        public override LeagueView GetLeague() => GetFaction()?.League;

        #endregion

        #region Domain

        public HouseFlag Flag => Flags.ToFlag(Data.Flag);

        public HouseType HouseType
        {
            get
            {
                if (IsArchonHouse) return HouseType.League;
                if (IsLeadingHouse) return HouseType.Faction;
                return IsRulingHouse ? HouseType.Ruling : HouseType.Noble;
            }
        }

        public bool IsPlayerHouse => World.PlayerCharacter.Data.HouseID == Data.ID;

        public bool IsArchonHouse => World.Leagues.Any(l => l.Data.ArchonHouseID == Data.ID);

        public bool IsLeadingHouse => World.Factions.Any(f => f.Data.LeadingHouseID == Data.ID && !f.IsDead);

        public bool IsRulingHouse => IsLeadingHouse || World.Systems.Any(s => s.CurrentRuler != null && s.CurrentRuler.Data.HouseID == Data.ID);

        public LeagueView League => GetLeague();

        /// <summary>
        /// The domain the house stands for: its league, its faction, or the house itself.
        /// </summary>
        public EntityView GetDomain()
        {
            if (IsArchonHouse) return League;
            if (IsLeadingHouse) return GetFaction();
            return this;
        }

        #endregion

        #region Members

        public IEnumerable<CharacterView> Members => World.Characters.Where(c => c.Data.HouseID == Data.ID && c.IsAlive);

        public CharacterView CurrentHead => World.Character(Data.HeadID);

        public CharacterView Heir => World.Character(Data.HeirID);

        /// <summary>The members a house can keep without strain: two per system it rules, at least four.</summary>
        public int FairPopulationLimit => Math.Max(4, 2 * World.Systems.Count(s => s.CurrentRuler != null && s.CurrentRuler.Data.HouseID == Data.ID));

        public LazyText FairPopulationLimitTooltip => LazyText.Get("A house can keep ", FairPopulationLimit.ToString(), " members without strain: two per system it rules, at least four.");

        #endregion

        /// <summary>Credits the house earned in the last turn.</summary>
        public float FinalIncomeThisTick => Data.IncomeThisTick;
    }

    /// <summary>Turns saved flags into HouseFlags and back.</summary>
    internal static class Flags
    {
        public static HouseFlag ToFlag(FlagData data)
        {
            int index = Math.Max(0, HouseFlag.EmblemIDList.IndexOf(data.EmblemID));
            return new HouseFlag(new RGBColor(data.Red, data.Green, data.Blue), index);
        }

        public static FlagData ToData(HouseFlag flag)
        {
            return new FlagData { Red = flag.PrimaryColor.Red, Green = flag.PrimaryColor.Green, Blue = flag.PrimaryColor.Blue, EmblemID = flag.EmblemID };
        }
    }
}
