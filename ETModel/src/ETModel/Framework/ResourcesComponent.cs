using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Loads assets from Resources and from the downloaded bundles under the hotfix folders.
	/// </summary>
	public class ResourcesComponent : Component
	{
		/// <summary>
		/// Manifests of the common bundles, added by the update flow after each download.
		/// </summary>
		public static readonly List<AssetBundleManifest> AssetBundleManifestObjectList = new List<AssetBundleManifest>();

		/// <summary>
		/// Manifests of the game bundles, added likewise.
		/// </summary>
		public static readonly List<AssetBundleManifest> GameAssetBundleManifestObjectList = new List<AssetBundleManifest>();

		public T GetAsset<T>(string name, string path) where T : UnityEngine.Object
		{
			return Resources.Load<T>(path + name);
		}

		/// <summary>
		/// The asset from the bundle file under AppHotfixCommonResPath; null when absent.
		/// </summary>
		public UnityEngine.Object GetAsset(string bundleName, string assetName)
		{
			return LoadFromBundle(PathHelper.AppHotfixCommonResPath, bundleName, assetName);
		}

		/// <summary>
		/// The asset from the bundle file under AppHotfixGameResPath; null when absent.
		/// </summary>
		public UnityEngine.Object GetGameAsset(string assetName, string bundleName)
		{
			return LoadFromBundle(PathHelper.AppHotfixGameResPath, bundleName, assetName);
		}

		/// <summary>
		/// The bundle is unloaded again, keeping the loaded asset, so a newer file of the same name
		/// is read next time.
		/// </summary>
		private static UnityEngine.Object LoadFromBundle(string dir, string bundleName, string assetName)
		{
			string path = Path.Combine(dir, bundleName);
			if (!File.Exists(path))
			{
				Log.Info($"ResourcesComponent|no bundle {path}");
				return null;
			}
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			if (bundle == null)
			{
				return null;
			}
			UnityEngine.Object asset = bundle.LoadAsset(assetName);
			bundle.Unload(false);
			return asset;
		}
	}
}
