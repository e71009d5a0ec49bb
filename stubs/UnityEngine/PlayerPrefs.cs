// Stand-in for Unity's UnityEngine.PlayerPrefs: int/string values by key, kept in
// persistentDataPath/PlayerPrefs.json (read on first use for that path, written on every change).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        static string FilePath
        {
            get
            {
                string dir = Player.PersistentDataPath;
                return string.IsNullOrEmpty(dir) ? "" : Path.Combine(dir, FileName);
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (s_Values == null || file != s_LoadedFrom)
                {
                    s_Values = new Dictionary<string, object>();
                    s_LoadedFrom = file;
                    if (file.Length > 0 && File.Exists(file))
                    {
                        try
                        {
                            foreach (JProperty p in JObject.Parse(File.ReadAllText(file)).Properties())
                            {
                                switch (p.Value.Type)
                                {
                                    case JTokenType.Integer:
                                        s_Values[p.Name] = (int)(long)p.Value;
                                        break;
                                    case JTokenType.Float:
                                        // Floats are kept and written back, but no getter here
                                        // reads them, unlike Unity's PlayerPrefs.GetFloat.
                                        s_Values[p.Name] = (float)(double)p.Value;
                                        break;
                                    case JTokenType.String:
                                        s_Values[p.Name] = (string)p.Value;
                                        break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
                        }
                    }
                }
                return s_Values;
            }
        }

        static void Write()
        {
            Dictionary<string, object> values = Values;
            if (s_LoadedFrom.Length == 0)
            {
                return;
            }
            JObject o = new JObject();
            foreach (var pair in values)
            {
                o[pair.Key] = JToken.FromObject(pair.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
            File.WriteAllText(s_LoadedFrom, o.ToString());
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                object value;
                if (key != null && Values.TryGetValue(key, out value) && value is T)
                {
                    return (T)value;
                }
                return defaultValue;
            }
        }

        static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
                // This writes the file on every change, whereas Unity keeps changes in memory
                // until PlayerPrefs.Save or application quit.
                Write();
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return key != null && Values.ContainsKey(key);
            }
        }

        public static int GetInt(string key)
        {
            return Get(key, 0);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        internal static void ClearCache()
        {
            lock (s_Lock)
            {
                s_Values = null;
                s_LoadedFrom = null;
            }
        }
    }
}
