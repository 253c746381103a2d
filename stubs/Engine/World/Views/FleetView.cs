// Stand-in for the engine's FleetView: a house's fleet, its commander and its strength.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Simulation.Military
{
    /// <summary>
    /// A fleet of a house, led by one of its characters, at a star system.
    /// </summary>
    public class FleetView : ViewBase
    {
        internal FleetView(World world, FleetData data) : base(world)
        {
            Data = data;
        }

        internal FleetData Data { get; }

        public CharacterView Leader => World.Character(Data.LeaderID);

        /// <summary>The adults of the fleet's house at its system who fight beside the leader.</summary>
        public IList<CharacterView> Participants => House.Members.Where(c => c.IsAdult && c != Leader && c.Location == Location).ToList();

        internal HouseView House => World.House(Data.HouseID);

        internal StarSystemView Location => World.System(Data.LocationID);

        /// <summary>A copy of the fleet's strength per vessel kind.</summary>
        public FleetStrength Strength
        {
            get
            {
                var strength = new FleetStrength();
                strength[Vessel.Corvette] = Data.Corvette;
                strength[Vessel.Frigate] = Data.Frigate;
                strength[Vessel.Cruiser] = Data.Cruiser;
                return strength;
            }
        }

        internal void SetStrength(FleetStrength strength)
        {
            Data.Corvette = strength[Vessel.Corvette];
            Data.Frigate = strength[Vessel.Frigate];
            Data.Cruiser = strength[Vessel.Cruiser];
        }
    }
}
