using System.Text.RegularExpressions;
using BuryingPoint;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// What the app reads from the device and the platform SDK: version, channel, network type,
	/// the SDK's cached IP and location, graphics version; splash and quit.
	/// </summary>
	public static class HelperPlatform
	{
		/// <summary>PlayerPrefs key where the platform SDK caches the public IP lookup (JSON).</summary>
		public const string IpCacheKey = "Platform.IpCache";

		/// <summary>PlayerPrefs key where the platform SDK caches the last successful location (JSON).</summary>
		public const string LocationCacheKey = "Platform.LocationCache";

		/// <summary>PlayerPrefs key where the platform SDK caches its last raw location response.</summary>
		public const string LocationRespCacheKey = "Platform.LocationRespCache";

		/// <summary>The installed build's version code (InfoConfig "version_code").</summary>
		public static int GetVersionCode()
		{
			return HelperConfig.Load("InfoConfig").GetInt("version_code");
		}

		public static string GetVersionName()
		{
			return Application.version;
		}

		/// <summary>The channel's name, as used in download paths.</summary>
		public static string GetChannelName()
		{
			return ChannelSortUtil.ChannelName;
		}

		/// <summary>
		/// The network type: no network, Wi-Fi (local area network) or mobile data (counted as 4G).
		/// </summary>
		public static EM_NetType getNetWork()
		{
			switch (Application.internetReachability)
			{
				case UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork:
					return EM_NetType.WIFI;
				case UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork:
					return EM_NetType.DT4G;
				default:
					return EM_NetType.NONE;
			}
		}

		/// <summary>The cached public IP lookup, "" when none.</summary>
		public static string GetIpCache()
		{
			return PlayerPrefs.GetString(IpCacheKey, "");
		}

		/// <summary>The cached successful location, "" when none.</summary>
		public static string GetLocationCache()
		{
			return PlayerPrefs.GetString(LocationCacheKey, "");
		}

		/// <summary>The cached raw location response, "" when none.</summary>
		public static string GetLocationRespCache()
		{
			return PlayerPrefs.GetString(LocationRespCacheKey, "");
		}

		/// <summary>
		/// The graphics API version packed as major &lt;&lt; 16 | minor: "OpenGL ES 3.0" gives 0x30000,
		/// "OpenGL ES 3.2 V@415.0" gives 0x30002; 0 when no version number is found.
		/// </summary>
		public static int GetOpenGLVersion()
		{
			string text = SystemInfo.graphicsDeviceVersion ?? "";
			Match m = Regex.Match(text, @"(\d+)\.(\d+)");
			if (!m.Success)
			{
				return 0;
			}
			int major = int.Parse(m.Groups[1].Value) & 0xFFFF;
			int minor = int.Parse(m.Groups[2].Value) & 0xFFFF;
			return major << 16 | minor;
		}

		public static void HideSplash()
		{
			UnityEngine.Rendering.SplashScreen.Stop(UnityEngine.Rendering.SplashScreen.StopBehavior.StopImmediate);
		}

		public static void ApplicationQuit()
		{
			Application.Quit();
		}
	}
}
