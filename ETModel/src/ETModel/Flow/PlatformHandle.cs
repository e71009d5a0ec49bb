using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Receives the platform SDK's messages. The SDK sends them to the "PlatformHandle" object
	/// with SendMessage; "OnLocation" carries the device's location as a JSON string.
	/// </summary>
	public class PlatformHandle : MonoBehaviour
	{
		/// <summary>
		/// While true, the next location asks for the setting config (CommonManager.GetSettingConfig)
		/// and turns this off. Init turns it off when it asks for the config itself.
		/// </summary>
		public static bool NeedReqSettingConfig = true;

		private static PlatformHandle s_Instance;

		/// <summary>
		/// Makes the "PlatformHandle" object (kept across scene loads) once.
		/// </summary>
		public static void Init()
		{
			if (s_Instance != null)
			{
				return;
			}
			GameObject go = new GameObject("PlatformHandle");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<PlatformHandle>();
		}

		/// <summary>
		/// A non-empty location is cached in PlayerPrefs (HelperPlatform.GetLocationCache reads it
		/// back) and set as UserInfo.SDKLocationJsonStr.
		/// </summary>
		private void OnLocation(string locationJson)
		{
			Log.Info("PlatformHandle|OnLocation: " + locationJson);
			if (!string.IsNullOrEmpty(locationJson))
			{
				PlayerPrefs.SetString(HelperPlatform.LocationCacheKey, locationJson);
				UserInfo.SDKLocationJsonStr = locationJson;
			}

			if (NeedReqSettingConfig)
			{
				NeedReqSettingConfig = false;
				CommonManager.GetSettingConfig();
			}
		}

		private void OnDestroy()
		{
			if (s_Instance == this)
			{
				s_Instance = null;
			}
		}
	}
}
