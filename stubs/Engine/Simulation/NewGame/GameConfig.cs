// Stand-in for the engine's GameConfig: the choices a new game is created from (GameLoader.CreateGame).
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Simulation.Roles;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// Filled in by the new-game screen; a null name, flag or portrait asks the loader to make one.
    /// </summary>
    public class GameConfig
    {
        private static readonly Random SeedSource = new Random();

        /// <summary>
        /// The traits on offer, the same list for every game.
        /// </summary>
        public static readonly IList<IStartingTrait> StartingTraitList = StartingTrait.CreateList();

        public GameConfig()
        {
            lock (SeedSource)
            {
                Seed = SeedSource.Next();
            }
        }

        /// <summary>Seeds the galaxy's generation; a new one per config.</summary>
        public int Seed { get; set; }

        public bool ShowTutorial { get; set; }

        public int AgeOfGalaxyInYears { get; set; }

        public Difficulty Difficulty { get; set; }

        public HouseFlag Flag { get; set; }

        public string CharacterName { get; set; }

        public string HouseName { get; set; }

        public string FactionName { get; set; }

        public LanguageGender FactionNameGender { get; set; }

        public IPortrait PlayerPortrait { get; set; }

        /// <summary>The role whose skill the player's character is strongest in.</summary>
        public HouseRole PlayerSkillStrength { get; set; }

        public bool ValidateMap { get; set; }

        public ModSetup ModSetup { get; set; }

        public List<IStartingTrait> ChosenStartingTraitList { get; } = new List<IStartingTrait>();

        /// <summary>
        /// The points the chosen traits may cost at a difficulty: the harder, the fewer; Custom has
        /// room for every trait.
        /// </summary>
        public static int GetTraitPointBudget(Difficulty difficulty)
        {
            switch (difficulty)
            {
                case Difficulty.Easy:
                    return 8;
                case Difficulty.Medium:
                    return 5;
                case Difficulty.Hard:
                    return 2;
                case Difficulty.VeryHard:
                    return 0;
                case Difficulty.Insane:
                    return -2;
                default:
                    return 20;
            }
        }

        /// <summary>
        /// The difficulty's display name, the label the new-game screen shows for it.
        /// </summary>
        public static string GetName(Difficulty difficulty)
        {
            return Parameters.GetString("Menu.NewGame.DifficultySetting." + difficulty);
        }
    }
}
