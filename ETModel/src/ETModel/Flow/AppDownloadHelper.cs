using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Full app updates: downloads the new package and opens it for installing, and retries
	/// failed downloads.
	/// </summary>
	public static class AppDownloadHelper
	{
		/// <summary>
		/// Automatic retries allowed for one kind of failure before the player is asked.
		/// </summary>
		private const int MaxRetryCount = 3;

		/// <summary>
		/// Seconds before a retry starts, so the failed attempt has finished first.
		/// </summary>
		private const float RetryDelaySeconds = 1f;

		private static readonly Dictionary<string, int> s_RetryCounts = new Dictionary<string, int>();

		/// <summary>
		/// The folder the package is downloaded into: persistentDataPath/apk/.
		/// </summary>
		private static string ApkDir
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, "apk/");
			}
		}

		/// <summary>
		/// iOS opens the store page (RemoteVersionInfo.Url). Elsewhere the package of appVersion is
		/// downloaded through BundleDownloaderComponent.DownloadAppAsync into persistentDataPath/apk/
		/// with the downloading panel shown, and opened (Application.OpenURL of the file). A failed
		/// download is reported by DownloadAppAsync (code 211002), whose handler retries.
		/// </summary>
		public static async void UpdateApp(int appVersion)
		{
			if (Define.IsUnityIos)
			{
				Application.OpenURL(VersionManager.Instance.RemoteVersionInfo.Url);
				return;
			}

			string apkName = Application.identifier + "_" + appVersion + ".apk";
			string fullPath = Path.Combine(ApkDir, apkName);
			BundleDownloaderComponent downloaderComponent = Game.Scene.GetComponent<BundleDownloaderComponent>() ?? Game.Scene.AddComponent<BundleDownloaderComponent>();
			// A retry downloads the same package again, so the sizes of the last attempt go first.
			downloaderComponent.ClearRBundle();

			Log.Info("UpdateApp " + appVersion + " -> " + fullPath);
			Game.EventSystem.Run("DownloadingBegin");
			bool success = await downloaderComponent.DownloadAppAsync(ApkDir, fullPath, apkName);
			Game.EventSystem.Run("DownloadingFinish");
			if (!success)
			{
				return;
			}

			s_RetryCounts.Clear();
			Application.OpenURL("file://" + fullPath);
		}

		/// <summary>
		/// Called when a package download failed in a way worth retrying; key names the failure
		/// (response code and result). Each key is retried MaxRetryCount times, each after
		/// RetryDelaySeconds, then the "AppDownloadExp" confirm view asks the player, and the
		/// key's count starts again.
		/// </summary>
		public static void DownloadApkFailRetry(string key)
		{
			int count;
			s_RetryCounts.TryGetValue(key, out count);
			if (count < MaxRetryCount)
			{
				s_RetryCounts[key] = count + 1;
				Log.Info($"DownloadApkFailRetry {key}: retry {count + 1}/{MaxRetryCount}");
				HelperTimer.Wait(RetryDelaySeconds, () => UpdateApp(VersionManager.Instance.RemoteVersionInfo.AppVersion));
				return;
			}

			s_RetryCounts.Remove(key);
			Log.Error($"DownloadApkFailRetry {key}: gave up after {MaxRetryCount} retries");
			Game.EventSystem.Run("ShowConfirmView", "AppDownloadExp");
		}
	}
}
