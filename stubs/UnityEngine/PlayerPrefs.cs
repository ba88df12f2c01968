// Stand-in for the game engine's PlayerPrefs (UnityEngine): integer preferences kept in memory and
// persisted in <Application.persistentDataPath>/playerprefs.txt, one "key=value" a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        /// <summary>The preferences, read from the file on first use.</summary>
        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0) s_values[line.Substring(0, eq)] = line.Substring(eq + 1);
                        }
                    }
                }
                return s_values;
            }
        }

        /// <summary>Drops the cached preferences so the next use reads the file again (host reset).</summary>
        internal static void Reload()
        {
            s_values = null;
        }

        public static int GetInt(string key, int defaultValue)
        {
            string text;
            int value;
            if (Values.TryGetValue(key, out text) && int.TryParse(text, out value)) return value;
            return defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Save();
        }

        /// <summary>Writes the preferences to the file.</summary>
        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> entry in Values)
                text.Append(entry.Key).Append('=').Append(entry.Value).Append('\n');
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }
    }
}
