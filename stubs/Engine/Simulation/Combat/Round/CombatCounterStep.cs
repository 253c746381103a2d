// Stand-in for the engine's counter step: a tactic that counters the other cancels its effects.
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round
{
    public class CombatCounterStep
    {
        internal CombatCounterStep(Tactic attackerTactic, Tactic defenderTactic)
        {
            AttackerRemovedEffectList = defenderTactic.Counters(attackerTactic) ? attackerTactic.EffectList : new List<ITacticEffect>();
            DefenderRemovedEffectList = attackerTactic.Counters(defenderTactic) ? defenderTactic.EffectList : new List<ITacticEffect>();
        }

        /// <summary>The attacker's effects the defender's tactic cancelled.</summary>
        public IList<ITacticEffect> AttackerRemovedEffectList { get; }

        /// <summary>The defender's effects the attacker's tactic cancelled.</summary>
        public IList<ITacticEffect> DefenderRemovedEffectList { get; }

        /// <summary>The effects of a side's tactic that still apply this round.</summary>
        internal List<TacticEffect> GetActiveEffects(Tactic tactic, bool isAttacker)
        {
            IList<ITacticEffect> removed = isAttacker ? AttackerRemovedEffectList : DefenderRemovedEffectList;
            List<TacticEffect> active = new List<TacticEffect>();
            for (int i = 0; i < tactic.EffectList.Count; i++)
            {
                if (!removed.Contains(tactic.EffectList[i]))
                {
                    active.Add((TacticEffect)tactic.EffectList[i]);
                }
            }

            return active;
        }
    }
}
