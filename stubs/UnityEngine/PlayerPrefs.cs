// Stand-in for the Unity engine, not Unity's own code: PlayerPrefs keeps int values in a plain text
// file of key=value lines, read on first use and written by Save. FilePath is the stand-in's own.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string filePath = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        /// <summary>The file the values are kept in; setting it drops the values read from the last one.</summary>
        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                values = null;
            }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(filePath))
                {
                    foreach (string line in File.ReadAllLines(filePath))
                    {
                        int split = line.IndexOf('=');
                        if (split > 0 && int.TryParse(line.Substring(split + 1), out int value)) values[line.Substring(0, split)] = value;
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Values) lines.Add($"{pair.Key}={pair.Value}");
            File.WriteAllLines(filePath, lines);
        }
    }
}
