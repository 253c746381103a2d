// Stand-in for the engine's faction name set: a faction's name made from its house's name.
using System;

namespace Telmetra.StarDynasties.Engine.Simulation.Core.Names
{
    public static class FactionNameSet
    {
        /// <summary>
        /// Patterns with the grammatical gender their noun has in Russian, the language that needs it.
        /// </summary>
        private static readonly (string Pattern, LanguageGender Gender)[] Patterns =
        {
            ("{0} Empire", LanguageGender.Feminine),
            ("{0} Dominion", LanguageGender.Masculine),
            ("Realm of {0}", LanguageGender.Neuter),
            ("{0} League", LanguageGender.Feminine),
            ("{0} Union", LanguageGender.Masculine),
            ("{0} Commonwealth", LanguageGender.Neuter),
            ("{0} Hegemony", LanguageGender.Feminine),
            ("{0} Protectorate", LanguageGender.Masculine),
        };

        /// <summary>
        /// Picks a pattern by seed and fills in the last name ("Kelath Dominion").
        /// </summary>
        public static void GetNameAndGender(int seed, string lastName, out string name, out LanguageGender gender)
        {
            var pattern = Patterns[new Random(seed).Next(Patterns.Length)];
            name = string.Format(pattern.Pattern, lastName);
            gender = pattern.Gender;
        }
    }
}
