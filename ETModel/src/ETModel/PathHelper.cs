/*
 * Builds the remote download URLs and local storage paths that the hot-update code uses. Remote
 * URLs start from VersionManager's DownloadUrlPrefix, followed by a platform folder, the channel
 * name and an app version code. Several helpers fill URL templates by replacing placeholders such
 * as {$PREFIX}, {$ID}, {$PATHNAME} and {$NAME}. Local paths hang off
 * Application.persistentDataPath or the platform's streaming-assets folder, and a few of them are
 * cached in static fields on first read.
 */
using UnityEngine;
using Lunity;
using Eldeto.Util;
using System.Xml.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;


namespace ETModel
{
	/// <summary>
	/// Static class exposed to Lua. The cached fields are filled lazily and never cleared, so every
	/// later read reuses the first value.
	/// </summary>
	[LuaCallCS]
	public static class PathHelper
	{
		/// <summary>
		/// Cache for AppHotfixCommonResPath, built the first time it is read.
		/// </summary>
		private static string s_AppHotfixCommonResPath;

        private static string s_AppHotfixGameResPath;

        /// <summary>
        /// Cache for Application.persistentDataPath, which every hot-fix path below is built on.
        /// </summary>
        private static string s_PersistentDataPath;
        /// <summary>
        /// Stays null until GetStreamingPath picks a base for the current platform.
        /// </summary>
        private static string mStreamingPath;
        /// <summary>
        /// Read and written only through GameLuaPathPrefix.
        /// </summary>
        private static string gameLuaPathPrefix = "FSF/";

		/*
		 *property
		 */
		//game lua path prefix (like FSF/)
		public static string GameLuaPathPrefix
		{
			get
			{
				return gameLuaPathPrefix;	
			}

			set
			{
				gameLuaPathPrefix = value;
			}
		}
      
        public static string AssetSuffix = ".assetbundle";
        public static string SceneSuffix = ".unity3d";
        public static string PlatformWin = "windows";
        public static string PlatformOSX = "osx";
        public static string PlatformAndroid = "android";
        public static string PlatformIOS = "ios";
        public static string Path_apk = "/sdcard/fsf/apk/";

        /// <summary>
        /// Each Replace swaps every occurrence of its placeholder and leaves the others alone. For
        /// example, with id 3, "{$PREFIX}/sub/{$ID}/{$NAME}" becomes prefix +
        /// "android/&lt;channel&gt;/&lt;versionCode&gt;/sub/3/" + fileName.
        /// </summary>
        public static string SubLobbyResUrl(string url, int subLobbyId, string fileName, string pathName)
        {
            // The prefix has no trailing slash, so the template itself supplies the "/" after
            // {$PREFIX}.
            url = url.Replace("{$PREFIX}", AppConfigUrlNoSlash(HelperPlatform.GetVersionCode()));
            url = url.Replace("{$ID}", subLobbyId.ToString());
            url = url.Replace("{$PATHNAME}", pathName);
            url = url.Replace("{$NAME}", fileName);
            return url;
        }

        public static string GameResUrl(string url, string fileName, string pathName)
        {
            url = url.Replace("{$PREFIX}", AppConfigUrlNoSlash(HelperPlatform.GetVersionCode()));
            url = url.Replace("{$PATHNAME}", pathName);
            url = url.Replace("{$NAME}", fileName);
            return url;
        }

        public static string CommonResUrl(string url, string fileName)
        {
            url = url.Replace("{$PREFIX}", AppConfigUrlNoSlash(HelperPlatform.GetVersionCode()));
            url = url.Replace("{$NAME}", fileName);
            return url;
        }

        public static string LuaGameUrl(string url)
        {
            url = url.Replace("{$PREFIX}", AppConfigUrlNoSlash(HelperPlatform.GetVersionCode()));
            return url;
        }

        /// <summary>
        /// Slashes become double underscores before the lowercase conversion, so "fsf/" + "ui/" +
        /// "main" gives "fsf__ui__main".
        /// </summary>
        public static string GetBundleName(string prefix, string path, string name)
        {
            return UtilString.ConvertToLower((prefix + path + name).Replace("/", "__"));
        }
        
        /// <summary>
        /// Editors map to the same names as their players. Any other platform gives an empty
        /// string, and paths built on it then begin with "/".
        /// </summary>
        public static string GetRuntimePlatform()
        {
            if (Application.platform == RuntimePlatform.Android) {
                return PlatformAndroid;
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return PlatformIOS;
            } else if (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor) {
                return PlatformWin;
            } else if (Application.platform == RuntimePlatform.OSXPlayer ||
               Application.platform == RuntimePlatform.OSXEditor) {
                return PlatformOSX;
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives "&lt;platform&gt;/&lt;channel&gt;/", for example "android/&lt;channel&gt;/".
        /// </summary>
        public static string Platform_ChannelPath
        {
            get
            {
                string channelName = HelperPlatform.GetChannelName();
                return GetRuntimePlatform() + "/" + channelName + "/";
            }
        }

        public static string Platform_Channel_VerPath(int appVersion)
        {
            string channelName = HelperPlatform.GetChannelName();
            return GetRuntimePlatform() + "/" + channelName + "/" + appVersion + "/";
        }

        /// <summary>
        /// For example, DownloadUrlPrefix + "android/&lt;channel&gt;/" + 105 + "/".
        /// </summary>
        public static string AppConfigUrl(int appVersion)
        {
            return VersionManager.Instance.DownloadUrlPrefix + Platform_ChannelPath + appVersion + "/";
        }
        
        /// <summary>
        /// The same as AppConfigUrl but without the final slash. This is the value the URL helpers
        /// substitute for {$PREFIX}.
        /// </summary>
        public static string AppConfigUrlNoSlash(int appVersion)
        {
            return VersionManager.Instance.DownloadUrlPrefix + Platform_ChannelPath + appVersion;
        }

        public static string AppConfigUrl(int appVersion, string configName)
        {
            return PathHelper.AppConfigUrl(appVersion) + configName;
        }

        public static string AppCommonConfigUrl(int appVersion, string configName)
        {
            return PathHelper.AppConfigUrl(appVersion) + "common/" + configName;
        }

        /// <summary>
        /// Uses the installed version code rather than a version passed in by the caller.
        /// </summary>
        public static string Platform_DownloadVersionPathWithSlash
        {
            get
            {
                return VersionManager.Instance.DownloadUrlPrefix + Platform_ChannelPath + HelperPlatform.GetVersionCode() + "/" ;
            }
        }

        public static string GetDownloadVersionPath(string fileName)
        {
            return PathHelper.Platform_DownloadVersionPathWithSlash + fileName;
        }


        /// <summary>
        /// Removes the "{$PREFIX}/" placeholder together with its slash, leaving the rest of the
        /// template as a relative path.
        /// </summary>
        public static string AppSubConfigUrl(string url)
        {
            return url.Replace("{$PREFIX}/", "");
        }
        /// <summary>
        /// Resolves to persistentDataPath + "/common/" and is cached after the first read.
        /// </summary>
        public static string AppHotfixCommonResPath
        {
            get
            {
                if (string.IsNullOrEmpty(s_AppHotfixCommonResPath))
                {
                    s_AppHotfixCommonResPath = PathHelper.AppResPersistentPath + "/common/";
                }
                return s_AppHotfixCommonResPath;
            }
        }

        public static string AppHotfixGameResPath
        {
            get
            {
                if (string.IsNullOrEmpty(s_AppHotfixGameResPath))
                {
                    s_AppHotfixGameResPath = string.Format("{0}/game/", PathHelper.AppResPersistentPath);
                }
                return s_AppHotfixGameResPath;
            }
        }

        /// <summary>
        /// Rebuilt on each call because it depends on subId, for example ".../sublobby/7/".
        /// </summary>
        public static string AppHotfixSubResPath(int subId)
        {
            return string.Format("{0}/sublobby/{1}/", PathHelper.AppResPersistentPath, subId);
        }

		public static string AppHotfixLuaGamePath(string engName)
		{
			// engName must not be null, since ToLower is called on it. Lowercasing keeps the
			// folder name the same whatever case the caller uses.
			engName = engName.ToLower ();
			return PathHelper.AppResPersistentPath + "/Games/" + engName + "/";
		}

        public static string AppHotfixCachePath
        {
            get
            {
                return PathHelper.AppResPersistentPath + "/Cache/";
            }
        }


        public static string AppHotfixImagePath
        {
            get
            {
                return PathHelper.AppResPersistentPath + "/Image/";
            }
        }


        /// <summary>
        /// Reads Application.persistentDataPath once and then serves the cached copy.
        /// </summary>
        public static string AppResPersistentPath
        {
            get
            {
                if (string.IsNullOrEmpty(s_PersistentDataPath))
                {
                    s_PersistentDataPath = UnityEngine.Application.persistentDataPath;
                }
                return s_PersistentDataPath;
            }
        }
        /// <summary>
        /// Picks the streaming base once. Editors and Windows players use dataPath +
        /// "/StreamingAssets/", iOS uses dataPath + "/Raw/", and Android uses streamingAssetsPath
        /// with a trailing slash added if it is missing.
        /// </summary>
        public static string GetStreamingPath(string Path = null)
        {
            if (mStreamingPath == null)
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.WindowsEditor:
                    case RuntimePlatform.WindowsPlayer:
                        mStreamingPath = Application.dataPath + "/StreamingAssets/";
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        mStreamingPath = Application.dataPath + "/Raw/";
                        break;
                    case RuntimePlatform.Android:
                        mStreamingPath = Application.streamingAssetsPath;
                        if (!mStreamingPath.EndsWith("/"))
                        {
                            mStreamingPath += "/";
                        }
                        break;
                    // Other platforms, including OSXPlayer, leave mStreamingPath null, so the
                    // switch runs again on the next call.
                    default:
                        break;
                }
            }
            // Path is appended with no separator because each base chosen above already ends with
            // "/".
            if (Path != null)
                return mStreamingPath + Path;
            else
            {
                return mStreamingPath;
            }
        }

        /// <summary>
        /// Changes Windows backslashes to forward slashes, so "a\b\c" becomes "a/b/c".
        /// </summary>
        public static string Format(string path)
        {
            return path.Replace("\\", "/");
        }
    }
}
