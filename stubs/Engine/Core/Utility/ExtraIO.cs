// Stand-in for the engine's ExtraIO: file-system helpers.
using System.IO;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public static class ExtraIO
    {
        /// <summary>
        /// Copies a folder with all its files and subfolders, overwriting files already there.
        /// </summary>
        public static void CopyDirectory(string sourcePath, string targetPath)
        {
            Directory.CreateDirectory(targetPath);

            foreach (string file in Directory.GetFiles(sourcePath))
            {
                File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)), true);
            }

            foreach (string folder in Directory.GetDirectories(sourcePath))
            {
                CopyDirectory(folder, Path.Combine(targetPath, Path.GetFileName(folder)));
            }
        }
    }
}
