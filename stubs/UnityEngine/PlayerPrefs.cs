// Stand-in for Unity's PlayerPrefs: kept in memory, read from and saved to <persistentDataPath>/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get { if (prefs == null) Reload(); return prefs; }
        }

        // Re-reads the file, as a new start of the game does. Ints, floats and strings keep their kind: {"key": {"int": 1}}.
        public static void Reload()
        {
            prefs = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            foreach (var p in doc.RootElement.EnumerateObject())
                foreach (var v in p.Value.EnumerateObject())
                    prefs[p.Name] = v.Name == "int" ? v.Value.GetInt32() : v.Name == "float" ? v.Value.GetSingle() : (object)v.Value.GetString();
        }

        /// <summary>
        /// Nothing reaches the file until Save is called; Unity also writes preferences when the
        /// application quits, which this stub does not.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var o = new Dictionary<string, Dictionary<string, object>>();
            foreach (var p in Prefs)
                o[p.Key] = new Dictionary<string, object> { [p.Value is int ? "int" : p.Value is float ? "float" : "string"] = p.Value };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(o, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }
}
