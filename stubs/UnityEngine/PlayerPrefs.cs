// Part of the stand-in for Unity's UnityEngine: PlayerPrefs, kept in a JSON file under Application.persistentDataPath, written
// by Save and when the player quits.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_store;
        private static string s_path;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Current
        {
            get
            {
                if (s_store == null || s_path != FilePath)
                {
                    s_path = FilePath;
                    s_store = File.Exists(s_path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(s_path)) : new Store();
                }
                return s_store;
            }
        }

        public static bool HasKey(string key)
        {
            return Current.Ints.ContainsKey(key) || Current.Strings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Current.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Current.Ints[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Current.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Current.Strings[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Current.Ints.Remove(key);
            Current.Strings.Remove(key);
        }

        /// <summary>Writes the preferences to disk.</summary>
        public static void Save()
        {
            Write(FilePath, Current);
        }

        /// <summary>The player writes the preferences it holds to disk when it quits.</summary>
        internal static void SaveAtQuit()
        {
            if (s_store != null)
            {
                Write(s_path, s_store);
            }
        }

        private static void Write(string path, Store store)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(store));
        }
    }
}
