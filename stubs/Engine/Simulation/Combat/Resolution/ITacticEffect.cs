// Stand-in for the engine's ITacticEffect: one effect of a combat tactic.
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution
{
    public interface ITacticEffect
    {
        /// <summary>Describes the effect on its own, outside any round ("Damage roll +10").</summary>
        void AppendOutOfContextTo(LazyText text, TextContext context);
    }
}
