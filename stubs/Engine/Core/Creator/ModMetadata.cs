// Stand-in for the engine's ModMetadata: one mod, a folder Mods/<folder>/ described by its mod.json.
using System;
using System.IO;
using System.Text.Json;

namespace Telmetra.StarDynasties.Engine.Creator
{
    /// <summary>
    /// A mod folder and its metadata file (mod.json: Name, StagingID, SteamUserID,
    /// SteamPublishedFileID, SavedOnGameVersion). A folder whose file is missing or unreadable is
    /// an invalid mod named after the folder.
    /// </summary>
    public class ModMetadata
    {
        private const string MetadataFileName = "mod.json";

        private const int MaxNameLength = 64;

        private ModMetadata(string path)
        {
            Path = path;
        }

        public string Name { get; private set; }

        /// <summary>The mod's folder.</summary>
        public string Path { get; }

        /// <summary>The mod's own id, kept in its metadata (the folder name when it has none).</summary>
        public string StagingID { get; private set; }

        /// <summary>The Steam user who published it, or empty.</summary>
        public string SteamUserID { get; private set; }

        /// <summary>The Workshop item id, or empty while unpublished.</summary>
        public string SteamPublishedFileID { get; private set; }

        public Version SavedOnGameVersion { get; private set; }

        public bool IsPublished => !string.IsNullOrEmpty(SteamPublishedFileID);

        public bool IsValid { get; private set; }

        /// <summary>
        /// True when the mod was saved by a game of this product and major version.
        /// </summary>
        public bool IsMatchingVersion => SavedOnGameVersion.ProductVersion == Main.Version.ProductVersion && SavedOnGameVersion.MajorVersion == Main.Version.MajorVersion;

        /// <summary>
        /// A name is 1 to 64 characters, not only spaces, with no character a file name may not have.
        /// </summary>
        public static bool IsValidName(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.Length <= MaxNameLength && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// False when the folder has been removed since the library was read.
        /// </summary>
        public bool CheckNotExternallyDeleted()
        {
            return Directory.Exists(Path) && File.Exists(System.IO.Path.Combine(Path, MetadataFileName));
        }

        /// <summary>
        /// Renames the mod and writes its metadata.
        /// </summary>
        public void SetName(string name)
        {
            Name = name;
            IsValid = IsValidName(name);
            Save();
        }

        /// <summary>
        /// Records the Workshop publication and writes the metadata.
        /// </summary>
        public void SetSteamDataOnPublish(string steamUserID, string steamPublishedFileID)
        {
            SteamUserID = steamUserID ?? string.Empty;
            SteamPublishedFileID = steamPublishedFileID ?? string.Empty;
            Save();
        }

        /// <summary>
        /// Reads the mod in folder.
        /// </summary>
        internal static ModMetadata Read(string folder)
        {
            ModMetadata mod = new ModMetadata(folder);
            string folderName = new DirectoryInfo(folder).Name;
            try
            {
                ModFile file = JsonSerializer.Deserialize<ModFile>(File.ReadAllText(System.IO.Path.Combine(folder, MetadataFileName))) ?? throw new JsonException("Empty mod metadata");
                mod.Name = file.Name ?? folderName;
                mod.StagingID = string.IsNullOrEmpty(file.StagingID) ? folderName : file.StagingID;
                mod.SteamUserID = file.SteamUserID ?? string.Empty;
                mod.SteamPublishedFileID = file.SteamPublishedFileID ?? string.Empty;
                mod.SavedOnGameVersion = Version.Get(file.SavedOnGameVersion);
                mod.IsValid = IsValidName(mod.Name);
            }
            catch (Exception exception) when (exception is IOException || exception is JsonException || exception is UnauthorizedAccessException)
            {
                mod.Name = folderName;
                mod.StagingID = folderName;
                mod.SteamUserID = string.Empty;
                mod.SteamPublishedFileID = string.Empty;
                mod.SavedOnGameVersion = Version.Get(null);
                mod.IsValid = false;
            }

            return mod;
        }

        /// <summary>
        /// Writes mod.json, marking it as saved by this version of the game.
        /// </summary>
        private void Save()
        {
            SavedOnGameVersion = Main.Version;
            ModFile file = new ModFile
            {
                Name = Name,
                StagingID = StagingID,
                SteamUserID = SteamUserID,
                SteamPublishedFileID = SteamPublishedFileID,
                SavedOnGameVersion = SavedOnGameVersion.ToString()
            };
            Directory.CreateDirectory(Path);
            File.WriteAllText(System.IO.Path.Combine(Path, MetadataFileName), JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// mod.json as written.
        /// </summary>
        private class ModFile
        {
            public string Name { get; set; }

            public string StagingID { get; set; }

            public string SteamUserID { get; set; }

            public string SteamPublishedFileID { get; set; }

            public string SavedOnGameVersion { get; set; }
        }
    }
}
