using System;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// The device and player details the analytics records carry.
	/// </summary>
	public static class UserInfo
	{
		private const string UUIDKey = "Key.UUID";
		private static readonly object s_Lock = new object();

		/// <summary>The platform SDK's location result (JSON), "" until one is known.</summary>
		public static string SDKLocationJsonStr = "";

		/// <summary>City code of the public IP, "" until looked up.</summary>
		public static string IpCityCode = "";

		public static string DeviceBrandModel
		{
			get { return SystemInfo.deviceModel; }
		}

		public static string DeviceSysVer
		{
			get { return SystemInfo.operatingSystem; }
		}

		public static string MachineNumber
		{
			get { return SystemInfo.deviceUniqueIdentifier; }
		}

		/// <summary>
		/// An id made on first use and kept in PlayerPrefs, so it stays the same across starts.
		/// </summary>
		public static string UUID
		{
			get
			{
				lock (s_Lock)
				{
					string uuid = PlayerPrefs.GetString(UUIDKey, "");
					if (string.IsNullOrEmpty(uuid))
					{
						uuid = Guid.NewGuid().ToString("N");
						PlayerPrefs.SetString(UUIDKey, uuid);
					}
					return uuid;
				}
			}
		}
	}
}
