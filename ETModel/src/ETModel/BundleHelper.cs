/*
 * Runs the update checks that gate entry into the game: a network check, a version fetch cached in
 * VersionManager, an app-update decision, and then downloads of resource bundles, StreamingAssets
 * bundles or code bundles through scene components. The entry points share one
 * BundleDownloaderComponent on Game.Scene, which is created on first use and then reused, and
 * DownloadResBundle expects it to be there already. Failures come back as a false result along
 * with events fired on Game.EventSystem, which handlers elsewhere turn into dialogs. When
 * Define.IsAsync is false, most of the download entry points return true without downloading
 * anything.
 */
using System;
using System.Threading.Tasks;
using System.IO;

using Eldeto.Util;
using Eldeto;
using ETModel;
using BuryingPoint;

namespace ETModel
{
    public static class BundleHelper
    {
        /// <summary>
        /// 强更版持续游戏，并在返回游戏后提醒下载
        /// </summary>
        public static bool ContinueGameWhileAppFullForceUpdate = false;

        //热更流程
        public static async Task<bool> DownloadBundle()
        {
            // The network check comes first and runs even when Define.IsAsync is false; if it
            // fails, the caller gets false and no component is created.
            if (!CommonManager.CheckNetWork(211001))
            {
                return false;
            }

            // With Define.IsAsync false, the version and bundle steps are skipped and the flow
            // reports success.
            if (Define.IsAsync)
            {
                try
                {
                    // The component is reused if one is already on the scene. DownloadResBundle
                    // below looks it up without creating it, so this line must run before that
                    // call.
                    BundleDownloaderComponent cmp = Game.Scene.GetComponent<BundleDownloaderComponent>() ?? Game.Scene.AddComponent<BundleDownloaderComponent>();

                    #region VersionInfo
                    // Version info is requested only while either cached value is missing. Once
                    // both are stored in VersionManager, later calls skip the request and reuse
                    // them.
                    if (VersionManager.Instance.RemoteVersionInfo == null || VersionManager.Instance.LocalVersionInfo == null)
                    {
                        WebRequestResponse webRequestResponse = await cmp.DownloadAppVersionAsync();

                        if (!webRequestResponse.success)
                        {
                            // The failed response goes to CommonManager with 210000, and nothing
                            // is written to VersionManager.
                            CommonManager.HttpDownloadError(webRequestResponse, 210000);
                            return false;
                        }
                        else
                        {
                            VersionManager.Instance.RemoteVersionInfo = cmp.remoteVersionInfo;
                            VersionManager.Instance.LocalVersionInfo = cmp.localVersionInfo;
                        }
                    }
                    #endregion
                    //1.判断整包是否有强更
                    HotFixMode mode = VersionManager.Instance.GetHotFixMode();

                    // A forced app update always stops the flow here, whatever
                    // ContinueGameWhileAppFullForceUpdate holds.
                    if (mode == HotFixMode.HasFullApp_ForceUpdate)
                    {
                        Game.EventSystem.Run("AppFullForceUpdate");
                        Game.EventSystem.Run("ShowConfirmView", "AppFullForceUpdate");
                        return false;
                    }
                    else if (mode == HotFixMode.HasFullApp_AlternativeUpdate) //如果是可选更新,且没有忽略可选更新的检查项
                    {
                        // When the flag is true, the optional-update prompt is skipped and control
                        // falls through to the resource download.
                        if (!ContinueGameWhileAppFullForceUpdate) //如果是强更忽略状态，就不弹窗
                        {
                            Game.EventSystem.Run("AppFullAlterUpdate");
                            Game.EventSystem.Run("ShowConfirmView", "AppFullAlterUpdate");
                            return false;
                        }
                    }

                    // A false result here can also mean a download still waiting on the
                    // mobile-data prompt in DownloadResBundle, not only a failure.
                    bool ret = await DownloadResBundle();
                    
                    // The resource configs are copied from the component whether or not the
                    // download succeeded.
                    VersionManager.Instance.RemoteCommonResConfig = cmp.resConfig;
                    VersionManager.Instance.RemoteGameResConfig = cmp.gameResConfig;
                    
                    return ret;
                    
                }
                catch (Exception exception)
                {
                    // Any exception from the version fetch or the download ends the flow with
                    // false after the exception event and dialog are raised.
                    Log.Exp("DownloadBundle exp:", exception);
                    Game.EventSystem.Run("DownloadBundleFlowExp");
                    Game.EventSystem.Run("ShowConfirmViewExp", "DownloadBundleFlowExp", exception);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or observe its result. Unlike
        /// DownloadBundle, it does no network or version checks. DownloadResBundle catches its own
        /// exceptions and shows its own dialogs; this try covers only LoadConfig.
        /// </summary>
        public static async void DownLoadAssetBundle()
        {
            BundleDownloaderComponent cmp = Game.Scene.GetComponent<BundleDownloaderComponent>() ?? Game.Scene.AddComponent<BundleDownloaderComponent>();
            // DownloadResBundle returns false when the component is missing, a request fails, or
            // the mobile-data prompt is shown.
            bool ret = await DownloadResBundle();
            VersionManager.Instance.RemoteCommonResConfig = cmp.resConfig;
            VersionManager.Instance.RemoteGameResConfig = cmp.gameResConfig;
            try
            {
                // LoadConfig runs only after a download that reported success.
                if (ret)
                {
                    Init.Instance.LoadConfig();
                }
            }
            catch (Exception exception)
            {
                Log.Exp("DownloadBundle exp:", exception);
                Game.EventSystem.Run("DownloadBundleFlowExp");
                Game.EventSystem.Run("ShowConfirmViewExp", "DownloadBundleFlowExp", exception);
            }
        }
        //下载StreamingAsset的Bundle
        public static async Task<bool> DownloadStreamAssetBundle()
        {
            // Same gate as DownloadBundle, but the final step copies StreamingAssets bundles
            // instead of downloading resource bundles, and VersionManager's resource configs are
            // left unchanged.
            if (!CommonManager.CheckNetWork(211001))
            {
                return false;
            }

            if (Define.IsAsync)
            {
                try
                {
                    BundleDownloaderComponent cmp = Game.Scene.GetComponent<BundleDownloaderComponent>() ?? Game.Scene.AddComponent<BundleDownloaderComponent>();

                    #region VersionInfo
                    if (VersionManager.Instance.RemoteVersionInfo == null || VersionManager.Instance.LocalVersionInfo == null)
                    {
                        WebRequestResponse webRequestResponse = await cmp.DownloadAppVersionAsync();

                        if (!webRequestResponse.success)
                        {
                            CommonManager.HttpDownloadError(webRequestResponse, 210000);
                            return false;
                        }
                        else
                        {
                            VersionManager.Instance.RemoteVersionInfo = cmp.remoteVersionInfo;
                            VersionManager.Instance.LocalVersionInfo = cmp.localVersionInfo;
                        }
                    }
                    #endregion
                    //1.判断整包是否有强更
                    HotFixMode mode = VersionManager.Instance.GetHotFixMode();

                    if (mode == HotFixMode.HasFullApp_ForceUpdate)
                    {
                        Game.EventSystem.Run("AppFullForceUpdate");
                        Game.EventSystem.Run("ShowConfirmView", "AppFullForceUpdate");
                        return false;
                    }
                    else if (mode == HotFixMode.HasFullApp_AlternativeUpdate) //如果是可选更新,且没有忽略可选更新的检查项
                    {
                        if (!ContinueGameWhileAppFullForceUpdate) //如果是强更忽略状态，就不弹窗
                        {
                            Game.EventSystem.Run("AppFullAlterUpdate");
                            Game.EventSystem.Run("ShowConfirmView", "AppFullAlterUpdate");
                            return false;
                        }
                    }

                    // A false result fires the stream-asset exception events.
                    // DownloadStreamAssetBundleToPerFolder may already have started Init's
                    // fallback download before returning.
                    bool ret = await DownloadStreamAssetBundleToPerFolder();
                    if (!ret)
                    {
                        Game.EventSystem.Run("DownloadStreamAssetBundleExp");
                        Game.EventSystem.Run("ShowConfirmViewExp", "DownloadStreamAssetBundleExp");
                        return false;
                    }
                }
                catch (Exception exception)
                {
                    Log.Exp("DownloadBundle exp:", exception);
                    Game.EventSystem.Run("DownloadStreamAssetBundleExp");
                    Game.EventSystem.Run("ShowConfirmViewExp", "DownloadStreamAssetBundleExp", exception);
                    return false;
                }

                // Reached only when the copy step returned true.
                return true;
            }

            return true;
        }

        //把StreamAssets资源拷贝到永久性目录
        public static async Task<bool> CopyDir(string fromDir, string toDir)
        {
            // Copies a directory tree recursively and overwrites files that already exist. For
            // example, fromDir/a.bundle and fromDir/sub/b.bundle end up as toDir/a.bundle and
            // toDir/sub/b.bundle.
            Log.Error("把StreamAsset资源拷贝到永久性目录下 002");
            // A missing source directory is the only case that returns false.
            if (!Directory.Exists(fromDir))
            {
                Log.Error("把StreamAsset资源拷贝到永久性目录下 003");
                return false;
            }
            if (!Directory.Exists(toDir))
            {
                Log.Error("把StreamAsset资源拷贝到永久性目录下 004");
                // Creating the target here lets each recursive call start with a directory that
                // exists.
                Directory.CreateDirectory(toDir);
            }

            Log.Error("把StreamAsset资源拷贝到永久性目录下 005");
            string[] files = Directory.GetFiles(fromDir);
            foreach (string formFileName in files)
            {
                string fileName = Path.GetFileName(formFileName);
                string toFileName = Path.Combine(toDir, fileName);
                Log.Info("copy StreamAsset to persistentDataPath fileName: " + fileName + " toFileName:" + toFileName);
                // The third argument true lets File.Copy replace a file of the same name in the
                // target.
                File.Copy(formFileName, toFileName, true);
            }

            Log.Error("把StreamAsset资源拷贝到永久性目录下 006");
            //拷贝子目录文件
            string[] fromDirs = Directory.GetDirectories(fromDir);
            foreach (string fromDirName in fromDirs)
            {
                string dirName = Path.GetFileName(fromDirName);
                string toDirName = Path.Combine(toDir, dirName);
                // The result of each subdirectory copy is discarded, so the top-level call returns
                // true once its own files are copied.
                await CopyDir(fromDirName, toDirName);
            }

            Log.Error("把StreamAsset资源拷贝到永久性目录下 007");
            return true;
        }

        /// <summary>
        /// Fetches the resource version list and downloads the bundles through the shared
        /// component, adding a mobile-data size prompt on the xiaomi channel.
        /// </summary>
        private static async Task<bool> DownloadResBundle()
        {
            if (Define.IsAsync)
            {
                try
                {
                    // The component is looked up but not created. A missing component throws, and
                    // the catch below turns that into false plus the exception dialog.
                    BundleDownloaderComponent downloadCmp = Game.Scene.GetComponent<BundleDownloaderComponent>();
                    if (downloadCmp == null)
                    {
                        throw new Exception("BundleDownloaderComponent is null");
                    }

                    // A retry reuses the component: the last run's queue is dropped first.
                    downloadCmp.ClearRBundle();
                    // This request fills the component's download queue, which GetTotalSize and
                    // DownloadAsync use afterwards.
                    WebRequestResponse ret = await downloadCmp.StartResVersionAsync();
                    if (!ret.success)
                    {
                        // The failed response goes to CommonManager with 210005.
                        CommonManager.HttpDownloadError(ret, 210005);
                        return false;
                    }
                    else
                    {
                        //WIFI下下载 不限额大小
                        //移动网络 大于xx才提示
                        if (ChannelSortUtil.Channel == EM_Channel.xiaomi)
                        {
                            // The total size of the queued download is compared against a
                            // configured limit, and only when the device is not on WIFI.
                            long totalSize = downloadCmp.GetTotalSize();
                            Log.Info(totalSize.ToString());
                            EM_NetType type = HelperPlatform.getNetWork();
                            // The limit comes from the InfoConfig entry
                            // hotfix_download_flow_limit.
                            long num = HelperConfig.Load("InfoConfig").GetLong("hotfix_download_flow_limit");
                            Log.Info("  net =" + type + "  num=" + num + " totalSize=" + totalSize);
                            // For example, with a limit of 10000000 and a total of 25000000 on
                            // mobile data, the prompt is shown; on WIFI, or with a total of
                            // 8000000, the download starts at once.
                            if (type != EM_NetType.WIFI && totalSize > num)
                            {
                                // Confirming runs the download later and calls
                                // Init.Instance.DownloadSuccess if it succeeds. Declining quits
                                // the application.
                                DialogMgr.ShowConfirmViewTwoBtn(HelperConfig.Get("hotfix_download_tip_wlan"), async () =>
                                {
                                    var success = await Download(downloadCmp);
                                    if (success)
                                    {
                                        Init.Instance.DownloadSuccess(); 
                                    }
                                }, () =>
                                {
                                    HelperPlatform.ApplicationQuit();
                                });
                                // Returns false at once while the dialog is still open. The
                                // confirmed path reports success through
                                // Init.Instance.DownloadSuccess, not through this return value.
                                return false;
                            }
                            else
                            {
                                return await Download(downloadCmp);
                            }
                        }
                        else
                        {
                            return await Download(downloadCmp);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Log.Exp("DownloadResBundle exp:", e);
                    Game.EventSystem.Run("DownloadResBundleExp");
                    Game.EventSystem.Run("ShowConfirmViewExp", "DownloadResBundleExp", e);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Runs the queued bundle download between the DownloadingBegin and DownloadingFinish
        /// events, then registers the freshly loaded manifests with ResourcesComponent.
        /// </summary>
        private static async Task<bool> Download(BundleDownloaderComponent downloadCmp)
        {
            Log.Debug("start run LoadingBegin");
            // 显示下载界面
            
            Game.EventSystem.Run("DownloadingBegin");
            // The queue filled by StartResVersionAsync must be in place before this call.
            bool success = await downloadCmp.DownloadAsync();
            
            // The finish notification and event fire on failure too, so the downloading view is
            // closed either way.
            NotifyManager.Notify("Com_DownloadingFinish");
            Log.Debug("start run LoadingFinish");
            
            Game.EventSystem.Run("DownloadingFinish");
            // 下载失败
            if (!success)
            {
                // On failure no manifests are registered.
                return false;
            }

            // 这里主要是为了解决熟更新资源的问题
           
            ResourcesComponent resourcesComponent = Game.Scene.GetComponent<ResourcesComponent>();
            
            

            //加载公共包
            if (downloadCmp.remoteVersionInfo.ResConfig!=null)
            {
                // The common manifest is registered only when the remote version info includes a
                // ResConfig.
                string bundleNameNoPath = "common";
                // GetAsset takes the bundle name first and the asset name second, the reverse of
                // the GetGameAsset call below.
                var commonAssetBundleManifest = (UnityEngine.AssetBundleManifest) resourcesComponent.GetAsset(bundleNameNoPath, "AssetBundleManifest");
                if (commonAssetBundleManifest != null)
                {
                    // These lists are static, and this method only appends to them.
                    ResourcesComponent.AssetBundleManifestObjectList.Add(commonAssetBundleManifest);
                    Log.Info("AssetBundleManifestObjectList add: " + bundleNameNoPath);
                }
            }
            string gameBundleNameNoPath = "game";
            // The game manifest is looked up whether or not ResConfig exists; a null result is
            // skipped.
            var gameAssetBundleManifest = (UnityEngine.AssetBundleManifest) resourcesComponent.GetGameAsset("AssetBundleManifest", gameBundleNameNoPath);
            if (gameAssetBundleManifest != null)
            {
                ResourcesComponent.GameAssetBundleManifestObjectList.Add(gameAssetBundleManifest);
                Log.Info("AssetBundleManifestObjectList add: " + gameBundleNameNoPath);
            }
            return true;
        }

        /// <summary>
        /// Follows the same steps as Download, but the transfer goes through
        /// DownloadStreamAssetAsync.
        /// </summary>
        private static async Task<bool> DownloadStreamAsset(BundleDownloaderComponent downloadCmp)
        {
            Log.Debug("start run LoadingStreamAssetBegin");
            // 显示下载界面
            
            Game.EventSystem.Run("DownloadingBegin");
            bool success = await downloadCmp.DownloadStreamAssetAsync();
            
            NotifyManager.Notify("Com_DownloadingFinish");
            Log.Debug("start run LoadingStreamAssetFinish");
            // 关闭下载界面
            Game.EventSystem.Run("DownloadingFinish");
            // 下载失败
            if (!success)
            {
                return false;
            }

            // 这里主要是为了解决熟更新资源的问题
           
            ResourcesComponent resourcesComponent = Game.Scene.GetComponent<ResourcesComponent>();
            
            

            //加载公共包
            if (downloadCmp.remoteVersionInfo.ResConfig!=null)
            {
                string bundleNameNoPath = "common";
                var commonAssetBundleManifest = (UnityEngine.AssetBundleManifest) resourcesComponent.GetAsset(bundleNameNoPath, "AssetBundleManifest");
                if (commonAssetBundleManifest != null)
                {
                    ResourcesComponent.AssetBundleManifestObjectList.Add(commonAssetBundleManifest);
                    Log.Info("AssetBundleManifestObjectList add: " + bundleNameNoPath);
                }
            }
            string gameBundleNameNoPath = "game";
            var gameAssetBundleManifest = (UnityEngine.AssetBundleManifest) resourcesComponent.GetGameAsset("AssetBundleManifest", gameBundleNameNoPath);
            if (gameAssetBundleManifest != null)
            {
                ResourcesComponent.GameAssetBundleManifestObjectList.Add(gameAssetBundleManifest);
                Log.Info("AssetBundleManifestObjectList add: " + gameBundleNameNoPath);
            }
            return true;
        }
        
        /// <summary>
        /// Returns the MD5 of dir/bundleName, or an empty string with an error log when that file
        /// does not exist.
        /// </summary>
        public static string GetBundleMD5(string dir, string bundleName)
        {
            string path = Path.Combine(dir, bundleName);
            if (File.Exists(path))
            {
                return UtilMD5.FileMD5(path);
            }
            Log.Error("GetBundleMD5 fail: exist = false, bundleName = " + bundleName + ", path = " + path);
            return "";
        }

        /// <summary>
        /// Looks only under PathHelper.AppHotfixCommonResPath and returns an empty string, with no
        /// log, when the file is missing.
        /// </summary>
        public static string GetBundleMD5(ResConfig streamingVersionConfig, string bundleName)
        {
            string path = Path.Combine(PathHelper.AppHotfixCommonResPath, bundleName);
            if (File.Exists(path))
            {
                return UtilMD5.FileMD5(path); 
            }
            else
            {
                return "";
            }
        }

        //下载StreamingAsset的Bundle
        public static async Task<bool> DownloadStreamAssetBundleToPerFolder()
        {
            try
            {
                // Unlike DownloadResBundle, this method creates the component if none exists, so
                // it can be called first.
                BundleDownloaderComponent downloadCmp = Game.Scene.GetComponent<BundleDownloaderComponent>() ?? Game.Scene.AddComponent<BundleDownloaderComponent>();
                if (downloadCmp == null)
                {
                    throw new Exception("BundleDownloaderComponent is null");
                }

                // Only the version request runs here. Its success alone decides the result.
                var ret = await downloadCmp.StartStreamAssetVersionAsync();
                if (!ret.success)
                {
                    // On failure, Init.Instance.DownLoadAssetbundle is started before returning
                    // false. The caller DownloadStreamAssetBundle then raises its own exception
                    // events too.
                    Init.Instance.DownLoadAssetbundle();
                    return false;
                }
            }
            catch (System.Exception e)
            {
                // Exceptions raise the DownloadResBundleExp events, not the stream-asset ones.
                Log.Exp("DownloadResBundle exp:", e);
                Game.EventSystem.Run("DownloadResBundleExp");
                Game.EventSystem.Run("ShowConfirmViewExp", "DownloadResBundleExp", e);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Checks the code version and downloads code bundles when needed. A fresh
        /// CodeDownloaderComponent is used for each call and disposed before returning.
        /// </summary>
        public static async Task<bool> DownloadCodeBundleAsync()
        {
            if(Define.IsAsync)
            {
                try
                {
                    // Reuses a component still on the scene or adds one.
                    CodeDownloaderComponent codeDownloaderComponent = Game.Scene.GetComponent<CodeDownloaderComponent>() ?? Game.Scene.AddComponent<CodeDownloaderComponent>();
                    WebRequestResponse response = await codeDownloaderComponent.DownloadCodeJsonAsync();
                    // A failed version-JSON request takes the download path just as a needed
                    // update does.
                    if (!response.success || codeDownloaderComponent.CheckNeedDownloadCode())
                    {
                        Game.EventSystem.Run("DownloadingBegin");
                        WebRequestResponse downloadCodeResponse = await codeDownloaderComponent.DownloadAsync();
                        // Disposing in both branches lets the next call start with a fresh
                        // component.
                        codeDownloaderComponent.Dispose();
                        Game.EventSystem.Run("DownloadingFinish");
                        Log.Error("needDownload DownloadCodeBundleAsync finish dispose");
                        // The result is the success of the code download itself.
                        return downloadCodeResponse.success;
                    }
                    else
                    {
                        codeDownloaderComponent.Dispose();
                        Log.Error("DownloadCodeJsonAsync finish dispose");
                        return true;
                    }
                }
                catch (Exception exception)
                {
                    Log.Exp("CodeBundleDownloadExp exp:", exception);
                    Game.EventSystem.Run("CodeBundleDownloadExp");
                    // This failure uses ShowConfirmView without the exception, unlike the other
                    // flows.
                    Game.EventSystem.Run("ShowConfirmView", "CodeBundleDownloadExp");
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
    }
}
