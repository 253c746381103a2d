// Stand-in for the engine's Main: starts and stops the engine, and holds its version, language and Steam services.
using System;
using System.IO;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Steam;

namespace Telmetra.StarDynasties.Engine
{
    public static class Main
    {
        /// <summary>
        /// The language chosen for the next start is kept here, under the working directory.
        /// </summary>
        private static readonly string LanguageFilePath = Path.Combine("UserData", "language.txt");

        /// <summary>
        /// This build's version; Config/releasenotes.txt opens with its notes.
        /// </summary>
        public static Version Version { get; } = new Version(1, 2, 0, 0, string.Empty, string.Empty);

        /// <summary>
        /// The language of the game's text since Start.
        /// </summary>
        public static Language Language { get; private set; } = Language.English;

        /// <summary>
        /// The host's Steam services, once SetRef has been called.
        /// </summary>
        internal static ISteamworks Steamworks { get; private set; }

        /// <summary>
        /// Reads the language chosen for this start, loads the game's text and forgets any mods
        /// read before (the working directory may have changed).
        /// </summary>
        public static void Start()
        {
            Language = ReadChosenLanguage();
            Parameters.Load(Language);
            ModLibrary.ReloadLibraryLazy();
        }

        /// <summary>
        /// Lets go of the host's services; the engine may be started again.
        /// </summary>
        public static void Stop()
        {
            Steamworks = null;
        }

        /// <summary>
        /// Keeps the language for the next Start (the text of this run stays as it is).
        /// </summary>
        public static void SetLanguageOnNextStart(Language language)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LanguageFilePath));
            File.WriteAllText(LanguageFilePath, language.ToString());
        }

        public static void SetRef(ISteamworks steamworks)
        {
            Steamworks = steamworks;
        }

        private static Language ReadChosenLanguage()
        {
            Language language;
            if (File.Exists(LanguageFilePath) && Enum.TryParse(File.ReadAllText(LanguageFilePath).Trim(), out language))
            {
                return language;
            }

            return Language.English;
        }
    }
}
