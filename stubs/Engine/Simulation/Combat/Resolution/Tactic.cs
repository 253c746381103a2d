// Stand-in for the engine's combat Tactic: a named set of effects, and the tactics it counters.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution
{
    /// <summary>
    /// A tactic that counters the other side's cancels all of that tactic's effects for the round.
    /// Assault beats Bombard, Bombard beats Hold the Line, Hold the Line beats Flank, Flank beats
    /// Assault and cuts off a Retreat.
    /// </summary>
    public class Tactic
    {
        internal const string RetreatName = "Combat.Tactic.Retreat";

        /// <summary>Every side chooses from the same tactics.</summary>
        internal static readonly IList<Tactic> All = new List<Tactic>
        {
            new Tactic("Combat.Tactic.Assault", "Assault", new[] { "Combat.Tactic.Bombard" },
                new TacticEffect(TacticEffectKind.DamageRoll, 0.1f),
                new TacticEffect(TacticEffectKind.VesselDamage, 0.5f, Vessel.Corvette)),
            new Tactic("Combat.Tactic.Flank", "Flank", new[] { "Combat.Tactic.Assault", RetreatName },
                new TacticEffect(TacticEffectKind.VesselDamage, 0.5f, Vessel.Frigate),
                new TacticEffect(TacticEffectKind.DirectDamage, 2f)),
            new Tactic("Combat.Tactic.HoldTheLine", "Hold the Line", new[] { "Combat.Tactic.Flank" },
                new TacticEffect(TacticEffectKind.EnemyDamageRoll, -0.1f),
                new TacticEffect(TacticEffectKind.Repair, 0.2f)),
            new Tactic("Combat.Tactic.Bombard", "Bombard", new[] { "Combat.Tactic.HoldTheLine" },
                new TacticEffect(TacticEffectKind.VesselDamage, 0.6f, Vessel.Cruiser),
                new TacticEffect(TacticEffectKind.DirectDamage, 3f)),
            new Tactic(RetreatName, "Retreat", new string[0],
                new TacticEffect(TacticEffectKind.DamageRoll, -0.15f),
                new TacticEffect(TacticEffectKind.Withdraw, 0f)),
        }.AsReadOnly();

        private readonly string Title;
        private readonly string[] CounteredNames;

        private Tactic(string name, string title, string[] counteredNames, params ITacticEffect[] effects)
        {
            Name = name;
            Title = title;
            CounteredNames = counteredNames;
            EffectList = Array.AsReadOnly(effects);
        }

        /// <summary>The tactic's key, e.g. "Combat.Tactic.Retreat".</summary>
        public string Name { get; }

        public IList<ITacticEffect> EffectList { get; }

        public string GetTitle()
        {
            return Title;
        }

        /// <summary>Appends each effect on its own indented line.</summary>
        public void AppendEffectList(LazyText text, TextContext context)
        {
            for (int i = 0; i < EffectList.Count; i++)
            {
                text.Append(Environment.NewLine + "  ");
                EffectList[i].AppendOutOfContextTo(text, context);
            }
        }

        internal bool Counters(Tactic other)
        {
            return Array.IndexOf(CounteredNames, other.Name) >= 0;
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
