// Stand-in for UnityEngine.PlayerPrefs: typed key/value settings kept in one file under Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>
        /// The values live in a text file under Application.persistentDataPath, whereas Unity keeps
        /// them in platform storage, such as the registry on Windows.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        /// <summary>
        /// Every change, deletions included, is written to disk at once, while Unity holds changes
        /// in memory until PlayerPrefs.Save or application quit; this stub has no Save or HasKey.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Write();
        }

        /// <summary>One line per key: type, key and value, tab separated, with backslash escapes.</summary>
        private static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(pair =>
                (pair.Value is int ? "int" : pair.Value is float ? "float" : "string") + "\t" + Escape(pair.Key) + "\t" +
                (pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Escape(System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture)))));
        }

        internal static void Load()
        {
            Values.Clear();

            if (!File.Exists(FilePath))
            {
                return;
            }

            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');

                if (parts.Length != 3)
                {
                    continue;
                }

                string key = Unescape(parts[1]);

                switch (parts[0])
                {
                    case "int":
                        Values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                        break;
                    case "float":
                        Values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                        break;
                    default:
                        Values[key] = Unescape(parts[2]);
                        break;
                }
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }

            return sb.ToString();
        }
    }
}
