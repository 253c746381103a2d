// Stand-in for the engine's IStartingTrait: a trait the player may pick for a new game's character.
namespace Telmetra.StarDynasties.Engine
{
    public interface IStartingTrait
    {
        string Title { get; }

        string Description { get; }

        /// <summary>Points the trait costs from the difficulty's budget; a drawback has a negative score.</summary>
        int Score { get; }

        /// <summary>What the trait does to the character's reputation.</summary>
        int Reputation { get; }

        /// <summary>At least one trait of the mandatory group (the personalities) must be chosen.</summary>
        bool IsInMandatoryGroup { get; }

        bool IsCompatible(IStartingTrait trait);
    }
}
