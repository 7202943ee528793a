// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        internal static string s_loadedFrom;   // the file the values came from; null = read again

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (s_loadedFrom == path) return s_values;
                s_loadedFrom = path;
                s_values.Clear();
                if (File.Exists(path))
                {
                    using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                    foreach (JsonProperty kind in doc.RootElement.EnumerateObject())
                        foreach (JsonProperty p in kind.Value.EnumerateObject())
                            s_values[p.Name] = kind.Name == "int" ? p.Value.GetInt32()
                                : kind.Name == "float" ? p.Value.GetSingle() : (object)p.Value.GetString();
                }
                return s_values;
            }
        }

        /// <summary>
        /// Each Set here rewrites the whole PlayerPrefs.json at once, whereas Unity keeps changes
        /// in memory and writes them to disk only on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            Dictionary<string, Dictionary<string, object>> byKind = new Dictionary<string, Dictionary<string, object>>
            {
                ["int"] = new Dictionary<string, object>(), ["float"] = new Dictionary<string, object>(), ["string"] = new Dictionary<string, object>()
            };
            foreach (KeyValuePair<string, object> kv in Values)
                byKind[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(byKind, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
