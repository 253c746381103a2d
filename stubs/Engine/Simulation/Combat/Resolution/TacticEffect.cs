// Stand-in for the engine's tactic effects: what a tactic does to rolls, damage and fleets.
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution
{
    internal enum TacticEffectKind
    {
        /// <summary>Adds Value to the side's own damage roll.</summary>
        DamageRoll,
        /// <summary>Adds Value to the other side's damage roll.</summary>
        EnemyDamageRoll,
        /// <summary>Damage done by Vessel is raised by the fraction Value.</summary>
        VesselDamage,
        /// <summary>Value damage done besides the roll.</summary>
        DirectDamage,
        /// <summary>After damage, the fraction Value of the damage taken is repaired.</summary>
        Repair,
        /// <summary>After damage, the side leaves the battle and loses it.</summary>
        Withdraw,
    }

    internal sealed class TacticEffect : ITacticEffect
    {
        public TacticEffect(TacticEffectKind kind, float value, Vessel vessel = Vessel.Corvette)
        {
            Kind = kind;
            Value = value;
            Vessel = vessel;
        }

        public TacticEffectKind Kind { get; }

        public float Value { get; }

        public Vessel Vessel { get; }

        public void AppendOutOfContextTo(LazyText text, TextContext context)
        {
            text.Append(ToString());
        }

        public override string ToString()
        {
            // Rolls are shown ×100, as the combat window shows them.
            switch (Kind)
            {
                case TacticEffectKind.DamageRoll:
                    return "Damage roll " + Signed(Value * 100f);
                case TacticEffectKind.EnemyDamageRoll:
                    return "Enemy damage roll " + Signed(Value * 100f);
                case TacticEffectKind.VesselDamage:
                    return FleetStrength.VesselElement[(int)Vessel].Text + " deal " + Signed(Value * 100f) + "% damage";
                case TacticEffectKind.DirectDamage:
                    return Value.ToString("n0") + " direct damage";
                case TacticEffectKind.Repair:
                    return "Repairs " + (Value * 100f).ToString("n0") + "% of the damage taken";
                default:
                    return "Withdraws from the battle";
            }
        }

        private static string Signed(float value)
        {
            return (value >= 0 ? "+" : string.Empty) + value.ToString("n0");
        }
    }
}
