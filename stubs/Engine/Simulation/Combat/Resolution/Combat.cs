// Stand-in for the engine's Combat: a battle of two fleets, fought in rounds until one side loses.
using System;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution
{
    /// <summary>
    /// StartCombat announces round 1 (RoundStarting); StartNextRound plays the announced round;
    /// each finished round announces the next or ends the combat (CombatFinished, true when the
    /// attacker won). A side loses when it withdraws or is destroyed; after
    /// <see cref="MaxRounds"/> the weaker one loses.
    /// </summary>
    public class Combat
    {
        internal const int MaxRounds = 5;

        /// <summary>Below this a fleet counts as destroyed.</summary>
        internal const float DestroyedStrength = 0.5f;

        private readonly ICombatWorld World;
        private CombatRound CurrentRound;
        private bool IsClosed;

        internal Combat(ICombatWorld world, FleetView attacker, FleetView defender, StarSystemView location, Random random, bool hasAttackerSurprise)
        {
            World = world;
            AttackerFleet = attacker;
            DefenderFleet = defender;
            LocationView = location;
            Random = random;
            HasAttackerSurprise = hasAttackerSurprise;
            AttackerStrength = new FleetStrength(attacker.Strength);
            DefenderStrength = new FleetStrength(defender.Strength);
        }

        public event Action<CombatRound> RoundStarting;

        public event Action<bool> CombatFinished;

        public StarSystemView LocationView { get; }

        public FleetView AttackerFleet { get; }

        public FleetView DefenderFleet { get; }

        public CharacterView AttackingCommanderView => AttackerFleet.Leader;

        public CharacterView DefendingCommanderView => DefenderFleet.Leader;

        public HouseView AttackingHouseView => AttackerFleet.Leader.House;

        public HouseView DefendingHouseView => DefenderFleet.Leader.House;

        public bool IsPlayerAttacker => AttackingHouseView.IsPlayerHouse;

        internal bool IsFinished { get; private set; }

        /// <summary>Who won, once <see cref="IsFinished"/>.</summary>
        public bool HasAttackerWon { get; private set; }

        internal bool IsPlayerDefender => DefendingHouseView.IsPlayerHouse;

        internal bool HasAttackerSurprise { get; }

        internal Random Random { get; }

        /// <summary>The fleets' strengths as the battle goes; written to the world after each round.</summary>
        internal FleetStrength AttackerStrength { get; }

        internal FleetStrength DefenderStrength { get; }

        public void StartCombat()
        {
            AnnounceRound(1);
        }

        public void StartNextRound()
        {
            CurrentRound?.Begin();
        }

        /// <summary>Closes a finished combat: the world applies the outcome.</summary>
        public void FinishCombat()
        {
            if (IsFinished && !IsClosed)
            {
                IsClosed = true;
                World.CombatFinished(this);
            }
        }

        /// <summary>Called by a round once its steps are done and shown.</summary>
        internal void OnRoundFinished(CombatRound round)
        {
            World.SetStrength(AttackerFleet, new FleetStrength(AttackerStrength));
            World.SetStrength(DefenderFleet, new FleetStrength(DefenderStrength));

            bool attackerOut = round.PostDamageStep.HasAttackerWithdrawn || AttackerStrength.Total < DestroyedStrength;
            bool defenderOut = round.PostDamageStep.HasDefenderWithdrawn || DefenderStrength.Total < DestroyedStrength;
            if (attackerOut || defenderOut || round.RoundNumber >= MaxRounds)
            {
                // The defender holds the field when both sides are out or both are equal.
                HasAttackerWon = attackerOut || defenderOut
                    ? defenderOut && !attackerOut
                    : AttackerStrength.Total > DefenderStrength.Total;
                IsFinished = true;
                CurrentRound = null;
                CombatFinished?.Invoke(HasAttackerWon);
            }
            else
            {
                AnnounceRound(round.RoundNumber + 1);
            }
        }

        private void AnnounceRound(int roundNumber)
        {
            CurrentRound = new CombatRound(this, roundNumber);
            RoundStarting?.Invoke(CurrentRound);
        }
    }
}
