using System;
using System.IO;
using System.Threading;
using ETModel;
using Stubs.Cdn;
using Stubs.Collector;
using UnityEngine;
using UnityEngine.UI;

namespace UnityHost
{
	/// <summary>
	/// Does Unity's part for the scripts: sets up the device through the Unity stand-in (a fresh
	/// persistent folder, the streaming assets, Android, app version, reachability), starts the
	/// CDN and collector stand-ins on loopback with the configs pointed at them, makes the scene
	/// objects Init and UIViewManager look up, and runs frames.
	/// </summary>
	public sealed class Host : IDisposable
	{
		/// <summary>
		/// One folder per process: PathHelper keeps the paths it first reads.
		/// </summary>
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "unityhost-" + System.Diagnostics.Process.GetCurrentProcess().Id);
		public static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample");

		/// <summary>
		/// The caller's synchronization context, put back by Dispose: Player.Reset installs the
		/// main thread's own, as Unity does (a test runner's would take the scripts' continuations).
		/// </summary>
		private readonly SynchronizationContext context = SynchronizationContext.Current;

		public readonly CdnServer Cdn;
		public readonly CollectorServer Collector;

		/// <summary>
		/// One CDN port per process: VersionManager keeps the VersionSetter it first loads.
		/// </summary>
		private static readonly int CdnPort = new CdnServer(".").Port;

		public Host(bool collector = true)
		{
			UnityEngine.Player.Reset();
			NewStart();
			if (Directory.Exists(Root))
			{
				Directory.Delete(Root, true);
			}
			CopyDir(Path.Combine(Sample, "Cdn"), Path.Combine(Root, "cdn"));
			CopyDir(Path.Combine(Sample, "StreamingAssets"), Path.Combine(Root, "data/StreamingAssets"));
			Cdn = new CdnServer(Path.Combine(Root, "cdn"), CdnPort);
			Cdn.Start();
			if (collector)
			{
				Collector = new CollectorServer();
				Collector.Start();
			}
			CopyDir(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"), Path.Combine(Root, "Resources"));
			Patch("Resources/Config/VersionSetter.json", "127.0.0.1:8090", "127.0.0.1:" + Cdn.Port);
			Patch("Resources/Config/InfoConfig.json", "127.0.0.1:8090", "127.0.0.1:" + Cdn.Port);
			if (collector)
			{
				Patch("Resources/Config/InfoConfig.json", "\"collector_port\": 7274", "\"collector_port\": " + Collector.Port);
			}
			UnityEngine.Player.ResourcesFolder = Path.Combine(Root, "Resources");
			UnityEngine.Player.PersistentDataPath = Path.Combine(Root, "persistent");
			UnityEngine.Player.DataPath = Path.Combine(Root, "data");
			UnityEngine.Player.Platform = RuntimePlatform.Android;
			UnityEngine.Player.Version = "1.0.0";
			UnityEngine.Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		/// <summary>
		/// The scripts' statics as a newly started app has them (one process runs several starts).
		/// </summary>
		private static void NewStart()
		{
			object scene = Game.Scene;
			Game.Close();
			VersionManager.Instance.RemoteVersionInfo = null;
			VersionManager.Instance.LocalVersionInfo = null;
			VersionManager.Instance.RemoteCommonResConfig = null;
			VersionManager.Instance.RemoteGameResConfig = null;
			VersionManager.Instance.CodeJson = null;
			BundleHelper.ContinueGameWhileAppFullForceUpdate = false;
			ResourcesComponent.AssetBundleManifestObjectList.Clear();
			ResourcesComponent.GameAssetBundleManifestObjectList.Clear();
			PlatformHandle.NeedReqSettingConfig = true;
		}

		private static void Patch(string file, string from, string to)
		{
			string path = Path.Combine(Root, file);
			File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
		}

		private static void CopyDir(string from, string to)
		{
			Directory.CreateDirectory(to);
			if (!Directory.Exists(from))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(to, file.Substring(from.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target, true);
			}
		}

		/// <summary>
		/// The scene objects that Init and UIViewManager find by path, as the scene would hold them
		/// (UI objects, with RectTransforms).
		/// </summary>
		public void MakeScene()
		{
			GameObject canvas = new GameObject("Canvas");
			GameObject panels = Child(Child(canvas, "UGUIPanels"), "Panels");
			Child(Child(panels, "CheckTip"), "Text_Content").AddComponent<Text>();
			GameObject compress = new GameObject("CompressObj");
			Child(compress, "Progress").AddComponent<Slider>();
			GameObject download = Child(compress, "Download");
			Child(download, "Text_down").AddComponent<Text>();
			Child(download, "Text_progress").AddComponent<Text>();
		}

		public static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.AddComponent<RectTransform>();
			child.transform.SetParent(parent.transform);
			return child;
		}

		/// <summary>Adds Init to a GameObject, as loading the start scene does.</summary>
		public Init StartInit()
		{
			return new GameObject("Init").AddComponent<Init>();
		}

		/// <summary>Runs frames of 20 ms until done() or the real-time timeout.</summary>
		public static bool RunUntil(Func<bool> done, float seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done())
			{
				if (DateTime.Now > end)
				{
					return false;
				}
				UnityEngine.Player.Frame(0.02f);
				Thread.Sleep(5);
			}
			return true;
		}

		public void Dispose()
		{
			UnityEngine.Player.Reset();
			SynchronizationContext.SetSynchronizationContext(context);
			Cdn.Dispose();
			Collector?.Dispose();
			Directory.Delete(Root, true);
		}
	}
}
