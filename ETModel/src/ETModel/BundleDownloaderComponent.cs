using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Eldeto;
using Eldeto.Util;
namespace ETModel
{
    public class BundleDownloaderComponent : Component
    {
        public VersionInfo remoteVersionInfo;

        public VersionInfo localVersionInfo;

        public ResConfig resConfig;

        public ResConfig gameResConfig;

        private FileVersionInfo codeFileInfo;

        private FileVersionInfo gameFileInfo;

        private Queue<FileVersionInfo> bundles;

        private long TotalSize;

        public HashSet<string> downloadedBundles;

        public Dictionary<string, long> bundleSize;

        public FileVersionInfo DownloadingBundleInfo;

        public UnityWebRequestAsync webRequest;


        public void Awake()
        {
            this.bundles = new Queue<FileVersionInfo>();
            bundleSize = new Dictionary<string, long>();
            this.downloadedBundles = new HashSet<string>();
            this.DownloadingBundleInfo = null;
        }

        public async Task<WebRequestResponse> DownloadAppVersionAsync()
        {
            string url = "";
            UnityWebRequestAsync webRequestAsync = null;
            WebRequestResponse result = new WebRequestResponse(true);
            try
            {
                using (webRequestAsync = ComponentFactory.Create<UnityWebRequestAsync>())
                {
                    url = PathHelper.AppConfigUrl(HelperPlatform.GetVersionCode(), "Version.json");
                    result = await webRequestAsync.DownloadAsync(url);
                    if (!result.success)
                    {
                        result.extendCode = 210000L;
                    }
                    else
                    {
                        this.remoteVersionInfo = HelperJson.ToObject<VersionInfo>(webRequestAsync.Request.downloadHandler.text);

                        string fullPath = Path.Combine(PathHelper.AppResPersistentPath, "Version.json");
                        this.localVersionInfo = VersionManager.Instance.LoadLocalVersionInfo(fullPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exp("DownloadAppVersionAsync (" + url + ") exp: ", ex);
                webRequestAsync?.Dispose();
                webRequestAsync = null;
                result.success = false;
                result.extendCode = 210000L;
            }
            return result;
        }

        public async Task<WebRequestResponse> StartResVersionAsync()
        {
            
            string downloadUrl = "";
            WebRequestResponse result = new WebRequestResponse(true);
            UnityWebRequestAsync webRequestAsyncCommon = null;
            try
            {
                using (webRequestAsyncCommon = ComponentFactory.Create<UnityWebRequestAsync>())
                {
                    downloadUrl = PathHelper.Platform_DownloadVersionPathWithSlash + "common/common.json";
                    result = await webRequestAsyncCommon.DownloadAsync(downloadUrl);
                    if (!result.success)
                    {
                        result.extendCode = 210003L;
                        return result;
                    }
                    //说明服务器上有common目录,把服务器下的ResConfig.json下共享资源替换掉
                    ResConfig res = HelperJson.ToObject<ResConfig>(webRequestAsyncCommon.Request.downloadHandler.text);
                    foreach (FileVersionInfo info in res.FileInfoDict.Values)
                    {
                        info.IsZip = false;
                        info.CanIgnore = true;
                        string url = PathHelper.SubLobbyResUrl(res.Url, res.Id, info.File, "common");
                        info.Url = url;
                        info.ToPath = PathHelper.AppHotfixCommonResPath;
                    }
                    this.resConfig = res;
                }
            }
            catch (Exception ex)
            {
                Log.Exp("CommonConfig download (" + downloadUrl + ") exp: ", ex);
                webRequestAsyncCommon?.Dispose();
                webRequestAsyncCommon = null;
                result.success = false;
                result.extendCode = 210003L;
                return result;
            }
            //下载代码包的配置文件
            try
            {
                using (webRequestAsyncCommon = ComponentFactory.Create<UnityWebRequestAsync>())
                {
                    downloadUrl = PathHelper.Platform_DownloadVersionPathWithSlash + "code/code.json";
                    result = await webRequestAsyncCommon.DownloadAsync(downloadUrl);
                    if (!result.success)
                    {
                        result.extendCode = 210001L;
                        return result;
                    } 
                    VersionManager.Instance.CodeJson = webRequestAsyncCommon.Request.downloadHandler.text;
                    Log.Info(VersionManager.Instance.CodeJson);
                    FileVersionInfo remoteCodeFileInfo = HelperJson.ToObject<FileVersionInfo>(VersionManager.Instance.CodeJson);
                    this.codeFileInfo = new FileVersionInfo
                    {
                        File = remoteCodeFileInfo.File,
                        IsZip = false,
                        MD5 = remoteCodeFileInfo.MD5,
                        Size = remoteCodeFileInfo.Size,
                        CanIgnore = false,
                        Url = PathHelper.Platform_DownloadVersionPathWithSlash + "code/" + remoteCodeFileInfo.File,
                        ToPath = PathHelper.AppResPersistentPath
                    };
                }

            }
            catch (Exception ex)
            {
                Log.Exp("CodeConfig download (" + downloadUrl + ") exp:", ex);
                webRequestAsyncCommon?.Dispose();
                webRequestAsyncCommon = null;
                result.success = false;
                result.extendCode = 210001L;
                return result;
            }
            //下载子游戏的配置文件
            try
            {
                using (webRequestAsyncCommon = ComponentFactory.Create<UnityWebRequestAsync>())
                {
                    downloadUrl = PathHelper.Platform_DownloadVersionPathWithSlash + "game/game.json";
                    result = await webRequestAsyncCommon.DownloadAsync(downloadUrl);
                    if (!result.success)
                    {
                        result.extendCode = 210002L;
                        return result;
                    }

                    ResConfig curRes = HelperJson.ToObject<ResConfig>(webRequestAsyncCommon.Request.downloadHandler.text);
                    foreach (FileVersionInfo info in curRes.FileInfoDict.Values)
                    {
                        info.IsZip = false;
                        info.CanIgnore = true;
                        string url = PathHelper.GameResUrl(curRes.Url, info.File, "game");
                        info.Url = url;
                        info.ToPath = PathHelper.AppHotfixGameResPath;
                    }
                    this.gameResConfig = curRes;
                }

            }
            catch (Exception ex)
            {
                Log.Exp("GameConfig download (" + downloadUrl + ") exp:", ex);
                webRequestAsyncCommon?.Dispose();
                webRequestAsyncCommon = null;
                result.success = false;
                result.extendCode = 210002L;
                return result;
            }
            try
            {
                CheckResAB(PathHelper.AppHotfixCommonResPath, this.resConfig.FileInfoDict);
                CheckResAB(PathHelper.AppHotfixGameResPath, this.gameResConfig.FileInfoDict);
                this.CheckCodeAndGameAB();
            }
            catch (Exception ex)
            {
                Log.Exp("Add AssetBundle res queue exp: ", ex);
                result.success = false;
                result.extendCode = 210004L;
                result.code = result.extendCode;
                return result;
            }
            return result;
        }


        public async Task<WebRequestResponse> StartStreamAssetVersionAsync()
        {
            string downloadUrl = "";
            WebRequestResponse result = new WebRequestResponse(true);
            UnityWebRequestAsync webRequestAsyncCommon = null;
            Log.Error("开始下载zip包");
            try
            {
                using (webRequestAsyncCommon = ComponentFactory.Create<UnityWebRequestAsync>())
                {
                    downloadUrl = PathHelper.GetStreamingPath(null) + "Zip/game.zip";
                    result = await webRequestAsyncCommon.DownloadAsync(downloadUrl);
                    if (!result.success)
                    {
                        result.extendCode = 210012L;
                        return result;
                    }
                    byte[] dataArray = webRequestAsyncCommon.Request.downloadHandler.data;
                    string fullPath = System.IO.Path.Combine(PathHelper.AppResPersistentPath, "game.zip");
                    using (FileStream fileStream = new FileStream(fullPath, FileMode.Create))
                    {
                        fileStream.Write(dataArray, 0, dataArray.Length);
                    }
                    Log.Info("DownZIPTo "+ fullPath);
                    CompressZip(fullPath);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.Exp("GameZip download (" + downloadUrl + ") exp:", ex);
                webRequestAsyncCommon?.Dispose();
                webRequestAsyncCommon = null;
                result.success = false;
                result.extendCode = 210012L;
                return result;
            }
        }
        public static async Task<bool> CopyDir(string fromDir, string toDir)
        {
            Log.Error("把StreamAsset资源拷贝到永久性目录下 002");
            if (!Directory.Exists(fromDir))
            {
                Log.Error("把StreamAsset资源拷贝到永久性目录下 003");
                return false;
            }   
            if (!Directory.Exists(toDir))
            {
                Log.Error("把StreamAsset资源拷贝到永久性目录下 004");
                Directory.CreateDirectory(toDir);
            }
            Log.Error("把StreamAsset资源拷贝到永久性目录下 005");
            string[] files = Directory.GetFiles(fromDir);
            foreach (string fromFileName in files)
            {
                string fileName = Path.GetFileName(fromFileName);
                string toFileName = Path.Combine(toDir, fileName);
                Log.Info("copy StreamAsset to persistentDataPath fileName: "+ fileName +" toFileName:" + toFileName);
                File.Copy(fromFileName, toFileName, true);
            }
            Log.Error("把StreamAsset资源拷贝到永久性目录下 006");
            string[] dirs = Directory.GetDirectories(fromDir);
            foreach (string fromSubDir in dirs)
            {
                string subDir = Path.GetFileName(fromSubDir);
                string toSubDir = Path.Combine(toDir, subDir);
                await CopyDir(fromSubDir, toSubDir);
            }
            Log.Error("把StreamAsset资源拷贝到永久性目录下 007");
            return true;
        }
        #region 解压
        public void CompressZip(string path)
        {
            string outPath = PathHelper.AppHotfixGameResPath;
            Init.Instance.ShowCompressProgress();
            DateTime mStarttCompressDateTime = DateTime.Now;
            Singleton<AsyncModel>.Instance.RunAsyncWithCB(() =>
            {
                return HelperCompress.GZipDecompress(path, outPath, 1, Init.Instance.desAction);
            }, (bool postResult) =>
            {          
                if (postResult)
                {
                    //解压成功后删除zip压缩包
                    File.Delete(path);
                    Log.Error("解压成功");

                    var costTime = DateTime.Now - mStarttCompressDateTime;
                    var mCompressPassTime = costTime.TotalMilliseconds;
#if !UNITY_IOS
                    //解压时间
                    TalkingDataManager.Instance.OnCommonCustomEvent("start_compress_zip");
#endif
                    BRDataManager.Instance.AddCustomEvent("start_compress_zip", "cost", mCompressPassTime.ToString("f2"), "", "","","","","","","","","","","","","","");

                    Init.Instance.HideCompressProgress();
                    BundleHelper.DownLoadAssetBundle();
                }
                else
                {
                    Log.Error("解压zip包失败： (" + outPath + ")");
                    Game.EventSystem.Run("ShowConfirmView2","DownloadResAndCompressExp","解压失败");
                }
                   
            });
            
        }
        #endregion
        public void ClearRBundle()
        {
            this.bundles.Clear();
            this.TotalSize = 0L;
            this.downloadedBundles.Clear();
            bundleSize.Clear();
            this.DownloadingBundleInfo = null;
            this.webRequest?.Dispose();
            this.webRequest = null;
        }
        private void CheckCodeAndGameAB()
        {
            string bundleMD5 = BundleHelper.GetBundleMD5(PathHelper.AppResPersistentPath, codeFileInfo.File);
            if (this.codeFileInfo.MD5.ConvertToLower() != bundleMD5.ConvertToLower())
            {
                this.bundles.Enqueue(this.codeFileInfo);
                this.TotalSize += this.codeFileInfo.Size;
                bundleSize.Add(this.codeFileInfo.File, this.codeFileInfo.Size);
                Log.Debug(string.Format("CheckCodeAB:{0}{1}:{2},ftp:{3}, size = {4},TotalSize={5}", new object[]
                {
                    PathHelper.AppResPersistentPath,
                    this.codeFileInfo.File,
                    bundleMD5,
                    this.codeFileInfo.MD5,
                    this.codeFileInfo.Size,
                    TotalSize
                }));
            }
        }
        private void GetStreamAssetGameAB(string appHotFixResPath, Dictionary<string, FileVersionInfo> remote)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(appHotFixResPath);
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
            using (Dictionary<string, FileVersionInfo>.ValueCollection.Enumerator enumerator = remote.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FileVersionInfo remoteFileInfo = enumerator.Current;
                    Log.Debug("CheckCommonAB:" + appHotFixResPath + "_" + remoteFileInfo.File + ",ftp:" + remoteFileInfo.MD5);
                    this.bundles.Enqueue(remoteFileInfo);
                    this.TotalSize += remoteFileInfo.Size;
                    bundleSize.Add(remoteFileInfo.File, remoteFileInfo.Size);
                }
            }
        }
        public void CheckResAB(string appHotFixResPath, Dictionary<string, FileVersionInfo> remote)
        {
   
            DirectoryInfo directoryInfo = new DirectoryInfo(appHotFixResPath);
            if (directoryInfo.Exists)
            {
                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    if (!remote.ContainsKey(fileInfo.Name))
                    {
                        fileInfo.Delete();
                    }
                }
            }
            else
            {
                directoryInfo.Create();
            }
            using (Dictionary<string, FileVersionInfo>.ValueCollection.Enumerator enumerator = remote.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FileVersionInfo remoteFileInfo = enumerator.Current;
                    string bundleMD5 = BundleHelper.GetBundleMD5(appHotFixResPath, remoteFileInfo.File);
                    if (remoteFileInfo.MD5.ConvertToLower() != bundleMD5.ConvertToLower())
                    {
                       Log.Debug("CheckCommonAB:" + appHotFixResPath + "_" + remoteFileInfo.File + ":" + bundleMD5+ ",ftp:" + remoteFileInfo.MD5);
                        this.bundles.Enqueue(remoteFileInfo);
                        this.TotalSize += remoteFileInfo.Size;
                        bundleSize.Add(remoteFileInfo.File, remoteFileInfo.Size);
                    }
                }
            }
        }
        public void CheckOneLuaGameAB(GameInfo remote, GameInfo cache)
        {
            Log.Error("CheckOneLuaGameAB ================== " + remote.EngName);
            string bundlePath = PathManager.GetAssetBundlePathForGame(remote.EngName);
            bool needDownLoad = false;
            if (File.Exists(bundlePath))
            {
                //本地存在ab包，缓存有记录，比较版本
                if (cache != null)
                {
                    needDownLoad = cache.Version < remote.Version;
                }
                //本地存在ab包但是没有缓存记录，以远程体验服为准
                else
                {
                    needDownLoad = false;
                }
            }
            //不存在ab包，需要下载
            else
            {
                Log.Debug("needDownLoad");
                needDownLoad = true;
            }

            if (needDownLoad)
            {
                string url = PathHelper.LuaGameUrl(remote.Url);
                Log.Error(url);
                string toPath = PathHelper.AppHotfixLuaGamePath(remote.EngName);
                FileVersionInfo fileVersionInfo = new FileVersionInfo
                {
                    File = remote.EngName.ToLower() + ".zip",
                    IsZip = true,
                    Url = url,
                    Size = remote.Size,
                    ToPath = toPath
                };
                this.bundles.Enqueue(fileVersionInfo);
                this.TotalSize += fileVersionInfo.Size;
                bundleSize.Add(fileVersionInfo.File, fileVersionInfo.Size);
            }
        }

        public long GetTotalSize()
        {
            return TotalSize;
        }
        public int GetProgress(out long alreadyDownloadBytes, out long totalSize)
        {
            alreadyDownloadBytes = 0L;
            totalSize = this.TotalSize;
            if (this.TotalSize == 0L)
            {
                Log.Error("GetProgress TotalSize = 0");
                return 0;
            }
            foreach (string fileName in this.downloadedBundles)
            {
                alreadyDownloadBytes += this.bundleSize[fileName];
            }
            if (this.webRequest != null && this.webRequest.Request != null)
            {
                Log.Info(string.Format("GetProgress|downloadedBundle:{0},webRequest.Request.downloadedBytes:{1}",
                    alreadyDownloadBytes, (long)this.webRequest.Request.downloadedBytes));
                alreadyDownloadBytes += (long)this.webRequest.Request.downloadedBytes;
            }

            return (int)((float)alreadyDownloadBytes * 100f / TotalSize);
        }
        public int Progress
        {
            get
            {
                if (this.TotalSize == 0L)
                {
                    return 0;
                }
            long num = 0L;
            foreach (string fileName in this.downloadedBundles)
            {
                num += this.bundleSize[fileName];
            }
            if (this.webRequest != null && this.webRequest.Request != null)
            {
                num += (long)this.webRequest.Request.downloadedBytes;
            }
            return (int)((float)num * 100f / (float)this.TotalSize);
            }
        }

        public int GetLuaGameProgress(bool hasSubLobby = false)
        {
            if (this.TotalSize == 0L)
            {
                return 0;
            }
            long num = 0L;
            if (hasSubLobby)
            {
                foreach (string fileName in this.downloadedBundles)
                {
                    num += this.bundleSize[fileName];
                }
            }
            if (this.webRequest != null && this.webRequest.Request != null)
            {
                num += (long)this.webRequest.Request.downloadedBytes;
            }

            return (int)((float)num * 100f / (float)this.TotalSize);
        }
        //下载 代码包，common包，子游戏包，就不是游戏游戏了
        public async Task<bool> DownloadAsync()
        {
            if (this.bundles.Count == 0)
            {
                if (this.DownloadingBundleInfo == null || this.DownloadingBundleInfo.Url == "")
                {
                    return true;
                }
            }
            WebRequestResponse response = new WebRequestResponse(true);
            while (this.bundles.Count > 0)
            {
                this.DownloadingBundleInfo = this.bundles.Dequeue();
                try
                {
                    using (this.webRequest = ComponentFactory.Create<UnityWebRequestAsync>())
                    {
                        response = await this.webRequest.DownloadAsync(this.DownloadingBundleInfo.Url);
                        if (!response.success)
                        {
                            if(this.DownloadingBundleInfo.CanIgnore)
                            {
                                continue;
                            }
                            response.extendCode = 210006L;
                            CommonManager.HttpDownloadError(response, 210006);
                            this.webRequest?.Dispose();
                            this.DownloadingBundleInfo = null;
                            this.webRequest = null;
                            return false;
                        }
                        byte[] dataArray = this.webRequest.Request.downloadHandler.data;
                        string resPath = this.DownloadingBundleInfo.ToPath;
                        string fullPath = CombineWithinDirectory(resPath, this.DownloadingBundleInfo.File);
                        if (!Directory.Exists(resPath))
                        {
                            Directory.CreateDirectory(resPath);
                        }
                        using (FileStream fileStream = new FileStream(fullPath, FileMode.Create))
                        {
                        fileStream.Write(dataArray, 0, dataArray.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Exp(string.Format("download bundle exp: {0}", this.DownloadingBundleInfo), ex);
                    if(this.DownloadingBundleInfo.CanIgnore)
                    {
                        continue;
                    }
                    if (this.DownloadingBundleInfo.IsZip)
                    {
                        if (response.success)
                        {
                            response.success = false;
                            response.code = 210007L;
                            response.error = ex.Message;
                        }
                        else
                        {
                            response.extendCode = 210007L;
                            response.extendError = ex.Message;
                        }
                        CommonManager.HttpDownloadError(response, 210007);
                    }
                    else
                    {
                        if (response.success)
                        {
                            response.success = false;
                            response.code = 210006L;
                            response.error = ex.Message;
                        }
                        else
                        {
                            response.extendCode = 210006L;
                            response.extendError = ex.Message;
                        }
                        CommonManager.HttpDownloadError(response, 210006);
                    }
                    this.webRequest?.Dispose();
                    this.DownloadingBundleInfo = null;
                    this.webRequest = null;
                    return false;
                }
                this.downloadedBundles.Add(this.DownloadingBundleInfo.File);
                this.webRequest?.Dispose();
                this.DownloadingBundleInfo = null;
                this.webRequest = null;
            }
            this.webRequest?.Dispose();
            this.DownloadingBundleInfo = null;
            this.webRequest = null;
           return true;
        }
        //下载zip包，并返回true false
        public async Task<bool> DownloadStreamAssetAsync()
        {
            if (this.bundles.Count == 0)
            {
                if (this.DownloadingBundleInfo == null || this.DownloadingBundleInfo.Url == "")
                {
                    return true;
                }
            }
            WebRequestResponse response = new WebRequestResponse(true);
            while (this.bundles.Count > 0)
            {
                this.DownloadingBundleInfo = this.bundles.Dequeue();
                
                try
                {
                    using (this.webRequest = ComponentFactory.Create<UnityWebRequestAsync>())
                    {
                        response = await this.webRequest.DownloadAsync(this.DownloadingBundleInfo.Url);
                        if (!response.success)
                        {
                            if (this.DownloadingBundleInfo.CanIgnore)
                            {
                                continue;
                            }
                            response.extendCode = 210011L;
                            CommonManager.HttpDownloadError(response, 210011);
                            this.webRequest?.Dispose();
                            this.DownloadingBundleInfo = null;
                            this.webRequest = null;
                            return false;
                        }
                        byte[] dataArray = this.webRequest.Request.downloadHandler.data;
                        string resPath = this.DownloadingBundleInfo.ToPath;
                        string fullPath = CombineWithinDirectory(resPath, this.DownloadingBundleInfo.File);
                        if (!Directory.Exists(resPath))
                        {
                            Directory.CreateDirectory(resPath);
                        }
                        using (FileStream fileStream = new FileStream(fullPath, FileMode.Create))
                        {
                            fileStream.Write(dataArray, 0, dataArray.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Exp(string.Format("download streamAsset bundle exp: {0}", this.DownloadingBundleInfo), ex);
                    if (this.DownloadingBundleInfo.CanIgnore)
                    {
                        continue;
                    }
                    if (response.success)
                    {
                        response.success = false;
                        response.code = 210011L;
                        response.error = ex.Message;
                    }
                    else
                    {
                        response.extendCode = 210011L;
                        response.extendError = ex.Message;
                    }
                    CommonManager.HttpDownloadError(response, 210011);
                    this.webRequest?.Dispose();
                    this.DownloadingBundleInfo = null;
                    this.webRequest = null;
                    return false;
                }
                this.downloadedBundles.Add(this.DownloadingBundleInfo.File);
                this.webRequest?.Dispose();
                this.DownloadingBundleInfo = null;
                this.webRequest = null;
            }
            this.webRequest?.Dispose();
            this.DownloadingBundleInfo = null;
            this.webRequest = null;
            return true;
        }

        private static string CombineWithinDirectory(string baseDir, string fileName)
        {
            string root = Path.GetFullPath(baseDir);
            string full = Path.GetFullPath(Path.Combine(root, fileName));
            string prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            if (!full.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new IOException("File path is outside of target directory: " + fileName);
            }
            return full;
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
        }

        public async Task<bool> DownloadAppAsync(string dir, string path, string apkName)
        {

            if (!CommonManager.CheckNetWork(211002)) return false;

            string url = "";
            WebRequestResponse webRequestResponse = default(WebRequestResponse);
            webRequestResponse.code = -100L;
            try
            {
                url = VersionManager.Instance.RemoteVersionInfo.Url;
                FileVersionInfo fileVersionInfo = new FileVersionInfo
                {
                    Url = url
                };
                fileVersionInfo.IsZip = false;
                fileVersionInfo.File = apkName;
                fileVersionInfo.Size = VersionManager.Instance.RemoteVersionInfo.AppSize;
                fileVersionInfo.MD5 = "";
                fileVersionInfo.ToPath = dir;
                this.TotalSize += fileVersionInfo.Size;
                this.bundleSize.Add(fileVersionInfo.File, fileVersionInfo.Size);
                this.DownloadingBundleInfo = fileVersionInfo;
                using (this.webRequest = ComponentFactory.Create<UnityWebRequestAsync>())
                {
                    Log.Info("DownloadAppAsync DownloadAsync start");
                    webRequestResponse = await this.webRequest.DownloadAsync(this.DownloadingBundleInfo.Url);
                    if (webRequestResponse.success)
                    {
                        byte[] array = this.webRequest.Request.downloadHandler.data;
                        string toPath = this.DownloadingBundleInfo.ToPath;
                        string fullPath = Path.Combine(toPath, this.DownloadingBundleInfo.File);
                        if (!Directory.Exists(toPath))
                        {
                            Directory.CreateDirectory(toPath);
                        }
                        else
                        {
                            UtilFile.DeleteAllFilesOfDirectory(toPath); //有就删除，没有创建目录
                        }
                        using (FileStream fileStream = new FileStream(fullPath, FileMode.Create))
                        {
                            fileStream.Write(array, 0, array.Length);
                        }
                        this.downloadedBundles.Add(this.DownloadingBundleInfo.File);
                        this.webRequest?.Dispose();
                        this.DownloadingBundleInfo = null;
                        this.webRequest = null;
                        return true;
                    }
                    this.webRequest?.Dispose();
                    this.DownloadingBundleInfo = null;
                    this.webRequest = null;
                    CommonManager.HttpDownloadError(webRequestResponse, 211002);
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Exp("DownloadAppAsync exp:", e);
                webRequestResponse.success = false;
                webRequestResponse.error = e.Message;
            }

            this.DownloadingBundleInfo = null;
            this.webRequest?.Dispose();
            this.webRequest = null;
            CommonManager.HttpDownloadError(webRequestResponse, 211002);
            return false;
        }


    }
}
