// Stand-in for UnityEngine.PlayerPrefs: int, float and string values kept in
// playerprefs.json under Application.persistentDataPath, written on every change (and Save), and
// read again whenever the data folder changes (tests point BACKGAMMON_DATA at their own folder).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store s_Store;
        static string s_Path;

        static Store Data
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (s_Store == null || path != s_Path)
                {
                    s_Path = path;
                    s_Store = null;
                    if (File.Exists(path))
                    {
                        try { s_Store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)); }
                        catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                    }
                    s_Store = s_Store ?? new Store();
                }
                return s_Store;
            }
        }

        internal static void Forget() { s_Store = null; s_Path = null; }

        static void Remove(Store d, string key) { d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); }

        public static void SetInt(string key, int value) { var d = Data; Remove(d, key); d.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { var d = Data; Remove(d, key); d.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { var d = Data; Remove(d, key); d.strings[key] = value ?? ""; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) { var d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(Data, key); Save(); }
        public static void DeleteAll() { var d = Data; d.ints.Clear(); d.floats.Clear(); d.strings.Clear(); Save(); }

        public static void Save()
        {
            var d = Data;
            File.WriteAllText(s_Path, JsonConvert.SerializeObject(d, Formatting.Indented));
        }
    }
}
