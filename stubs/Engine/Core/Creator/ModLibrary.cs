// Stand-in for the engine's ModLibrary: the mods found in the Mods/ folder of the working directory.
using System;
using System.Collections.Generic;
using System.IO;

namespace Telmetra.StarDynasties.Engine.Creator
{
    /// <summary>
    /// Each folder under Mods/ is a mod. The folder is read on first use after a reload request.
    /// </summary>
    public static class ModLibrary
    {
        private static readonly object LibraryLock = new object();

        private static List<ModMetadata> Mods;

        private static string ModsPath => Path.Combine(Directory.GetCurrentDirectory(), "Mods");

        /// <summary>
        /// Raised when the library is to be read again; a running game reloads its mods then.
        /// </summary>
        internal static event Action Reloaded;

        /// <summary>
        /// The folder is read again the next time a mod is asked for.
        /// </summary>
        public static void ReloadLibraryLazy()
        {
            lock (LibraryLock)
            {
                Mods = null;
            }

            Reloaded?.Invoke();
        }

        /// <summary>
        /// Adds every mod, by name.
        /// </summary>
        public static void AppendMods(IList<ModMetadata> list)
        {
            foreach (ModMetadata mod in GetMods())
            {
                list.Add(mod);
            }
        }

        /// <summary>
        /// The mod with this staging id or Workshop item id, or null.
        /// </summary>
        public static ModMetadata GetMod(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            foreach (ModMetadata mod in GetMods())
            {
                if (mod.StagingID == id || mod.SteamPublishedFileID == id)
                {
                    return mod;
                }
            }

            return null;
        }

        /// <summary>
        /// Deletes the mod's folder.
        /// </summary>
        public static void DeleteMod(ModMetadata mod)
        {
            if (Directory.Exists(mod.Path))
            {
                Directory.Delete(mod.Path, true);
            }

            ReloadLibraryLazy();
        }

        private static List<ModMetadata> GetMods()
        {
            lock (LibraryLock)
            {
                if (Mods == null)
                {
                    List<ModMetadata> mods = new List<ModMetadata>();
                    if (Directory.Exists(ModsPath))
                    {
                        foreach (string folder in Directory.GetDirectories(ModsPath))
                        {
                            mods.Add(ModMetadata.Read(folder));
                        }
                    }

                    mods.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
                    Mods = mods;
                }

                return Mods;
            }
        }
    }
}
