// Stand-in for the engine's MoralActType: the kinds of moral act an action can be.
namespace Telmetra.StarDynasties.Engine.Simulation.Morality
{
    public enum MoralActType
    {
        /// <summary>Wrongs a particular character.</summary>
        Crime,
        /// <summary>Does a particular character good.</summary>
        Favour,
        /// <summary>Keeps a duty everyone expects.</summary>
        ThouShalt,
        /// <summary>Breaks a rule everyone holds.</summary>
        ThouShaltNot,
    }
}
