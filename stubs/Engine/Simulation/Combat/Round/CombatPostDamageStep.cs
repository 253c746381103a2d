// Stand-in for the engine's post-damage step: repairs and withdrawals after the damage.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Military;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round
{
    public class CombatPostDamageStep
    {
        internal CombatPostDamageStep(Combat combat, CombatDamageStep damage, List<TacticEffect> attackerEffects, List<TacticEffect> defenderEffects)
        {
            AttackerEffectList = Apply(attackerEffects, combat.AttackerStrength, damage.AttackerStartFleetStrength, damage.DefenderDamageDealt, out bool attackerWithdrew);
            DefenderEffectList = Apply(defenderEffects, combat.DefenderStrength, damage.DefenderStartFleetStrength, damage.AttackerDamageDealt, out bool defenderWithdrew);
            HasAttackerWithdrawn = attackerWithdrew;
            HasDefenderWithdrawn = defenderWithdrew;
        }

        /// <summary>The attacker's effects that took place after the damage.</summary>
        public IList<ITacticEffect> AttackerEffectList { get; }

        public IList<ITacticEffect> DefenderEffectList { get; }

        internal bool HasAttackerWithdrawn { get; }

        internal bool HasDefenderWithdrawn { get; }

        private static List<ITacticEffect> Apply(List<TacticEffect> effects, FleetStrength strength, FleetStrength start, FleetStrength damageTaken, out bool withdrew)
        {
            List<ITacticEffect> applied = new List<ITacticEffect>();
            withdrew = false;
            foreach (TacticEffect effect in effects)
            {
                if (effect.Kind == TacticEffectKind.Repair)
                {
                    foreach (Vessel vessel in Enum.GetValues(typeof(Vessel)))
                    {
                        // A repair gives back part of what was lost, never more than the fleet had.
                        strength[vessel] = Math.Min(start[vessel], strength[vessel] + damageTaken[vessel] * effect.Value);
                    }

                    applied.Add(effect);
                }
                else if (effect.Kind == TacticEffectKind.Withdraw)
                {
                    withdrew = true;
                    applied.Add(effect);
                }
            }

            return applied;
        }
    }
}
