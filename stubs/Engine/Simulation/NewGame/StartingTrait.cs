// Stand-in for the engine's starting traits: one trait of GameConfig.StartingTraitList.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine
{
    internal sealed class StartingTrait : IStartingTrait
    {
        private readonly string[] IncompatibleTitles;

        public StartingTrait(string title, string description, int score, int reputation, bool isInMandatoryGroup, params string[] incompatibleTitles)
        {
            Title = title;
            Description = description;
            Score = score;
            Reputation = reputation;
            IsInMandatoryGroup = isInMandatoryGroup;
            IncompatibleTitles = incompatibleTitles;
        }

        public string Title { get; }

        public string Description { get; }

        public int Score { get; }

        public int Reputation { get; }

        public bool IsInMandatoryGroup { get; }

        public bool IsCompatible(IStartingTrait trait)
        {
            return trait != this && Array.IndexOf(IncompatibleTitles, trait.Title) < 0;
        }

        /// <summary>
        /// The traits on offer. Titles that start with "Personality" form the mandatory group (the
        /// front end sorts them first by that prefix); opposites exclude each other.
        /// </summary>
        internal static IList<IStartingTrait> CreateList()
        {
            return new List<IStartingTrait>
            {
                new StartingTrait("Personality: Honourable", "Keeps every promise; vassals trust the house.", 2, 4, true, "Personality: Ruthless", "Personality: Schemer"),
                new StartingTrait("Personality: Ruthless", "Crushes rivals without a second thought.", 2, -8, true, "Personality: Honourable", "Personality: Generous"),
                new StartingTrait("Personality: Generous", "Gives freely and is loved for it.", 1, 3, true, "Personality: Ruthless", "Personality: Greedy"),
                new StartingTrait("Personality: Greedy", "Hoards credits and makes enemies doing so.", -2, -4, true, "Personality: Generous"),
                new StartingTrait("Personality: Schemer", "Plots in the shadows; secrets come easily.", 3, -6, true, "Personality: Honourable"),
                new StartingTrait("Personality: Cautious", "Weighs every risk before acting.", 0, 0, true, "Personality: Reckless"),
                new StartingTrait("Personality: Reckless", "Acts first and thinks later.", -1, -2, true, "Personality: Cautious"),
                new StartingTrait("Wealth: Rich Coffers", "The house starts with a full treasury.", 3, 0, false, "Wealth: Debts"),
                new StartingTrait("Wealth: Debts", "The house starts owing its creditors.", -3, -2, false, "Wealth: Rich Coffers"),
                new StartingTrait("Family: Large Family", "Many kin to place in the council.", 2, 1, false, "Family: Orphan"),
                new StartingTrait("Family: Orphan", "No living kin to rely on.", -2, 0, false, "Family: Large Family"),
                new StartingTrait("Fleet: Veteran Crews", "The house fleet starts stronger.", 2, 1, false, "Fleet: Old Hulls"),
                new StartingTrait("Fleet: Old Hulls", "The house fleet starts weaker.", -2, 0, false, "Fleet: Veteran Crews"),
                new StartingTrait("Health: Robust", "Rarely ill, and long-lived.", 1, 0, false, "Health: Frail"),
                new StartingTrait("Health: Frail", "A weak constitution; the heir matters early.", -3, 0, false, "Health: Robust"),
                new StartingTrait("Education: Well Read", "Tutored in history and law.", 1, 1, false, "Education: Unschooled"),
                new StartingTrait("Education: Unschooled", "Never learnt more than the court needed.", -1, 0, false, "Education: Well Read"),
                new StartingTrait("Past: Scandal", "An old scandal that nobody forgets.", -2, -8, false),
            };
        }
    }
}
