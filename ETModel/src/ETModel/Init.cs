/*
 * Bootstraps the app from a single object that persists across scene loads. Start sets up
 * analytics, logging, platform settings and the ET scene components, then checks the network and
 * starts the resource flow. On a first launch, or when the app is newer than the local resources,
 * the flow downloads the streaming-asset bundle. Otherwise DownLoadAssetbundle runs, then
 * LoadConfig, then LoadLua, which builds the Boot object tree once. Every frame, Update drains
 * AsyncModel's main-thread queue, pumps the single-thread synchronization context and updates the
 * event system. Tick drives the timer heaps every 0.02 s.
 */
using System;
using ETModel;
using ETModel.Third;
using LuaInterface;
using Lunity;
using Eldeto;
using UnityEngine;
using BuryingPoint.Network;
using System.Collections.Generic;
using DG.Tweening;
using Debugger;
using BestHTTP;
using BestHTTP.Logger;
using System.Threading;
using UnityEngine.UI;

namespace ETModel
{
	[LuaCallCS]
	public class Init : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// True from Start until OnApplicationQuit or OnDestroy.
		/// </summary>
		public static bool IsPlaying = false;
		/// <summary>
		/// Assigned in Start rather than Awake, and cleared in OnDestroy.
		/// </summary>
		public static Init Instance;
		public System.Action<long, long, string> desAction;

		private void Awake()
        {
            // The first Tick comes after 1 second, then one every 0.02 seconds.
            InvokeRepeating("Tick", 1, 0.02f);
            try
            {
                // If any of these objects is missing, the exception is printed and the remaining
                // lookups are skipped. The check-tip methods test their fields before use.
                mCheckTip = GameObject.Find("Canvas/UGUIPanels/Panels/CheckTip");
                mCheckTipContent = mCheckTip.transform.Find("Text_Content").GetComponent<Text>();
                compressObj = GameObject.Find("CompressObj");
                compressObj.SetActive(false);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

		private void Tick()
		{
			ETModel.Third.TimerHeap.Tick();
			ETModel.Third.FrameTimerHeap.Tick();
		}

		private async void Start()
		{
			Init.Instance = this;
			IsPlaying = true;
			DontDestroyOnLoad(this.gameObject);
            Singleton<BRDataManager>.Instance.Start();
            Singleton<TalkingDataManager>.Instance.Start();
            Singleton<TalkingDataAdManager>.Instance.Start();
			Singleton<TalkingDataManager>.Instance.LaunchBuryingPoint();
            
			Log.SetDebugLevel(Log.EM_DebugLevel.Debug);
			// desAction reports unpack progress as (current, total, info) and may be invoked off
			// the main thread; OnDecompressProgress marshals it back.
			desAction = OnDecompressProgress;
			Singleton<VersionManager>.Instance.RefreshShowVersion();
			UserInfo.SDKLocationJsonStr = HelperPlatform.GetLocationCache();
			Log.Info($"Init Start:{ChannelSortUtil.ChannelId},{ChannelSortUtil.ChannelName},{UserInfo.DeviceBrandModel},{UserInfo.DeviceSysVer},{UserInfo.IpCityCode},{HelperPlatform.GetLocationCache()}");
            
            PlatformHandle.Init();
			new GameObject("AtlasLoader").AddComponent<AtlasLoader>();

			QualitySettings.SetQualityLevel(6, true);
			if (Application.platform == RuntimePlatform.Android)
			{
				// Example on a little-endian device: a reported value of 0x00030002 gives bytes
				// [2,0,3,0], a high part of 3 and a low part of 2, logged as "3.2".
				byte[] bytes = BitConverter.GetBytes(HelperPlatform.GetOpenGLVersion());
				string version_high = Convert.ToString((bytes[3] << 8 | bytes[2]));
				string version_low = Convert.ToString((bytes[1] << 8 | bytes[0]));

				Log.Error("OpenGLVersion = " + version_high + "." + version_low);
			}

			DG.Tweening.DOTween.Init();

			Input.multiTouchEnabled = false;
			Screen.sleepTimeout = -1;
			Application.targetFrameRate = 40;
			if (!Application.unityVersion.StartsWith("2018.4"))
			{
				Log.Error("新人请使用Unity2018.4.14f1版本,减少遇到的问题! 下载地址:\n https://unity.cn/releases/lts/2018/2018.4.14f1");
			}

			HTTPManager.Logger = new BestHTTPLogger();
			HTTPManager.Logger.Level = Loglevels.Error;
			UniWebViewLogger.Instance.Logger = new ETUniWebViewLogger();
			UniWebViewLogger.Instance.LogLevel = UniWebViewLogger.Level.Critical;

			Application.logMessageReceived += this.LogCallback;

			new GameObject("NetMsgDispatcher").AddComponent<NetMsgDispatcher>();

			//3D -> UGUI event listening
			GameObject go = new GameObject("UIGlobalEventListener");
			go.AddComponent<UGUIGlobalEventListener>();

            try
            {
                // This is set before anything is awaited, so continuations resume on
                // OneThreadSynchronizationContext. Update pumps that context, which puts them back
                // on the main thread.
                SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
                Game.EventSystem.Add(DLLType.Model, typeof(Init).Assembly);
                Game.Scene.AddComponent<NetOuterComponent>();
                Game.Scene.AddComponent<UIComponent>();

                // Added only when absent, so an earlier ResourcesComponent is kept.
                if (Game.Scene.GetComponent<ResourcesComponent>() == null)
                {
                    Game.Scene.AddComponent<ResourcesComponent>();
                }
                HelperPlatform.HideSplash();
                // With no network the flow stops here; OnConnectClick retries the download when the user
                // presses the connect button, and the other button quits.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    string tipsTxt = HelperConfig.Get("network_no_tip");
                    string btnTxt = HelperConfig.Get("btn_connnect");
                    DialogMgr.ShowConfirmViewTwoBtn(tipsTxt, OnConnectClick, HelperPlatform.ApplicationQuit, "", "", btnTxt, false, false);
                    return;
                }

                // A cached location requests the settings config with that location. Failing that,
                // a raw location response requests it with an empty argument and true. In both
                // cases NeedReqSettingConfig is cleared; with neither cache the flag is left
                // unchanged.
                string locationRsp = HelperPlatform.GetLocationRespCache();
                string locationSucCache = HelperPlatform.GetLocationCache();
                if (!string.IsNullOrEmpty(locationSucCache))
                {
					Log.Info("locaSuccess = " + locationSucCache);
                    UserInfo.SDKLocationJsonStr = locationSucCache;
                    CommonManager.GetSettingConfig();
                    PlatformHandle.NeedReqSettingConfig = false;
                }
                else if (!string.IsNullOrEmpty(locationRsp))
                {
					Log.Info("locaSDKResp = " + locationRsp);
                    CommonManager.GetSettingConfig("", true);
                    PlatformHandle.NeedReqSettingConfig = false;
                }

                DownloadResAndInit();
            }
            catch (Exception e)
            {
                Log.Exp("Init exp:", e);
                Debug.Log("Init Start finish but exp: " + e.ToString());
            }
        }

		[NoToLua]
		public async void DownloadCodeAndInit()
		{
			try
			{
				bool result = await BundleHelper.DownloadCodeBundleAsync();
				if (!result)
				{
					return;
				}

				if (Game.Scene.GetComponent<MessageDispatherComponent>() == null)
				{
					Game.Scene.AddComponent<MessageDispatherComponent>();
				}
				if (Game.Scene.GetComponent<DispatherLuaMessageComponent>() == null)
				{
					Game.Scene.AddComponent<DispatherLuaMessageComponent>();
				}

				LoadLua();
			}
			catch (Exception e)
			{
				Log.Exp("DownloadCodeAndInit exp:",e);
				Game.EventSystem.Run("ShowConfirmView", "CodeInitExp");
			}
		}

		[NoToLua]
		public void HideCompressProgress()
		{
			compressObj.SetActive(false);
		}
		[NoToLua]
		public void ShowCompressProgress()
		{
			compressObj.SetActive(true);
            compressObj.transform.Find("Progress").gameObject.SetActive(true);
        }

		[NoToLua]
		public void ShowCheckTip()
		{
			if (mCheckTip) mCheckTip.SetActive(true);
		}

		[NoToLua]
		public void HideCheckTip()
		{
			if (mCheckTip) mCheckTip.SetActive(false);
		}

		[NoToLua]
		public void SetCheckTipContent(string content)
		{
			if (mCheckTipContent) mCheckTipContent.text = content;
		}

		[NoToLua]
		public async void DownloadResAndInit()
		{
			// True when the version recorded with the local resources is below the installed app's
			// version code, for example 10 against 11.
			bool resOverdue = Singleton<VersionManager>.Instance.LocalVersionInfo.AppVersion < HelperPlatform.GetVersionCode();
			// Evaluated on every call because it writes its marker key. It returns true only on
			// the first call after the key is absent.
			bool firstEnter = FirstEnterApp();
           
            if (firstEnter || resOverdue)
			{
                try
                {
                    Singleton<TalkingDataManager>.Instance.OnCommonCustomEvent("start_download_streamingAsset_zip");
                    Singleton<BRDataManager>.Instance.OnCommonCustomEvent("start_download_streamingAsset_zip");
                    // A false result ends the flow silently; an exception shows a confirm dialog.
                    bool result = await BundleHelper.DownloadStreamAssetBundle();
                    if (!result)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    Log.Exp("DownloadResAndInit exp:", e);
                    Game.EventSystem.Run("ShowConfirmView2", "DownloadResAndInitExp", "下载资源失败");
                }
            }
			else
			{
				DownLoadAssetbundle();
				return;
			}
		}

		[NoToLua]
		public async void DownLoadAssetbundle()
		{
			try
			{
				Singleton<TalkingDataManager>.Instance.OnCommonCustomEvent("start_download_version_info");
				Singleton<BRDataManager>.Instance.OnCommonCustomEvent("start_download_version_info");
                // Only a true result goes on to LoadConfig. An exception shows the same dialog as
                // DownloadResAndInit and stops.
                bool result = await BundleHelper.DownloadBundle();
				if (!result)
				{
					return;
				}
			}
			catch (Exception e)
			{
				Log.Exp("DownloadResAndInit exp:", e);
				Game.EventSystem.Run("ShowConfirmView2", "DownloadResAndInitExp", "下载资源失败");
				return;
			}


			LoadConfig();
		}
        [NoToLua]
        static bool FirstEnterApp()
		{
			if(PlayerPrefs.HasKey("FullSpeed"))
			{
				return false;
			}
			else
			{
				PlayerPrefs.SetInt("FullSpeed",1);
				return true;
			}
		}
		[NoToLua]
		public void LoadConfig()
		{
			// The dispatcher components are added only when absent, so DownloadCodeAndInit,
			// LoadConfig and DownloadSuccess can each run without adding duplicates.
			if (Game.Scene.GetComponent<MessageDispatherComponent>() == null)
			{
				Game.Scene.AddComponent<MessageDispatherComponent>();
			}
			if (Game.Scene.GetComponent<DispatherLuaMessageComponent>() == null)
			{
				Game.Scene.AddComponent<DispatherLuaMessageComponent>();
			}
			Singleton<VersionManager>.Instance.RefreshShowVersion();

			LoadLua();
		}

		[NoToLua]
		public void DownloadSuccess()
		{
			if (Game.Scene.GetComponent<MessageDispatherComponent>() == null)
			{
				Game.Scene.AddComponent<MessageDispatherComponent>();
			}
			if (Game.Scene.GetComponent<DispatherLuaMessageComponent>() == null)
			{
				Game.Scene.AddComponent<DispatherLuaMessageComponent>();
			}
			Singleton<VersionManager>.Instance.RefreshShowVersion();

			LoadLua();
		}

		private void LoadLua()
		{
			// Guarded by the LuaManager instance being null, so the controller objects are created
			// only once. An existing Boot object in the scene is reused as their parent.
			if (Lunity.LuaManager.Instance == null)
			{
				Log.Info("Init|LoadLua start");
				GameObject Boot = GameObject.Find("Boot");
				if (Boot == null)
				{
					Boot = new GameObject("Boot");
					Boot.AddComponent<DontDestoryMe>();
				}

				GameObject GameController = new GameObject("GameController");
				GameController.transform.SetParent(Boot.transform);
				GameController.AddComponent<Lunity.GameController>();

				GameObject AssetBundleManager = new GameObject("AssetBundleManager");
				AssetBundleManager.transform.SetParent(Boot.transform);
				AssetBundleManager.AddComponent<AssetBundleManager>();

				GameObject LuaManager = new GameObject("LuaManager");
				LuaManager.transform.SetParent(Boot.transform);
				LuaManager.AddComponent<Lunity.LuaManager>();

                Singleton<TalkingDataManager>.Instance.OnCommonCustomEvent("start_load_lua");
                Singleton<BRDataManager>.Instance.OnCommonCustomEvent("start_load_lua");

                Log.Info("Init|LoadLua finish");
			}
		}

		/// <summary>
		/// Forwards only Error, Assert and Exception messages; other log types are ignored.
		/// Exceptions also include the stack trace.
		/// </summary>
		private void LogCallback(string condition, string stackTrace, LogType type)
		{
			switch (type)
			{
				case LogType.Error:
				case LogType.Assert:
				{
					Log.UnityError($"UNITY::{type} {condition}");
					break;
				}
				case LogType.Exception:
				{
					Log.UnityError($"UNITY::{type} {condition},{Environment.NewLine}{stackTrace}");
					break;
				}
			}
		}
		
		private GameObject mCheckTip;
		private Text mCheckTipContent;
		private GameObject compressObj;

		/// <summary>
		/// AsyncModel callbacks run first each frame, then awaited continuations, then the event
		/// system.
		/// </summary>
		private void Update()
		{
			Singleton<AsyncModel>.Instance.RunCallBackOnMainThread();
			OneThreadSynchronizationContext.Instance.Update();
			Game.EventSystem.Update();
		}

		private void LateUpdate()
		{
			Game.EventSystem.LateUpdate();
		}

		public System.Action<bool> OnAppPause = null;
		void OnApplicationPause(bool pauseStatus)
		{
            // Runs on both pause and resume, and clears the GameController's message list either
            // way.
            ETModel.Third.TimerHeap.OnApplicationPause(pauseStatus);
			OnAppPause?.Invoke(pauseStatus);

			if (Lunity.GameController.Instance != null)
			{
				Lunity.GameController.Instance.ClearMessageList();
			}
		}

		void OnApplicationQuit()
		{
			Log.Error("Init| OnApplicationQuit");
			IsPlaying = false;
            CancelInvoke();
			
			// The game session is disposed before Game.Close tears down the scene.
			if (Game.Scene.GetComponent<NetOuterComponent>().GameSession != null)
			{
				Game.Scene.GetComponent<NetOuterComponent>().GameSession.Dispose();
			}

			Game.Close();

            Singleton<TalkingDataManager>.Instance.OnCustomEvent("application_quit", new Dictionary<string, object>());
            Singleton<BRDataManager>.Instance.OnCommonCustomEvent("application_quit");
			SocketManager.Instance.Close();
        }

        void OnDestroy()
        {
			IsPlaying = false;
			CancelInvoke();
			// OnApplicationQuit has already run its own cleanup, so the socket close and
			// CancelInvoke can run twice on exit.
			SocketManager.Instance.Close();
			Singleton<TalkingDataManager>.Instance.OnCustomEvent("application_destroy", new Dictionary<string, object>());
            Singleton<TalkingDataManager>.Instance.OnDestroy();
			Init.Instance = null;
		}

		[ContextMenu("webimage")]
		void webimage()
		{
			HelperWebImage.Set(gameObject, "http://images.example/avatar/132");
		}
		[ContextMenu("toast")]
		void toast()
		{
			ToastMgr.Show("服务器发生异常(错误码： 103003_10061）", 0.2f, 2);
		}

		[ContextMenu("OtherLogin")]
		void OtherLogin()
		{
			Log.Info(UnityEngine.Resources.Load<GameObject>("Prefabs/Test").GetComponent<ImageAtlas>().Get("daily_1").GetType().ToString());
		}

		[NoToLua]
		public static String UnicodeToString(string unicode)
		{
			string outStr = "";
			string[] strlist = unicode.Split('u');
			for (int i = 1; i < strlist.Length; i++)
			{
				//将unicode字符转为10进制整数，然后转为char中文字符  
				outStr += (char)int.Parse(strlist[i], System.Globalization.NumberStyles.HexNumber);
			}

			return outStr;

		}
		
		void OnDecompressProgress(long cur, long total, string info)
		{
			// May be called off the main thread, so the UI work is queued for the next AsyncModel
			// drain.
			Singleton<AsyncModel>.Instance.SubmitTaskToMainThread(() =>
			{
				// Example: 30 of 120 gives 0.25 and shows "25%". CeilToInt rounds up, so 0.251
				// shows "26%".
				float per = (float)cur / (float)total;
				compressObj.transform.Find("Progress").GetComponent<Slider>().value = per;

				compressObj.transform.Find("Download/Text_down")
					.GetComponent<Text>().text = "正在解压资源(解压过程中请不要关闭手机)...";
				compressObj.transform.Find("Download/Text_progress").GetComponent<Text>().text =
					string.Format("{0}%", Mathf.CeilToInt(per * 100));
			});
		}

		void OnConnectClick()
		{
			// While still offline the click does nothing and the dialog stays open.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				DialogMgr.HideConfirmPanel();
				DownloadResAndInit();
			}
		}
	}
}
