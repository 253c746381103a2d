// Stand-in for the engine's save files: a campaign as JSON, with a summary first for the load screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.WorldModel
{
    /// <summary>
    /// A save file holds a summary (what the load screen lists) and the world's data, including
    /// the tutorial's state and the game's mods.
    /// </summary>
    internal class SaveFile
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };

        public SummaryData Summary { get; set; }

        public WorldData World { get; set; }

        public static void Write(string file, Game game)
        {
            World world = game.World;
            CharacterView pc = world.PlayerCharacter;
            FactionView faction = pc.GetFaction();
            world.Data.Mods = game.ModSetup == null ? new List<ModSetup.SavedMod>() : game.ModSetup.Export();
            world.Data.Tutorial = game.TutorialStateManager.Export(e => ToID(world, e));

            var save = new SaveFile
            {
                Summary = new SummaryData
                {
                    ID = world.Data.ID,
                    SaveTime = DateTime.Now,
                    CharacterPortrait = pc.Data.Portrait,
                    IsFemale = pc.Data.IsFemale,
                    CharacterName = pc.GetName(),
                    FactionName = faction.GetName(),
                    CapitalSystemName = game.GalaxyView.PlayerHomeSystem?.GetName() ?? string.Empty,
                    Flag = faction.LeadingHouse.Data.Flag,
                    Mods = world.Data.Mods,
                    Tick = world.Data.Tick,
                    Difficulty = world.Data.Difficulty,
                    Version = Main.Version.ToString(),
                },
                World = world.Data,
            };

            string directory = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(file, JsonSerializer.Serialize(save, Options));
        }

        public static SaveFile Read(string file)
        {
            return JsonSerializer.Deserialize<SaveFile>(File.ReadAllText(file), Options);
        }

        /// <summary>Rebuilds the game the file holds.</summary>
        public Game ToGame()
        {
            return new Game(World,
                world => World.Tutorial == null ? new TutorialStateManager(World.IsTutorialGame) : TutorialStateManager.Import(World.Tutorial, id => FromID(world, id)),
                ModSetup.Import(World.Mods ?? new List<ModSetup.SavedMod>()));
        }

        private static string ToID(World world, EntityView entity)
        {
            EntityRef entityRef = world.ToRef(entity);
            return entityRef == null ? null : entityRef.Kind + ":" + entityRef.ID;
        }

        private static EntityView FromID(World world, string id)
        {
            int colon = id == null ? -1 : id.IndexOf(':');
            int number;
            return colon > 0 && int.TryParse(id.Substring(colon + 1), out number) ? world.Resolve(id.Substring(0, colon), number) : null;
        }
    }

    /// <summary>What the load screen shows of a save, as saved.</summary>
    internal class SummaryData
    {
        public string ID { get; set; }
        public DateTime SaveTime { get; set; }
        public PortraitData CharacterPortrait { get; set; }
        public bool IsFemale { get; set; }
        public string CharacterName { get; set; }
        public string FactionName { get; set; }
        public string CapitalSystemName { get; set; }
        public FlagData Flag { get; set; }
        public List<ModSetup.SavedMod> Mods { get; set; }
        public int Tick { get; set; }
        public Difficulty? Difficulty { get; set; }
        public string Version { get; set; }
    }
}
