/*
 * Holds the app's version data and classifies the pending update. The local VersionInfo is loaded
 * from an encrypted JSON file, while RemoteVersionInfo and the remote resource configs are public
 * fields that this class never sets. The download prefix that PathHelper builds every remote URL
 * on comes from a VersionSetting asset in Resources; the beta prefix is used unless the
 * environment is Online. RefreshShowVersion joins the code and resource versions, saves the result
 * to ObscuredPrefs, and ShowVersion reads that saved value back later.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eldeto;
using Eldeto.Util;
using System.IO;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Lunity;
using ICSharpCode.SharpZipLib.Zip;


namespace ETModel
{
    [LuaCallCS]
    public class VersionManager :  Singleton<VersionManager>
    {
        /// <summary>
        /// A null value here, or in LocalVersionInfo, makes GetHotFixMode return Error.
        /// </summary>
        public VersionInfo RemoteVersionInfo;
		public VersionInfo LocalVersionInfo;
		public ResConfig RemoteCommonResConfig;
		public ResConfig RemoteGameResConfig;
	    public string GameJson;
	    /// <summary>
	    /// Raw JSON text; RefreshShowVersion reads only its "Version" field.
	    /// </summary>
	    public string CodeJson;
		public GameFileVersionInfo GameInfo;

        private static VersionSetting s_VersionSetter;
        public static VersionSetting VersionSetter
        {
            get
            {
                // If Resources.Load finds no asset, the field stays null and the load is tried
                // again on the next access.
                if (s_VersionSetter == null)
                {
                    s_VersionSetter = Resources.Load<VersionSetting>("Config/VersionSetter");
                }
                return s_VersionSetter;
            }
        }
        
        public HotFixMode GetHotFixMode()
        {
            if (RemoteVersionInfo == null || LocalVersionInfo == null)
            {
                // download failed
                return HotFixMode.Error;
            }
            
            // Example: remote 12, local 10 and MinCapableVersion 11 gives a forced update; the
            // same values with MinCapableVersion 9 and no ForceUpdate flag give an optional
            // update.
            if (RemoteVersionInfo.AppVersion > LocalVersionInfo.AppVersion)
            {
                if (RemoteVersionInfo.ForceUpdate || RemoteVersionInfo.MinCapableVersion > LocalVersionInfo.AppVersion )
                {
                    return HotFixMode.HasFullApp_ForceUpdate;
                } else
                {
                    return HotFixMode.HasFullApp_AlternativeUpdate;
                }
            }
            else if (RemoteVersionInfo.AppVersion == LocalVersionInfo.AppVersion)
            {
                // Equal app versions mean only resources can change.
                return HotFixMode.ResUpdateMode;
            }
            else
            {
                // The local app is newer than the server's.
                return HotFixMode.TestMode;
            }

        }

        public string DownloadUrlPrefix
        {
            get
            {
                if (VersionSetter == null)
                {
                    Log.Error("VersionSetter is null");
                    // With no VersionSetting asset the prefix is empty, so every URL built on it
                    // starts with the platform folder.
                    return "";
                }
                // Every environment other than Online uses the beta prefix.
                if (VersionSetter.Environment != EM_Environment.Online)
                {
                    return VersionSetter.UrlPrefix_BETA;
                }
                else
                {
                    return VersionSetter.UrlPrefix;
                }
            }
        }
        
        public string ReplaceUrlForOuterBeta(string url)
        {
            // URLs that already contain the beta prefix are returned unchanged, as are all URLs
            // when the setting is missing.
            if (VersionSetter != null && !url.Contains(VersionSetter.UrlPrefix_BETA))
            {
                url = url.Replace(VersionSetter.UrlPrefix, VersionSetter.UrlPrefix_BETA);
            }
            return url;
        }
        public string ShowVersion
        {
            get
            {
                string version = HelperPlatform.GetVersionName();
                // Falls back to "0.0.0" until RefreshShowVersion has stored a value.
                string resV = ObscuredPrefs.GetString("Key.RES_VERISON", "0.0.0");
                // 返回小渠道号
                return string.Format("{0}.{1}.{2}", version, resV, (int)ETModel.ChannelSortUtil.Channel);
            }
        }

        public string RefreshShowVersion()
        {
            //这个version是从code.json里拿出来的
            string codeV = "0";
            //这个commonV是从服务器上的res.json里拿出来的
            string commonV = "0";
            //这个gameV是从服务器上的res.json里拿出来的
            string gameV = "0";
            // 从本地拿
            string resV = ObscuredPrefs.GetString("Key.RES_VERISON", "0.0.0");

            if (CodeJson != null)
            {
                JObject presetcodeJson = (JObject)JsonConvert.DeserializeObject(CodeJson);
                // The ?[] operator covers DeserializeObject returning null, and a missing
                // "Version" leaves codeV at "0".
                if (presetcodeJson?["Version"] != null)
                {
                    codeV = (string)presetcodeJson["Version"];
                }
            }

			if (RemoteCommonResConfig != null) {
				commonV = RemoteCommonResConfig.ResVersion.ToString();
			}

			if (RemoteGameResConfig != null) {
				gameV = RemoteGameResConfig.ResVersion.ToString();
			}

			//这样写为了方便使用
	        if (LocalVersionInfo == null)
	        {
                var file = Path.Combine(PathHelper.AppResPersistentPath, "Version.json");
                // refreshVersionCode is false here, so an older saved AppVersion is kept instead
                // of being raised to the installed code.
                LocalVersionInfo = this.LoadLocalVersionInfo(file, false);
            }
            string version = HelperPlatform.GetVersionName();
            string resVersion = codeV + "." + commonV + "." + gameV;
            // For example, code "3", common 5 and game 7 give "3.5.7". The result is "0.0.0" only
            // when none of the three sources supplied a value.
            if (resVersion == "0.0.0")
            {
                // use local version, 说明是更新失败的，和热更之前
                resVersion = resV;
            }
            // Key.VERISON, written below, receives resV, which is the value read before this
            // write.
            ObscuredPrefs.SetString("Key.RES_VERISON", resVersion);
            string showVersion = string.Format("{0}.{1}.{2}", version, resVersion, (int)ETModel.ChannelSortUtil.Channel);
            //兼容老代码 老的资源配置表是从网上拉取的，但是一些地方还是读Version，新的本地的资源配置表读取String.GetNameVersion Material.GetNameVersion等
            ObscuredPrefs.SetString("Key.VERISON", resV);
            return showVersion;
        }


        //读取本地的版本号
		[LuaInterface.NoToLuaAttribute]
        public VersionInfo LoadLocalVersionInfo(string fileFullPath, bool refreshVersionCode = true)
        {
            // The saved info is kept when its AppVersion equals the installed version code, or is
            // lower and refreshVersionCode is false, so that an app update shows as overdue.
            // Otherwise a fresh info holding just the current AppVersion replaces it. Version is
            // always reset to Application.version and the file rewritten. A missing or empty file
            // is seeded with the defaults. Any exception is swallowed and the defaults are
            // returned.
            int versionCode = HelperPlatform.GetVersionCode();
            VersionInfo defaultVersionInfo = new VersionInfo()
            {
                Version = Application.version,
                AppVersion = versionCode
            };
            try
            {
                string configText = LoadConfigTextFromDir(fileFullPath);
                if (string.IsNullOrEmpty(configText))
                {
                    HelperJson.SaveEncyptJson<VersionInfo>(defaultVersionInfo, fileFullPath);
                }
                else
                {
                    VersionInfo configVersionInfo = HelperJson.DecyptToObject<VersionInfo>(configText);
                    // A file that decrypts to null leaves the defaults in place and is not
                    // rewritten.
                    if (configVersionInfo != null)
                    {
                        if (versionCode > configVersionInfo.AppVersion && refreshVersionCode)
                        {
                            defaultVersionInfo.AppVersion = versionCode;
                        }
                        else if (versionCode >= configVersionInfo.AppVersion)
                        {
                            defaultVersionInfo = configVersionInfo;
                        }
                        else
                        {
                            defaultVersionInfo = new VersionInfo()
                            {
                                AppVersion = versionCode
                            };
                        }
                        defaultVersionInfo.Version = Application.version;
                        HelperJson.SaveEncyptJson<VersionInfo>(defaultVersionInfo, fileFullPath); //version code is different, update to newest
                    }//else defaultVersionInfo has value, cannot update
                }
            }
            catch (System.Exception)
            {
            }
            return defaultVersionInfo;
        }


	    /// <summary>
	    /// Rejoins the file's lines with AppendLine, so non-empty text ends with a newline. A
	    /// missing or empty file gives an empty string, which the caller treats as "no saved info".
	    /// </summary>
	    private string LoadConfigTextFromDir(string fileFullPath)
	    {
		    if (File.Exists(fileFullPath))
		    {
			    StringBuilder sb = new StringBuilder();
			    string[] lines = File.ReadAllLines(fileFullPath);

			    if (lines.Length > 0)
			    {
				    lines.ToList().ForEach(a =>
				    {
					    sb.AppendLine(a);
				    });
			    }
			    return sb.ToString();
		    }
		    else
		    {
			    return string.Empty;
		    }
	    }
    }

}
