// Stand-in for Unity's small engine services: Time, Input, KeyCode, Screen, SleepTimeout,
// QualitySettings, SystemInfo, the platform/reachability/log/text enums, the script attributes and
// UnityEngine.Rendering.SplashScreen. Device values come from Player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Game time, advanced by Player.Frame.</summary>
    public static class Time
    {
        internal static double s_Time;
        static float s_DeltaTime;
        static int s_FrameCount;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void Advance(float deltaTime)
        {
            s_DeltaTime = deltaTime;
            s_Time += deltaTime;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_DeltaTime = 0f;
            s_FrameCount = 0;
        }
    }

    /// <summary>Keys pressed through Player.PressKey count as pressed and released during the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_ThisFrame = new HashSet<KeyCode>();

        /// <summary>
        /// This only stores the flag; in Unity, setting it also turns multi-touch handling on or
        /// off for the device.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyUp(KeyCode key)
        {
            return s_ThisFrame.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            s_Pending.Add(key);
        }

        internal static void BeginFrame()
        {
            s_ThisFrame.Clear();
            s_ThisFrame.UnionWith(s_Pending);
            s_Pending.Clear();
        }

        internal static void EndFrame()
        {
            s_ThisFrame.Clear();
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_ThisFrame.Clear();
            multiTouchEnabled = true;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset()
        {
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public sealed class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        static int s_Level;

        /// <summary>
        /// The index is only recorded and applyExpensiveChanges is ignored, so no settings change;
        /// Unity switches to that quality level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = index;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return Player.DeviceModel; }
        }

        public static string operatingSystem
        {
            get { return Player.OperatingSystem; }
        }

        public static string deviceUniqueIdentifier
        {
            get { return Player.DeviceUniqueIdentifier; }
        }

        public static string graphicsDeviceVersion
        {
            get { return Player.GraphicsDeviceVersion; }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4,
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    /// <summary>Components of these types are added first by AddComponent.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        /// <summary>
        /// Only this one-type constructor exists here, so m_Type1 and m_Type2 stay null; Unity also
        /// has constructors that take two or three types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    /// <summary>AddComponent refuses a second component of this type on one object.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order)
        {
            componentMenu = menuName;
            componentOrder = order;
        }

        public string componentMenu { get; private set; }

        public int componentOrder { get; private set; }
    }

    /// <summary>Marks a method as an editor context-menu command (the host may call it by reflection).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public enum StopBehavior
        {
            StopImmediate = 0,
        }

        public static bool isFinished { get; private set; }

        /// <summary>
        /// This only marks the splash screen as finished and ignores stopBehavior; Unity actually
        /// stops drawing the splash screen.
        /// </summary>
        public static void Stop(StopBehavior stopBehavior)
        {
            isFinished = true;
        }
    }
}
