// Stand-in for the engine's damage step: both sides roll, and each vessel kind deals damage by the roll.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Military;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round
{
    /// <summary>
    /// A side's base roll is 0.10 to 0.40; effects add to it. Each vessel kind deals its strength
    /// times the roll, raised by its damage effects, spread over the other fleet's vessels by their
    /// strength; direct damage comes on top. Both sides hit at once, from the strengths at the start.
    /// </summary>
    public class CombatDamageStep
    {
        private const float MinRoll = 0.1f;
        private const float MaxRoll = 0.4f;

        /// <summary>Added to the attacker's roll in the first round when it has surprise.</summary>
        private static readonly TacticEffect SurpriseEffect = new TacticEffect(TacticEffectKind.DamageRoll, 0.1f);

        internal CombatDamageStep(Combat combat, List<TacticEffect> attackerEffects, List<TacticEffect> defenderEffects, bool hasSurprise)
        {
            AttackerStartFleetStrength = new FleetStrength(combat.AttackerStrength);
            DefenderStartFleetStrength = new FleetStrength(combat.DefenderStrength);

            Side attacker = new Side(combat.Random, AttackerStartFleetStrength, DefenderStartFleetStrength, attackerEffects, defenderEffects, hasSurprise);
            Side defender = new Side(combat.Random, DefenderStartFleetStrength, AttackerStartFleetStrength, defenderEffects, attackerEffects, false);

            BaseAttackerDamageRoll = attacker.BaseRoll;
            AttackerDamageRoll = attacker.Roll;
            AttackerDamageRollEffectList = attacker.RollEffects;
            BaseAttackerDamageDealtByType = attacker.BaseByType;
            AttackerDamageDealtByType = attacker.ByType;
            AttackerDamageDealtEffectList = attacker.ByTypeEffects;
            AttackerDirectDamageDealt = attacker.Direct;
            AttackerDirectDamageDealtEffectList = attacker.DirectEffects;
            AttackerDamageDealt = attacker.Total;

            BaseDefenderDamageRoll = defender.BaseRoll;
            DefenderDamageRoll = defender.Roll;
            DefenderDamageRollEffectList = defender.RollEffects;
            BaseDefenderDamageDealtByType = defender.BaseByType;
            DefenderDamageDealtByType = defender.ByType;
            DefenderDamageDealtEffectList = defender.ByTypeEffects;
            DefenderDirectDamageDealt = defender.Direct;
            DefenderDirectDamageDealtEffectList = defender.DirectEffects;
            DefenderDamageDealt = defender.Total;

            foreach (Vessel vessel in Enum.GetValues(typeof(Vessel)))
            {
                combat.DefenderStrength[vessel] = Math.Max(0f, DefenderStartFleetStrength[vessel] - AttackerDamageDealt[vessel]);
                combat.AttackerStrength[vessel] = Math.Max(0f, AttackerStartFleetStrength[vessel] - DefenderDamageDealt[vessel]);
            }
        }

        public FleetStrength AttackerStartFleetStrength { get; }
        public FleetStrength DefenderStartFleetStrength { get; }

        public float BaseAttackerDamageRoll { get; }
        public float AttackerDamageRoll { get; }
        public IList<ITacticEffect> AttackerDamageRollEffectList { get; }
        public float BaseDefenderDamageRoll { get; }
        public float DefenderDamageRoll { get; }
        public IList<ITacticEffect> DefenderDamageRollEffectList { get; }

        /// <summary>All the damage a side dealt, by the other side's vessel kind.</summary>
        public FleetStrength AttackerDamageDealt { get; }
        public FleetStrength DefenderDamageDealt { get; }

        /// <summary>Per own vessel kind (enum order): the damage it dealt before its effects.</summary>
        public IList<FleetStrength> BaseAttackerDamageDealtByType { get; }
        public IList<FleetStrength> BaseDefenderDamageDealtByType { get; }

        /// <summary>Per own vessel kind (enum order): the damage it dealt.</summary>
        public IList<FleetStrength> AttackerDamageDealtByType { get; }
        public IList<FleetStrength> DefenderDamageDealtByType { get; }

        /// <summary>Per own vessel kind (enum order): the effects that raised its damage.</summary>
        public IList<IList<ITacticEffect>> AttackerDamageDealtEffectList { get; }
        public IList<IList<ITacticEffect>> DefenderDamageDealtEffectList { get; }

        public FleetStrength AttackerDirectDamageDealt { get; }
        public FleetStrength DefenderDirectDamageDealt { get; }
        public IList<ITacticEffect> AttackerDirectDamageDealtEffectList { get; }
        public IList<ITacticEffect> DefenderDirectDamageDealtEffectList { get; }

        /// <summary>One side's roll and the damage it deals.</summary>
        private sealed class Side
        {
            public readonly float BaseRoll;
            public readonly float Roll;
            public readonly List<ITacticEffect> RollEffects = new List<ITacticEffect>();
            public readonly List<FleetStrength> BaseByType = new List<FleetStrength>();
            public readonly List<FleetStrength> ByType = new List<FleetStrength>();
            public readonly List<IList<ITacticEffect>> ByTypeEffects = new List<IList<ITacticEffect>>();
            public readonly FleetStrength Direct;
            public readonly List<ITacticEffect> DirectEffects = new List<ITacticEffect>();
            public readonly FleetStrength Total = new FleetStrength();

            public Side(Random random, FleetStrength own, FleetStrength target, List<TacticEffect> ownEffects, List<TacticEffect> targetEffects, bool hasSurprise)
            {
                BaseRoll = MinRoll + (float)random.NextDouble() * (MaxRoll - MinRoll);
                float roll = BaseRoll;
                if (hasSurprise)
                {
                    RollEffects.Add(SurpriseEffect);
                    roll += SurpriseEffect.Value;
                }

                float direct = 0f;
                foreach (TacticEffect effect in ownEffects)
                {
                    if (effect.Kind == TacticEffectKind.DamageRoll)
                    {
                        RollEffects.Add(effect);
                        roll += effect.Value;
                    }
                    else if (effect.Kind == TacticEffectKind.DirectDamage)
                    {
                        DirectEffects.Add(effect);
                        direct += effect.Value;
                    }
                }

                foreach (TacticEffect effect in targetEffects)
                {
                    if (effect.Kind == TacticEffectKind.EnemyDamageRoll)
                    {
                        RollEffects.Add(effect);
                        roll += effect.Value;
                    }
                }

                Roll = Math.Max(0f, roll);

                foreach (Vessel vessel in Enum.GetValues(typeof(Vessel)))
                {
                    float raise = 0f;
                    List<ITacticEffect> effects = new List<ITacticEffect>();
                    foreach (TacticEffect effect in ownEffects)
                    {
                        if (effect.Kind == TacticEffectKind.VesselDamage && effect.Vessel == vessel)
                        {
                            effects.Add(effect);
                            raise += effect.Value;
                        }
                    }

                    float damage = own[vessel] * Roll;
                    BaseByType.Add(Spread(damage, target));
                    ByType.Add(Spread(damage * (1f + raise), target));
                    ByTypeEffects.Add(effects);
                    Add(Total, ByType[ByType.Count - 1]);
                }

                Direct = Spread(direct, target);
                Add(Total, Direct);
            }

            /// <summary>Shares damage out over the target's vessels by their strength.</summary>
            private static FleetStrength Spread(float damage, FleetStrength target)
            {
                FleetStrength spread = new FleetStrength();
                float total = target.Total;
                if (total > 0f)
                {
                    foreach (Vessel vessel in Enum.GetValues(typeof(Vessel)))
                    {
                        spread[vessel] = damage * target[vessel] / total;
                    }
                }

                return spread;
            }

            private static void Add(FleetStrength sum, FleetStrength part)
            {
                foreach (Vessel vessel in Enum.GetValues(typeof(Vessel)))
                {
                    sum[vessel] += part[vessel];
                }
            }
        }
    }
}
