// Stand-in for the engine's character name generator: names built from syllables, by seed.
using System;
using System.Text;

namespace Telmetra.StarDynasties.Engine.Simulation.Core.Names
{
    public static class CharacterNameGenerator
    {
        private static readonly string[] Onsets = { "b", "d", "k", "l", "m", "n", "r", "s", "t", "v", "z", "th", "dr", "kr", "st" };
        private static readonly string[] Vowels = { "a", "e", "i", "o", "u", "ae", "io" };
        private static readonly string[] MaleEndings = { "n", "r", "s", "x", "d", "on", "us" };
        private static readonly string[] FemaleEndings = { "a", "ia", "elle", "ine", "ys", "ara" };
        private static readonly string[] LastEndings = { "ov", "ar", "en", "is", "ath", "orn", "ix" };

        /// <summary>
        /// A first and a last name ("Dravion Kelath"); the same seed and sex give the same name.
        /// </summary>
        public static string GetName(int seed, BiologicalSex sex)
        {
            Random random = new Random(seed);
            string first = MakeWord(random, 1 + random.Next(2), sex == BiologicalSex.Female ? FemaleEndings : MaleEndings);
            string last = MakeWord(random, 1 + random.Next(2), LastEndings);
            return first + " " + last;
        }

        private static string MakeWord(Random random, int numSyllables, string[] endings)
        {
            StringBuilder word = new StringBuilder();
            for (int i = 0; i < numSyllables; i++)
            {
                word.Append(Onsets[random.Next(Onsets.Length)]);
                word.Append(Vowels[random.Next(Vowels.Length)]);
            }

            word.Append(endings[random.Next(endings.Length)]);
            word[0] = char.ToUpperInvariant(word[0]);
            return word.ToString();
        }
    }
}
