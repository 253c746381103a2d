// Stand-in for the engine's Version: a game version "product.major.minor.patch[suffix]".
using System.Text.RegularExpressions;

namespace Telmetra.StarDynasties.Engine
{
    public class Version
    {
        private static readonly Regex Pattern = new Regex(@"^\s*(\d+)(?:\.(\d+))?(?:\.(\d+))?(?:\.(\d+))?(\S*)\s*(.*)$");

        public Version(int productVersion, int majorVersion, int minorVersion, int patchVersion, string buildSuffix, string title)
        {
            ProductVersion = productVersion;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            PatchVersion = patchVersion;
            BuildSuffix = buildSuffix ?? string.Empty;
            Title = title ?? string.Empty;
        }

        public int ProductVersion { get; }

        public int MajorVersion { get; }

        public int MinorVersion { get; }

        public int PatchVersion { get; }

        /// <summary>Text right after the numbers, e.g. "b" in 1.2.0.0b.</summary>
        public string BuildSuffix { get; }

        /// <summary>A name for the release, after the number when not empty.</summary>
        public string Title { get; }

        /// <summary>
        /// Reads a version written by ToString; missing parts are 0, and text that is no version
        /// reads as 0.0.0.0.
        /// </summary>
        public static Version Get(string text)
        {
            Match match = Pattern.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return new Version(0, 0, 0, 0, string.Empty, string.Empty);
            }

            return new Version(Part(match, 1), Part(match, 2), Part(match, 3), Part(match, 4), match.Groups[5].Value, match.Groups[6].Value);
        }

        public override string ToString()
        {
            string number = ProductVersion + "." + MajorVersion + "." + MinorVersion + "." + PatchVersion + BuildSuffix;
            return Title.Length == 0 ? number : number + " " + Title;
        }

        private static int Part(Match match, int group)
        {
            int value;
            return int.TryParse(match.Groups[group].Value, out value) ? value : 0;
        }
    }
}
