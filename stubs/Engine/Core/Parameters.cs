// Stand-in for the engine's Parameters: the game's text and settings, key=value lines from Config/*.txt.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine.Diagnostics;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// Reads every Config/*.txt under the working directory: one "key=value" per line, "#" starts
    /// a comment line, "\n" in a value is a line break; other lines are skipped. For a language
    /// other than English, Config/&lt;Language&gt;/*.txt is read over them. A missing key answers
    /// the key itself.
    /// </summary>
    public static class Parameters
    {
        private static readonly object LoadLock = new object();

        private static volatile Dictionary<string, string> Values;

        private static volatile Dictionary<string, string> InvariantValues;

        private static readonly ConcurrentDictionary<string, bool> ReportedMissingKeys = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// The text for key, or the key itself when there is none. A missing key is reported once
        /// to the engine log when isLoggingMissing, naming context if given.
        /// </summary>
        public static string GetString(string key, bool isLoggingMissing = true, object context = null)
        {
            string value;
            if (key != null && GetValues().TryGetValue(key, out value))
            {
                return value;
            }

            if (isLoggingMissing && key != null && ReportedMissingKeys.TryAdd(key, true))
            {
                Error.Log("Missing text parameter: " + key + (context == null ? string.Empty : " (" + context + ")"));
            }

            return key;
        }

        /// <summary>
        /// The value as written in the base (English) files, for ids and lists rather than display
        /// text; the key itself when there is none.
        /// </summary>
        public static string GetInvariant(string key)
        {
            GetValues();
            string value;
            return key != null && InvariantValues.TryGetValue(key, out value) ? value : key;
        }

        /// <summary>
        /// The text for key with each {name} replaced by its value; names and values alternate,
        /// and a null name ends the list.
        /// </summary>
        public static string Format(string key, params object[] namesAndValues)
        {
            return FormatNamed(GetString(key), namesAndValues);
        }

        /// <summary>
        /// The first captured group of the pattern, for each key the whole pattern matches, in key
        /// order; e.g. "Link[.](.*)[.]Title" lists the codex topics.
        /// </summary>
        public static IEnumerable<string> GetKeySubstringList(string pattern)
        {
            Regex regex = new Regex("^(?:" + pattern + ")$");
            List<string> keys = new List<string>(GetValues().Keys);
            keys.Sort(StringComparer.Ordinal);

            List<string> result = new List<string>();
            foreach (string key in keys)
            {
                Match match = regex.Match(key);
                if (match.Success)
                {
                    result.Add(match.Groups.Count > 1 ? match.Groups[1].Value : match.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// True when the key is there with a non-empty value.
        /// </summary>
        public static bool IsKeyPresentWithValue(string key)
        {
            string value;
            return key != null && GetValues().TryGetValue(key, out value) && !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// (Re)reads the files for the language; Main.Start calls it.
        /// </summary>
        internal static void Load(Language language)
        {
            lock (LoadLock)
            {
                string configPath = Path.Combine(Directory.GetCurrentDirectory(), "Config");
                Dictionary<string, string> invariant = new Dictionary<string, string>();
                ReadFolder(configPath, invariant);

                Dictionary<string, string> values = new Dictionary<string, string>(invariant);
                if (language != Language.English)
                {
                    ReadFolder(Path.Combine(configPath, language.ToString()), values);
                }

                InvariantValues = invariant;
                Values = values;
                ReportedMissingKeys.Clear();
            }
        }

        /// <summary>
        /// Replaces each {name} in text by its value (names and values alternate).
        /// </summary>
        internal static string FormatNamed(string text, object[] namesAndValues)
        {
            if (text == null || namesAndValues == null)
            {
                return text;
            }

            StringBuilder builder = new StringBuilder(text);
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                string name = namesAndValues[i] as string;
                if (name == null)
                {
                    break;
                }

                builder.Replace("{" + name + "}", Convert.ToString(namesAndValues[i + 1]) ?? string.Empty);
            }

            return builder.ToString();
        }

        private static Dictionary<string, string> GetValues()
        {
            if (Values == null)
            {
                lock (LoadLock)
                {
                    if (Values == null)
                    {
                        Load(Main.Language);
                    }
                }
            }

            return Values;
        }

        private static void ReadFolder(string folder, Dictionary<string, string> values)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }

            string[] files = Directory.GetFiles(folder, "*.txt");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                foreach (string rawLine in File.ReadAllLines(file))
                {
                    string line = rawLine.Trim();
                    int separator = line.IndexOf('=');
                    if (line.Length == 0 || line[0] == '#' || separator <= 0)
                    {
                        continue;
                    }

                    string key = line.Substring(0, separator).Trim();
                    values[key] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
                }
            }
        }
    }
}
