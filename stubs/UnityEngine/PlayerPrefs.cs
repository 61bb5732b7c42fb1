// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value settings kept in
// PlayerPrefs.json under Application.persistentDataPath; loaded on first use, written on each change.
using System;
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

        private static readonly object s_Lock = new object();
        private static Store s_Store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Data
        {
            get
            {
                if (s_Store == null)
                {
                    s_Store = Read();
                }
                return s_Store;
            }
        }

        private static Store Read()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    Store s = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath));
                    if (s != null)
                    {
                        s.Ints = s.Ints ?? new Dictionary<string, int>();
                        s.Strings = s.Strings ?? new Dictionary<string, string>();
                        return s;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
            }
            return new Store();
        }

        private static void Write()
        {
            try
            {
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(tmp, FilePath, true);
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
            }
        }

        private static void RemoveEverywhere(string key)
        {
            Data.Ints.Remove(key);
            Data.Strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                RemoveEverywhere(key);
                Data.Ints[key] = value;
                // Unity writes preferences to disk only on PlayerPrefs.Save or at quit, but here
                // every SetInt, SetString and DeleteKey rewrites the whole file at once.
                Write();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                RemoveEverywhere(key);
                Data.Strings[key] = value ?? string.Empty;
                Write();
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                int v;
                return Data.Ints.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock)
            {
                string v;
                return Data.Strings.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                RemoveEverywhere(key);
                Write();
            }
        }

    }
}
