// Stand-in for Unity's UnityEngine.Application: platform, paths, version and reachability as set on
// Player; logMessageReceived (raised by Debug for main-thread messages); OpenURL (logged and
// recorded in Player.OpenedUrls); Quit (recorded in Player.QuitRequested).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for each Debug message logged on the main thread.</summary>
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return Player.Platform; }
        }

        /// <summary>Player.PersistentDataPath; the folder is created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Player.PersistentDataPath;
                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception)
                    {
                    }
                }
                return path;
            }
        }

        public static string dataPath
        {
            get { return Player.DataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Player.StreamingAssetsPath; }
        }

        public static string version
        {
            get { return Player.Version; }
        }

        public static string unityVersion
        {
            get { return Player.UnityVersion; }
        }

        public static string identifier
        {
            get { return Player.Identifier; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Player.Reachability; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            // Unity hands the URL to the system to open; this stub opens nothing and only logs and
            // records it.
            Debug.Log("Application.OpenURL: " + url);
            Player.RecordUrl(url);
        }

        public static void Quit()
        {
            // Unity closes the player here, but this stub keeps running and only logs and sets a
            // flag.
            Debug.Log("Application.Quit");
            Player.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        internal static void ResetState()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
        }
    }
}
