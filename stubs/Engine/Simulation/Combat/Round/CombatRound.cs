// Stand-in for the engine's CombatRound: both sides pick a tactic, then counters, damage and after-effects.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Military;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round
{
    /// <summary>
    /// Begin asks the player's side for a tactic (PlayerSelectTacticRequested); the other side's is
    /// chosen by the rules. Once both are known the round is resolved at once and RoundCompleted
    /// raised; the front end then shows the steps and calls FinishRound.
    /// </summary>
    public class CombatRound
    {
        private readonly Combat Combat;
        private bool IsResolved;
        private bool IsFinished;

        internal CombatRound(Combat combat, int roundNumber)
        {
            Combat = combat;
            RoundNumber = roundNumber;
        }

        /// <summary>The player's tactics first, then the other side's.</summary>
        public event Action<IList<Tactic>, IList<Tactic>> PlayerSelectTacticRequested;

        public event Action RoundCompleted;

        public int RoundNumber { get; }

        public Tactic AttackerTactic { get; private set; }

        public Tactic DefenderTactic { get; private set; }

        public CombatCounterStep CounterStep { get; private set; }

        public CombatDamageStep DamageStep { get; private set; }

        public CombatPostDamageStep PostDamageStep { get; private set; }

        public IList<Tactic> GetTacticList(bool isAttacker)
        {
            return Tactic.All;
        }

        public void SelectPlayerTactic(Tactic tactic)
        {
            if (IsResolved)
            {
                return;
            }

            if (Combat.IsPlayerAttacker)
            {
                AttackerTactic = tactic;
                DefenderTactic = ChooseTactic(Combat.DefenderStrength, Combat.AttackerStrength);
            }
            else
            {
                DefenderTactic = tactic;
                AttackerTactic = ChooseTactic(Combat.AttackerStrength, Combat.DefenderStrength);
            }

            Resolve();
        }

        /// <summary>Ends the round: the combat goes on with the next round or finishes.</summary>
        public void FinishRound()
        {
            if (IsResolved && !IsFinished)
            {
                IsFinished = true;
                Combat.OnRoundFinished(this);
            }
        }

        internal void Begin()
        {
            if (IsResolved)
            {
                return;
            }

            if (Combat.IsPlayerAttacker || Combat.IsPlayerDefender)
            {
                PlayerSelectTacticRequested?.Invoke(GetTacticList(Combat.IsPlayerAttacker), GetTacticList(!Combat.IsPlayerAttacker));
            }
            else
            {
                AttackerTactic = ChooseTactic(Combat.AttackerStrength, Combat.DefenderStrength);
                DefenderTactic = ChooseTactic(Combat.DefenderStrength, Combat.AttackerStrength);
                Resolve();
            }
        }

        /// <summary>
        /// The rules' choice: any tactic but Retreat, which a side only takes when it is down to a
        /// third of the other's strength.
        /// </summary>
        private Tactic ChooseTactic(FleetStrength own, FleetStrength other)
        {
            IList<Tactic> tactics = GetTacticList(own == Combat.AttackerStrength);
            if (own.Total < other.Total / 3f)
            {
                for (int i = 0; i < tactics.Count; i++)
                {
                    if (tactics[i].Name == Tactic.RetreatName)
                    {
                        return tactics[i];
                    }
                }
            }

            Tactic choice;
            do
            {
                choice = tactics[Combat.Random.Next(tactics.Count)];
            }
            while (choice.Name == Tactic.RetreatName);
            return choice;
        }

        private void Resolve()
        {
            IsResolved = true;
            CounterStep = new CombatCounterStep(AttackerTactic, DefenderTactic);
            List<TacticEffect> attackerEffects = CounterStep.GetActiveEffects(AttackerTactic, true);
            List<TacticEffect> defenderEffects = CounterStep.GetActiveEffects(DefenderTactic, false);
            DamageStep = new CombatDamageStep(Combat, attackerEffects, defenderEffects, Combat.HasAttackerSurprise && RoundNumber == 1);
            PostDamageStep = new CombatPostDamageStep(Combat, DamageStep, attackerEffects, defenderEffects);
            RoundCompleted?.Invoke();
        }
    }
}
