// Stand-in for the engine's link between combat and the world: what a build-up and a combat change.
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat
{
    /// <summary>
    /// Implemented by the world: combat rules read the fleets through their views and write back
    /// through this.
    /// </summary>
    internal interface ICombatWorld
    {
        /// <summary>Takes money from a character (mercenaries).</summary>
        void Pay(CharacterView payer, float money);

        /// <summary>Sets a fleet's strength (mercenaries joined, damage taken).</summary>
        void SetStrength(FleetView fleet, FleetStrength strength);

        /// <summary>The player's side hired: the world tells the front end, as after the player's other changes.</summary>
        void PlayerHired();

        /// <summary>
        /// The build-up is over: with a combat, the world announces it (CombatStarted); with null,
        /// the player's fleet retreated and there is no battle.
        /// </summary>
        void BuildupFinished(CombatBuildupController buildup, CombatResolution.Combat combat);

        /// <summary>The player closed the finished combat: the world applies its outcome.</summary>
        void CombatFinished(CombatResolution.Combat combat);
    }
}
