// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs: the same Get/Set calls as PlayerPrefs, kept
// through UnityEngine.PlayerPrefs under an "ObscuredPrefs." key prefix (no encryption).
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private const string Prefix = "ObscuredPrefs.";

        public static string GetString(string key, string defaultValue = "")
        {
            string k = Prefix + key;
            return UnityEngine.PlayerPrefs.HasKey(k) ? UnityEngine.PlayerPrefs.GetString(k) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            UnityEngine.PlayerPrefs.SetString(Prefix + key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string k = Prefix + key;
            return UnityEngine.PlayerPrefs.HasKey(k) ? UnityEngine.PlayerPrefs.GetInt(k) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            UnityEngine.PlayerPrefs.SetInt(Prefix + key, value);
        }

        /// <summary>Kept as an int: 1 for true, 0 for false.</summary>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            return GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }
    }
}
