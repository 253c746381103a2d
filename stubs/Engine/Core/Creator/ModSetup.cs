// Stand-in for the engine's ModSetup: the mods a game is played with.
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Creator
{
    /// <summary>
    /// The mods chosen for a game, in order. A mod that could not be found (Add(null), or a saved
    /// mod no longer in the library) makes the setup invalid.
    /// </summary>
    public class ModSetup
    {
        private readonly List<SavedMod> Entries = new List<SavedMod>();

        private readonly List<ModMetadata> Mods = new List<ModMetadata>();

        /// <summary>
        /// True when every mod is there and valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                for (int i = 0; i < Mods.Count; i++)
                {
                    if (Mods[i] == null || !Mods[i].IsValid || !Mods[i].CheckNotExternallyDeleted())
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// True when the game uses any mod besides the core game.
        /// </summary>
        public bool IsUsingMoreThanCore => Mods.Count > 0;

        /// <summary>
        /// Adds a mod; null stands for a mod that was asked for but is not there.
        /// </summary>
        public void Add(ModMetadata mod)
        {
            Mods.Add(mod);
            Entries.Add(mod == null ? new SavedMod() : new SavedMod { StagingID = mod.StagingID, Name = mod.Name });
        }

        /// <summary>
        /// Adds the mods that are there.
        /// </summary>
        public void AppendMods(IList<ModMetadata> list)
        {
            for (int i = 0; i < Mods.Count; i++)
            {
                if (Mods[i] != null)
                {
                    list.Add(Mods[i]);
                }
            }
        }

        /// <summary>
        /// Adds the name of every mod, including those no longer there.
        /// </summary>
        public void AppendModNames(IList<string> list)
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].Name != null)
                {
                    list.Add(Entries[i].Name);
                }
            }
        }

        /// <summary>
        /// The setup as plain data for a save file.
        /// </summary>
        internal List<SavedMod> Export()
        {
            return new List<SavedMod>(Entries);
        }

        /// <summary>
        /// The setup read back from a save: each mod looked up in the library by its staging id.
        /// </summary>
        internal static ModSetup Import(List<SavedMod> savedMods)
        {
            ModSetup setup = new ModSetup();
            foreach (SavedMod savedMod in savedMods)
            {
                setup.Mods.Add(ModLibrary.GetMod(savedMod.StagingID));
                setup.Entries.Add(savedMod);
            }

            return setup;
        }

        /// <summary>
        /// A mod as a save file keeps it.
        /// </summary>
        internal class SavedMod
        {
            public string StagingID { get; set; }

            public string Name { get; set; }
        }
    }
}
