// Stand-in for the engine's combat build-up: mercenaries, the launch, the defender's moves, retreat.
using System;
using Telmetra.StarDynasties.Engine.DataModel;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup
{
    /// <summary>
    /// The time before a battle; the player's fleet is on one side. The attacker hires mercenaries
    /// and launches; after the launch the defender has a few moves (one with surprise) to hire
    /// mercenaries, each hire one move, then the battle starts. The player may pass (FinishBuildup)
    /// or retreat (PlayerCanRetreat). The other side's moves are made by the rules: it hires what it
    /// can afford to match the player's strength.
    /// </summary>
    public class CombatBuildupController
    {
        private const float MercUnitCost = 10f;
        private const int DefenderMoves = 2;
        private const double SurpriseChance = 0.25;

        private readonly ICombatWorld World;
        private readonly StarSystemView Location;
        private readonly Random Random;

        internal CombatBuildupController(ICombatWorld world, FleetView attacker, FleetView defender, StarSystemView location, int seed)
        {
            World = world;
            AttackingFleetView = attacker;
            DefendingFleetView = defender;
            Location = location;
            Random = new Random(seed);
            HasAttackerSurprise = Random.NextDouble() < SurpriseChance;
        }

        /// <summary>A line for the build-up's log (the player's and the other side's moves).</summary>
        public event Action<LazyText> LogAdded;

        /// <summary>Strengths, money or the launch changed: the window shows them again.</summary>
        public event Action Changed;

        /// <summary>The build-up is over (battle or retreat); raised before the battle starts.</summary>
        public event Action Finished;

        public FleetView AttackingFleetView { get; }

        public FleetView DefendingFleetView { get; }

        public bool HasAttackerSurprise { get; }

        public bool HasAttackerLaunched { get; private set; }

        public int PostLaunchDefenderMovesRemaining { get; private set; }

        /// <summary>The strength one mercenary unit adds (as frigates).</summary>
        public int MercUnitStrength => 3;

        /// <summary>An attacker may always call its attack off; a surprised defender cannot get away.</summary>
        public bool PlayerCanRetreat => IsPlayerAttacker || !HasAttackerSurprise;

        internal bool IsFinished { get; private set; }

        private bool IsPlayerAttacker => AttackingFleetView.Leader.House.IsPlayerHouse;

        private FleetView PlayerFleet => IsPlayerAttacker ? AttackingFleetView : DefendingFleetView;

        public Cost GetMercCost(int units)
        {
            return new Cost(units * MercUnitCost);
        }

        /// <summary>
        /// The player's side hires: its leader pays and its fleet grows. Before the launch only the
        /// attacker may hire, after it only the defender, using one move.
        /// </summary>
        public void HireMercs(int units)
        {
            if (IsFinished || IsPlayerAttacker == HasAttackerLaunched || !GetMercCost(units).CanPay(PlayerFleet.Leader))
            {
                return;
            }

            Hire(PlayerFleet, units);
            World.PlayerHired();
            if (!IsPlayerAttacker)
            {
                UseDefenderMove();
            }
            else
            {
                Changed?.Invoke();
            }
        }

        /// <summary>The player's attacker launches; the player's defender passes its moves.</summary>
        public void FinishBuildup()
        {
            if (IsFinished)
            {
                return;
            }

            if (IsPlayerAttacker)
            {
                Launch();
                while (!IsFinished)
                {
                    MakeOtherSideMove(DefendingFleetView, AttackingFleetView);
                }
            }
            else
            {
                Log(LazyText.Get(DefendingFleetView.Leader, " holds position."));
                StartCombat();
            }
        }

        public void Retreat()
        {
            if (IsFinished || !PlayerCanRetreat)
            {
                return;
            }

            IsFinished = true;
            Log(LazyText.Get(PlayerFleet.Leader, IsPlayerAttacker ? " calls off the attack." : " withdraws the fleet before the battle."));
            Finished?.Invoke();
            World.BuildupFinished(this, null);
        }

        /// <summary>
        /// Called by the world once it has announced the build-up: a defending player faces an
        /// attacker that prepares and launches at once.
        /// </summary>
        internal void Start()
        {
            Log(LazyText.Get(AttackingFleetView.Leader, " moves to attack ", DefendingFleetView.Leader, " at ", Location, "."));
            if (HasAttackerSurprise)
            {
                Log(LazyText.Get("The attacker has the advantage of surprise."));
            }

            if (!IsPlayerAttacker)
            {
                int units = UnitsToMatch(AttackingFleetView, DefendingFleetView);
                if (units > 0)
                {
                    Hire(AttackingFleetView, units);
                }

                Launch();
            }
            else
            {
                Changed?.Invoke();
            }
        }

        private void Launch()
        {
            HasAttackerLaunched = true;
            PostLaunchDefenderMovesRemaining = HasAttackerSurprise ? 1 : DefenderMoves;
            Log(LazyText.Get(AttackingFleetView.Leader, " launches the attack."));
            Changed?.Invoke();
        }

        /// <summary>The rules' defender move: hire to match the attacker, or hold position.</summary>
        private void MakeOtherSideMove(FleetView own, FleetView enemy)
        {
            int units = UnitsToMatch(own, enemy);
            if (units > 0)
            {
                Hire(own, units);
                UseDefenderMove();
            }
            else
            {
                Log(LazyText.Get(own.Leader, " holds position."));
                StartCombat();
            }
        }

        private void UseDefenderMove()
        {
            PostLaunchDefenderMovesRemaining--;
            if (PostLaunchDefenderMovesRemaining <= 0)
            {
                StartCombat();
            }
            else
            {
                Changed?.Invoke();
            }
        }

        /// <summary>The units (at most 8) that bring a fleet up to the other's strength, as far as its leader can pay.</summary>
        private int UnitsToMatch(FleetView own, FleetView enemy)
        {
            float missing = enemy.Strength.Total - own.Strength.Total;
            int units = Math.Min(8, (int)Math.Ceiling(missing / MercUnitStrength));
            while (units > 0 && !GetMercCost(units).CanPay(own.Leader))
            {
                units--;
            }

            return units;
        }

        private void Hire(FleetView fleet, int units)
        {
            Cost cost = GetMercCost(units);
            World.Pay(fleet.Leader, cost.Money);
            FleetStrength strength = new FleetStrength(fleet.Strength);
            strength[Vessel.Frigate] += units * MercUnitStrength;
            World.SetStrength(fleet, strength);
            Log(LazyText.Get(fleet.Leader, " hires ", units, units == 1 ? " mercenary unit for " : " mercenary units for ", cost, "."));
        }

        private void StartCombat()
        {
            IsFinished = true;
            Log(LazyText.Get("The battle begins."));
            Finished?.Invoke();
            World.BuildupFinished(this, new CombatResolution.Combat(World, AttackingFleetView, DefendingFleetView, Location, Random, HasAttackerSurprise));
        }

        private void Log(LazyText line)
        {
            LogAdded?.Invoke(line);
        }
    }
}
