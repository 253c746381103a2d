// Stand-in for the engine's GameLoader: creates a new game from a config, loads a saved one, reads a save's summary.
using System;
using System.Linq;
using System.Threading.Tasks;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Diagnostics;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;
using Telmetra.StarDynasties.Engine.WorldRules;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// Creation and loading run on a worker thread; progress and the result come back as events
    /// raised on that thread.
    /// </summary>
    public class GameLoader
    {
        public event EventHandler<GameCreationProgressedEventArgs> GameCreationProgressed;

        public event EventHandler<GameCreatedEventArgs> GameCreated;

        public event EventHandler<GameLoadingProgressedEventArgs> GameLoadingProgressed;

        public event EventHandler<GameLoadedEventArgs> GameLoaded;

        public event EventHandler<GameLoadFailedEventArgs> GameLoadFailed;

        /// <summary>Builds a new galaxy from the config and its seed.</summary>
        public void CreateGame(GameConfig config)
        {
            Task.Run(() =>
            {
                try
                {
                    WorldData data = WorldGenerator.Generate(config, p => GameCreationProgressed?.Invoke(this, new GameCreationProgressedEventArgs(p)));
                    var game = new Game(data, world => NewTutorialStateManager(world, config.ShowTutorial), config.ModSetup ?? new ModSetup());
                    GameCreated?.Invoke(this, new GameCreatedEventArgs(game));
                }
                catch (Exception exception)
                {
                    Error.RaiseFatalError(exception);
                }
            });
        }

        public void LoadGame(string file)
        {
            Task.Run(() =>
            {
                Game game;
                try
                {
                    GameLoadingProgressed?.Invoke(this, new GameLoadingProgressedEventArgs(0f));
                    SaveFile save = SaveFile.Read(file);
                    GameLoadingProgressed?.Invoke(this, new GameLoadingProgressedEventArgs(50f));
                    game = save.ToGame();
                    GameLoadingProgressed?.Invoke(this, new GameLoadingProgressedEventArgs(100f));
                }
                catch (Exception exception)
                {
                    GameLoadFailed?.Invoke(this, new GameLoadFailedEventArgs("Could not load " + file + ": " + exception.Message, exception));
                    return;
                }
                GameLoaded?.Invoke(this, new GameLoadedEventArgs(game));
            });
        }

        /// <summary>The summary of a save file, or null when the file is not a readable save.</summary>
        public static SavedGameSummary GetSaveSummary(string file)
        {
            try
            {
                SummaryData summary = SaveFile.Read(file)?.Summary;
                return summary == null ? null : new SavedGameSummary(summary);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The locks the front end reads that no lesson opens, under any name: a tutorial game
        /// starts with them open.
        /// </summary>
        private static readonly TutorialLock[] OpenFromStart =
        {
            TutorialLock.Resources, TutorialLock.Assignments, TutorialLock.InApp, TutorialLock.CloseFragmentedUpdates,
            TutorialLock.PausedGame, TutorialLock.CompleteConceptMessages, TutorialLock.ProvialFilesOnly,
            TutorialLock.AllowCombatRetreatChoice, TutorialLock.ExpeditionUpdateSeen
        };

        /// <summary>
        /// A tutorial game points its lessons at the player's systems, a neighbour to attack, and
        /// the characters they meet.
        /// </summary>
        private static TutorialStateManager NewTutorialStateManager(World world, bool isTutorialGame)
        {
            var manager = new TutorialStateManager(isTutorialGame);
            if (isTutorialGame)
            {
                foreach (TutorialLock tutorialLock in OpenFromStart)
                {
                    manager.Unlock(tutorialLock);
                }

                CharacterView pc = world.PlayerCharacter;
                FactionView faction = pc.GetFaction();
                StarSystemView home = world.Game.GalaxyView.PlayerHomeSystem;
                StarSystemView vassal = faction.Systems.FirstOrDefault(s => s != home) ?? home;
                StarSystemView target = world.Systems.FirstOrDefault(s => s.Faction != null && s.Faction != faction && s.LinkedSystems.Any(l => l.Faction == faction)) ?? vassal;
                manager.SetTutorialData(TutorialDataKey.AssignmentStarSystem, home);
                manager.SetTutorialData(TutorialDataKey.InstallationRangeTargetSystem, home.LinkedSystems.First());
                manager.SetTutorialData(TutorialDataKey.TargetSystem, target);
                manager.SetTutorialData(TutorialDataKey.TutorialTargetSystem, target);
                manager.SetTutorialData(TutorialDataKey.VassalSystem, vassal);
                manager.SetTutorialData(TutorialDataKey.TutorialVassalSystem, vassal);
                manager.SetTutorialData(TutorialDataKey.Candidate, pc.House.Members.FirstOrDefault(c => !c.IsPlayerCharacter && c.IsAdult) ?? pc);
                manager.SetTutorialData(TutorialDataKey.LastVisitorData, target.CurrentRuler ?? pc);
            }
            return manager;
        }

        /// <summary>
        /// What the load screen shows of a save: who, where, when, with which mods and version.
        /// </summary>
        public class SavedGameSummary
        {
            internal SavedGameSummary(SummaryData data)
            {
                ID = data.ID;
                SaveTime = data.SaveTime;
                CharacterPortrait = Portraits.FromData(data.CharacterPortrait, data.IsFemale ? BiologicalSex.Female : BiologicalSex.Male, 30, HouseType.Faction);
                CharacterName = data.CharacterName;
                FactionName = data.FactionName;
                CapitalSystemName = data.CapitalSystemName;
                FactionFlag = Flags.ToFlag(data.Flag);
                ModSetup = ModSetup.Import(data.Mods ?? new System.Collections.Generic.List<ModSetup.SavedMod>());
                WorldTime = new WorldTime(data.Tick, 0);
                Difficulty = data.Difficulty;
                Version = data.Version;
            }

            /// <summary>The campaign's id: saves of one campaign share it.</summary>
            public string ID { get; }

            public DateTime SaveTime { get; }

            public IPortrait CharacterPortrait { get; }

            public string CharacterName { get; }

            public string FactionName { get; }

            public string CapitalSystemName { get; }

            public HouseFlag FactionFlag { get; }

            public ModSetup ModSetup { get; }

            public WorldTime WorldTime { get; }

            /// <summary>Null for saves that did not record it.</summary>
            public Difficulty? Difficulty { get; }

            /// <summary>The game version that wrote the save.</summary>
            public string Version { get; }
        }
    }
}
