// Host-facing control of the Unity stand-in (no Unity counterpart): what a device would report
// (paths, platform, version, reachability, device info) and the player loop: Frame runs one frame,
// PressKey presses a key for the next frame, Pause/Quit send the application messages, Reset clears
// the runtime state between tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Player
    {
        static readonly string s_Base = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        static readonly List<string> s_OpenedUrls = new List<string>();
        static string s_StreamingAssetsPath;

        public static string PersistentDataPath { get; set; } = Path.Combine(s_Base, "PersistentData");

        public static string DataPath { get; set; } = Path.Combine(s_Base, "Data");

        /// <summary>Defaults to DataPath + "/StreamingAssets".</summary>
        public static string StreamingAssetsPath
        {
            get { return s_StreamingAssetsPath ?? DataPath + "/StreamingAssets"; }
            set { s_StreamingAssetsPath = value; }
        }

        /// <summary>Folder read by Resources.Load; defaults to "Resources" beside the running assembly.</summary>
        public static string ResourcesFolder { get; set; } = Path.Combine(s_Base, "Resources");

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsEditor;

        public static string Version { get; set; } = "1.0";

        public static string UnityVersion { get; set; } = "2018.4.14f1";

        public static string Identifier { get; set; } = "com.Company.ProductName";

        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string DeviceModel { get; set; } = "PC";

        public static string OperatingSystem { get; set; } = Environment.OSVersion.ToString();

        public static string DeviceUniqueIdentifier { get; set; } = MakeDeviceId();

        public static string GraphicsDeviceVersion { get; set; } = "OpenGL ES 3.0";

        /// <summary>Set by Application.Quit (and by Quit).</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>The URLs given to Application.OpenURL, oldest first.</summary>
        public static List<string> OpenedUrls
        {
            get { return s_OpenedUrls; }
        }

        /// <summary>
        /// Runs one frame: time advances by deltaTime; Start for scripts not yet started; Update;
        /// coroutines; Invoke timers; LateUpdate; end-of-frame coroutines; then pressed keys are
        /// released and destroyed objects are removed.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Engine.Frame(deltaTime);
        }

        /// <summary>Input.GetKeyUp(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>Sends OnApplicationPause(paused) to the scripts of all active objects.</summary>
        public static void Pause(bool paused)
        {
            Engine.Broadcast("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to the scripts of all active objects and sets QuitRequested.</summary>
        public static void Quit()
        {
            QuitRequested = true;
            Engine.Broadcast("OnApplicationQuit", null);
        }

        /// <summary>
        /// Destroys every object (OnDisable/OnDestroy), drops coroutines, timers, loaded resources,
        /// the PlayerPrefs cache, log and scene handlers, opened URLs and QuitRequested, and resets
        /// time and input. The device settings above are kept.
        /// </summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            Application.ResetState();
            SceneManagement.SceneManager.ResetState();
            lock (s_OpenedUrls)
            {
                s_OpenedUrls.Clear();
            }
            QuitRequested = false;
        }

        internal static void RecordUrl(string url)
        {
            lock (s_OpenedUrls)
            {
                s_OpenedUrls.Add(url);
            }
        }

        static string MakeDeviceId()
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
