// Stand-in for UnityEngine.PlayerPrefs: kept in memory, written to <persistentDataPath>/prefs.json on Save and on quit.
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>(); // int, float or string
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static PlayerPrefs() => Load();

        internal static void Load()
        {
            prefs = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            try
            {
                JsonNode j = JsonNode.Parse(File.ReadAllText(FilePath));
                foreach (var kv in j["ints"].AsObject()) prefs[kv.Key] = (int)kv.Value;
                foreach (var kv in j["floats"].AsObject()) prefs[kv.Key] = (float)kv.Value;
                foreach (var kv in j["strings"].AsObject()) prefs[kv.Key] = (string)kv.Value;
            }
            catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
        }

        public static void Save()
        {
            var j = new JsonObject { ["ints"] = new JsonObject(), ["floats"] = new JsonObject(), ["strings"] = new JsonObject() };
            foreach (var kv in prefs)
                switch (kv.Value)
                {
                    case int i: j["ints"][kv.Key] = i; break;
                    case float f: j["floats"][kv.Key] = f; break;
                    default: j["strings"][kv.Key] = (string)kv.Value; break;
                }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, j.ToJsonString(JsonUtility.Pretty));
        }

        // As in Unity, a key holding another type reads as the default.
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value ?? "";
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();

        // For the host: the keys held now, and a key's value as text.
        public static IEnumerable<string> Keys => prefs.Keys;
        /// <summary>
        /// Unity's PlayerPrefs has no way to list keys or to read a value without knowing its type.
        /// For a missing key this gives "(none)", and numbers come out in invariant culture, so
        /// 0.5f reads "0.5" on any machine's locale.
        /// </summary>
        public static string ValueText(string key) => prefs.TryGetValue(key, out object v) ? System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : "(none)";
    }
}
