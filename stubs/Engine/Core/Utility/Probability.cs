// Stand-in for the engine's Probability: random draws from a given generator.
using System;

namespace Telmetra.StarDynasties.Engine.Utility
{
    /// <summary>
    /// Wraps a Random so that engine code draws its chances from the caller's generator.
    /// </summary>
    public class Probability
    {
        private readonly Random Random;

        public Probability(Random random)
        {
            Random = random;
        }

        /// <summary>
        /// A whole number from 0 to maxExclusive - 1.
        /// </summary>
        public int Next(int maxExclusive)
        {
            return Random.Next(maxExclusive);
        }
    }
}
