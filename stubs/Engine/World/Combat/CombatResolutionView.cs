// Stand-in for the engine's combat announcer: starts the player's build-ups and battles and applies their outcome to the world.
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Combat;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;
using Telmetra.StarDynasties.Engine.WorldRules;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// A battle involving the player goes: BuildupStarted (the front end shows the build-up),
    /// then CombatStarted (it shows the rounds), then an update with the outcome. While one is
    /// in progress the player's turn waits.
    /// </summary>
    public class CombatResolutionView : ViewBase, ICombatWorld
    {
        private VisibleUpdate Cause;

        internal CombatResolutionView(World world) : base(world)
        {
        }

        /// <summary>A build-up started: the build-up, the player's fleet, the other fleet.</summary>
        public event Action<CombatBuildupController, FleetView, FleetView> BuildupStarted;

        public event Action<Combat> CombatStarted;

        internal bool IsInProgress { get; private set; }

        /// <summary>
        /// The player's fleet, under the commander, attacks the system's faction at the system.
        /// </summary>
        internal void StartPlayerAttack(CharacterView commander, StarSystemView target, VisibleUpdate cause)
        {
            FleetView attacker = World.Fleets.First(f => f.House.IsPlayerHouse);
            attacker.Data.LeaderID = commander.Data.ID;
            attacker.Data.LocationID = target.Data.ID;

            HouseView defendingHouse = target.Faction.LeadingHouse;
            FleetView defender = World.Fleets.FirstOrDefault(f => f.House == defendingHouse);
            if (defender == null)
            {
                // A system whose faction has no fleet defends itself with a small garrison.
                defender = World.Add(new FleetData { ID = World.NewID(), HouseID = defendingHouse.Data.ID, LeaderID = target.Data.RulerID, LocationID = target.Data.ID });
                defender.SetStrength(new FleetStrength(5f));
            }
            defender.Data.LocationID = target.Data.ID;

            IsInProgress = true;
            Cause = cause;
            var buildup = new CombatBuildupController(this, attacker, defender, target, unchecked(World.Data.Seed + World.Data.Tick * 7 + cause.Data.ID));
            BuildupStarted?.Invoke(buildup, attacker, defender);
            buildup.Start();
        }

        #region ICombatWorld

        void ICombatWorld.Pay(CharacterView payer, float money)
        {
            payer.Data.Wealth -= money;
        }

        void ICombatWorld.SetStrength(FleetView fleet, FleetStrength strength)
        {
            fleet.SetStrength(strength);
        }

        void ICombatWorld.PlayerHired()
        {
            World.Game.RaiseGalaxyUpdated();
        }

        void ICombatWorld.BuildupFinished(CombatBuildupController buildup, Combat combat)
        {
            if (combat != null)
            {
                CombatStarted?.Invoke(combat);
                return;
            }

            FleetView fleet = buildup.AttackingFleetView.House.IsPlayerHouse ? buildup.AttackingFleetView : buildup.DefendingFleetView;
            StarSystemView location = World.System(buildup.DefendingFleetView.Data.LocationID);
            UpdateData data = Updates.New("Combat.RetreatUpdate", 2, location,
                "No battle at " + World.Token(location),
                World.Token(fleet.Leader) + " withdrew the fleet from " + World.Token(location) + ".",
                "The fleet of " + World.Token(fleet.House) + " turned back before a shot was fired.",
                fleet.Leader);
            Finish(data, fleet);
        }

        void ICombatWorld.CombatFinished(Combat combat)
        {
            StarSystemView location = combat.LocationView;
            bool hasPlayerWon = combat.HasAttackerWon == combat.IsPlayerAttacker;
            FleetView playerFleet = combat.IsPlayerAttacker ? combat.AttackerFleet : combat.DefenderFleet;
            CharacterView commander = playerFleet.Leader;
            if (combat.HasAttackerWon)
            {
                // The victor takes the system; its commander rules it.
                location.Data.FactionID = combat.AttackerFleet.House.GetFaction().Data.ID;
                location.Data.RulerID = combat.AttackingCommanderView.Data.ID;
                location.Data.Unrest = Math.Min(100f, location.Data.Unrest + 20f);
                location.Data.IsKnown = true;
            }
            commander.Data.GeneralOpinion = Math.Max(-1f, Math.Min(1f, commander.Data.GeneralOpinion + (hasPlayerWon ? 0.1f : -0.05f)));

            UpdateData data = Updates.New(hasPlayerWon ? "Combat.VictoryUpdate" : "Combat.DefeatUpdate", 4, location,
                (hasPlayerWon ? "Victory at " : "Defeat at ") + World.Token(location),
                World.Token(combat.AttackingHouseView) + (combat.HasAttackerWon ? " won the battle for " : " failed to take ") + World.Token(location) + ".",
                combat.HasAttackerWon
                    ? World.Token(combat.AttackingCommanderView) + " now rules " + World.Token(location) + " for " + World.Token(combat.AttackerFleet.House.GetFaction()) + "."
                    : World.Token(combat.DefendingCommanderView) + " held " + World.Token(location) + " against the attack.",
                combat.AttackingCommanderView, combat.DefendingCommanderView);
            data.ActorID = commander.Data.ID;
            data.HappinessChange = hasPlayerWon ? 0.2f : -0.2f;
            data.StatusChange = hasPlayerWon ? 10 : -5;
            data.MaximizeHint = true;
            Finish(data, playerFleet);
        }

        #endregion

        /// <summary>The fleet goes home to its house's capital; the outcome is the next update.</summary>
        private void Finish(UpdateData outcome, FleetView playerFleet)
        {
            StarSystemView home = playerFleet.House.GetFaction()?.GetStarSystem();
            if (home != null)
            {
                playerFleet.Data.LocationID = home.Data.ID;
            }
            playerFleet.Data.LeaderID = playerFleet.House.Data.HeadID;

            IsInProgress = false;
            Updates.ShowNext(World, outcome, Cause);
            Cause = null;
            World.Game.ContinueAfterAction();
        }
    }
}
