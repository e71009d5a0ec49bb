/*
 * Tests drive the game's start-up and hot-update flow end to end through the Host harness. Most
 * tests build a Host, seed PlayerPrefs and persistent files to choose a launch case, make the
 * scene, start Init, and pump the host with Host.RunUntil until the Lua manager exists. The
 * assertions then read the CDN's request log through Asked, compare downloaded files with the
 * sample CDN by MD5, and check UI texts under the panel root and the events recorded by
 * TalkingDataGA. Tests that check Reported clear the shared call list first, because it is static
 * and outlives each Host. The last tests call VersionManager directly to pin its hot-fix mode, its
 * local version file handling and its shown version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldeto.Util;
using ETModel;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests.ETModel
{
    /// <summary>
    /// Start-up and the update flow over the Unity, CDN and collector
    /// stand-ins, with the sample CDN of examples/UnityHost.
    /// </summary>
    public sealed class UpdateFlowTests
    {
        /// <summary>
        /// Request path prefix the CDN logs for this platform, channel and app version 100; Asked
        /// prepends it, so file names given to Asked are relative to that folder, e.g.
        /// "code/code.lua" counts requests for "/android/official/100/code/code.lua".
        /// </summary>
        private const string Ver = "/android/official/100/";
        /// <summary>
        /// Hierarchy path under which GameObject.Find looks up the game's UI panels.
        /// </summary>
        private const string PanelRoot = "Canvas/UGUIPanels/Panels/";

        private static string Cdn(string file)
        {
            // Maps a name to the sample CDN folder on disk, so a downloaded copy can be compared
            // with its source by MD5.
            return Path.Combine(Host.Root, "cdn/android/official/100", file);
        }

        private static string Local(string file)
        {
            // Files written here before StartInit set up what the game finds as already installed.
            return Path.Combine(PathHelper.AppResPersistentPath, file);
        }

        private static int Asked(Host host, string file)
        {
            // Counts exact matches, so 0 means the file was never fetched and 2 means it was
            // fetched twice.
            return host.Cdn.Requests.Count(r => r == Ver + file);
        }

        private static bool Reported(string eventId)
        {
            // Reads under a lock on the list itself, as ClearAnalytics does.
            lock (TalkingDataGA.Calls)
            {
                // The trailing space makes the match exact, so an id that is a prefix of a longer
                // id does not count as that id.
                return TalkingDataGA.Calls.Any(c => c.StartsWith("OnEvent " + eventId + " "));
            }
        }

        private static void ClearAnalytics()
        {
            lock (TalkingDataGA.Calls)
            {
                TalkingDataGA.Calls.Clear();
            }
        }

        private static void AssertLuaLoaded()
        {
            // Lua is judged loaded by the three boot objects, the LuaManager component and the
            // start_load_lua event.
            foreach (string name in new[] { "GameController", "AssetBundleManager", "LuaManager" })
            {
                Assert.NotNull(GameObject.Find("Boot/" + name));
            }
            Assert.NotNull(GameObject.Find("Boot/LuaManager").GetComponent<Lunity.LuaManager>());
            Assert.True(Reported("start_load_lua"));
        }

        /// <summary>The example's run also shows quit: it quits once the Lua entry ran.</summary>
        [Fact]
        public void StartUpRunsTheFlowToTheLuaEntry_QuitRecordsAndClosesTheSocket()
        {
            int exitCode;
            // Runs the example in a separate mono process, so its singletons and socket are not
            // this process's.
            string output = TestLog.RunExample("UnityHost.exe", out exitCode);
            // The checks read its console output: the launch event, requests for Setting.json,
            // Version.json and code.lua, the lua_entry_run event and the shown version.
            Assert.Contains("6/17 launch eventId=launch", output);
            Assert.Contains("  /Setting.json", output);
            Assert.Contains("  " + Ver + "Version.json", output);
            Assert.Contains("  " + Ver + "code/code.lua", output);
            Assert.Contains("eventId=lua_entry_run", output);
            // Matches the shown version composed in ShownVersionAndDownloadPrefix.
            Assert.Contains("clientVersion=1.0.0.5.3.2.1", output);
            Assert.Contains("the Lua entry ran", output);
            Assert.Equal(0, exitCode);

            // The quit marker must be present; the checks that follow search only the output after
            // it, so these events must come after quit.
            int quit = output.IndexOf("Init| OnApplicationQuit");
            Assert.True(quit > 0);
            Assert.Contains("[TalkingDataGA] OnEvent application_quit", output.Substring(quit));
            Assert.Contains("event eventId=application_quit", output.Substring(quit));
            Assert.Contains("全部关闭", output.Substring(quit));
            // Destroying Init (the host's reset) finds the socket closed and ends TalkingData.
            string destroy = output.Substring(output.IndexOf("[TalkingDataGA] OnEvent application_destroy"));
            // OnEnd must appear after the application_destroy event.
            Assert.Contains("[TalkingDataGA] OnEnd", destroy);
        }

        [Fact]
        public void UpdateDownloadsChangedFilesOnlyThenLoadsLua()
        {
            // Cleared so the negative check on the zip event cannot be satisfied or spoiled by an
            // earlier test's calls.
            ClearAnalytics();
            using (Host host = new Host())
            {
                // Slows each CDN response so the download panel stays up long enough for its
                // progress text to be sampled.
                host.Cdn.Delay = 100;
                // Not a first launch: the marker and this version's Version.json are kept.
                PlayerPrefs.SetInt("FullSpeed", 1);
                // Saved AppVersion equals the build's 100, so the flow takes the plain update path
                // without unpacking.
                HelperJson.SaveEncyptJson(new VersionInfo { Version = "1.0.0", AppVersion = 100 }, Local("Version.json"));
                Directory.CreateDirectory(Local("common"));
                // An identical common manifest bundle is expected not to be requested again.
                File.Copy(Cdn("common/common"), Local("common/common"));
                // Different content, so ui_main must be downloaded and end with the CDN's MD5.
                File.WriteAllText(Local("common/ui_main.assetbundle"), "older");
                // Not in the remote list, so the update must delete it.
                File.WriteAllText(Local("common/stale.assetbundle"), "no longer listed");
                File.Copy(Cdn("code/code.lua"), Local("code.lua"));

                host.MakeScene();
                host.StartInit();
                List<string> progress = new List<string>();
                // The predicate samples the download text on every pass, because the panel is
                // destroyed once downloading ends.
                Assert.True(Host.RunUntil(() =>
                {
                    GameObject text = GameObject.Find(PanelRoot + "Panel_Downloading/Text_down");
                    if (text != null)
                    {
                        progress.Add(text.GetComponent<Text>().text);
                    }
                    return Lunity.LuaManager.Instance != null;
                }));

                // Each of the three resource list files is fetched exactly once.
                Assert.Equal(new[] { 1, 1, 1 }, new[] { "common/common.json", "code/code.json", "game/game.json" }.Select(f => Asked(host, f)));
                // Expected counts per file: the unchanged common manifest 0, every other listed
                // file 1.
                Assert.Equal(new[] { 0, 1, 0, 1, 1 }, new[] { "common/common", "common/ui_main.assetbundle", "code/code.lua", "game/game", "game/lobby.assetbundle" }.Select(f => Asked(host, f)));
                Assert.Equal(UtilMD5.FileMD5(Cdn("common/ui_main.assetbundle")), UtilMD5.FileMD5(Local("common/ui_main.assetbundle")));
                Assert.Equal(UtilMD5.FileMD5(Cdn("game/lobby.assetbundle")), UtilMD5.FileMD5(Local("game/lobby.assetbundle")));
                Assert.False(File.Exists(Local("common/stale.assetbundle")));
                // At least one sample showed the downloaded-count text with a slash between its
                // two numbers.
                Assert.Contains(progress, t => t.StartsWith("已下载 ") && t.Contains("/"));
                Assert.Null(GameObject.Find(PanelRoot + "Panel_Downloading"));
                Assert.Equal("正在加载资源...", GameObject.Find(PanelRoot + "CheckTip/Text_Content").GetComponent<Text>().text);
                // One manifest in each list: the manifests are loaded once, not added twice.
                Assert.Single(ResourcesComponent.AssetBundleManifestObjectList);
                Assert.Single(ResourcesComponent.GameAssetBundleManifestObjectList);
                Assert.Equal("1.0.0.5.3.2.1", VersionManager.Instance.ShowVersion);
                // The zip step belongs only to a first launch or a new app, not to this case.
                Assert.False(Reported("start_download_streamingAsset_zip"));
                AssertLuaLoaded();
            }
        }

        /// <summary>
        /// false leaves nothing saved, a first launch; true saves an older AppVersion of 90.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FirstLaunchOrNewAppUnpacksTheZipThenUpdates(bool newApp)
        {
            ClearAnalytics();
            using (Host host = new Host())
            {
                if (newApp)
                {
                    // Launched before under an older build: its saved AppVersion is below 100.
                    PlayerPrefs.SetInt("FullSpeed", 1);
                    HelperJson.SaveEncyptJson(new VersionInfo { Version = "0.9", AppVersion = 90 }, Local("Version.json"));
                }
                host.MakeScene();
                // Handles are taken before StartInit so the same objects can be read after the
                // flow hides them.
                GameObject compress = GameObject.Find("CompressObj");
                Text down = compress.transform.Find("Download/Text_down").GetComponent<Text>();
                Text percent = compress.transform.Find("Download/Text_progress").GetComponent<Text>();
                Slider slider = compress.transform.Find("Progress").GetComponent<Slider>();
                bool shown = false;
                host.StartInit();
                Assert.True(Host.RunUntil(() =>
                {
                    // Or-accumulated because the unpack UI is active only while unpacking runs.
                    shown |= compress.activeSelf;
                    return Lunity.LuaManager.Instance != null;
                }));

                Assert.True(shown);
                Assert.False(compress.activeSelf);
                // Final state of the unpack UI: its text, 100% and a full slider.
                Assert.Equal("正在解压资源(解压过程中请不要关闭手机)...", down.text);
                Assert.Equal("100%", percent.text);
                Assert.Equal(1f, slider.value);
                Assert.True(Reported("start_download_streamingAsset_zip"));
                Assert.True(Reported("start_compress_zip"));
                // The zip is removed once unpacked.
                Assert.False(File.Exists(Local("game.zip")));
                // The zip's game bundle is current, its lobby bundle older, its old bundle unlisted.
                Assert.Equal(0, Asked(host, "game/game"));
                Assert.Equal(1, Asked(host, "game/lobby.assetbundle"));
                Assert.Equal(UtilMD5.FileMD5(Cdn("game/lobby.assetbundle")), UtilMD5.FileMD5(Local("game/lobby.assetbundle")));
                Assert.True(File.Exists(Local("game/game")));
                Assert.False(File.Exists(Local("game/old.assetbundle")));
                // The code file is still fetched once after unpacking.
                Assert.Equal(1, Asked(host, "code/code.lua"));
                AssertLuaLoaded();
                // Saved at the build's version: the next start does not unpack again.
                Assert.Equal(100, VersionManager.Instance.LoadLocalVersionInfo(Local("Version.json"), false).AppVersion);
            }
        }

        /// <summary>
        /// Offline at start: Init stops at its no-network dialog, before any download; then the
        /// network comes back.
        /// </summary>
        private static void StartOfflineThenConnect(Host host)
        {
            // With no network Init stops at its dialog; the wait only needs Init.Instance to
            // exist.
            UnityEngine.Player.Reachability = NetworkReachability.NotReachable;
            host.MakeScene();
            host.StartInit();
            Assert.True(Host.RunUntil(() => Init.Instance != null));
            // Restored so the steps the test then calls directly can reach the CDN.
            UnityEngine.Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>
        /// The streaming-asset step, run again once online, reports its success; a subfolder that
        /// cannot be copied (a file stands where it goes) fails CopyDir as a top-level file does.
        /// </summary>
        [Fact]
        public async Task StreamAssetStepReportsSuccess_CopyDirFailsOnASubfolderFile()
        {
            using (Host host = new Host())
            {
                StartOfflineThenConnect(host);
                // Called directly rather than through Init's flow.
                Task<bool> step = BundleHelper.DownloadStreamAssetBundle();
                Assert.True(Host.RunUntil(() => step.IsCompleted));
                Assert.True(step.Result);
                // Its success lets the flow continue to the Lua entry.
                Assert.True(Host.RunUntil(() => Lunity.LuaManager.Instance != null));

                string from = Path.Combine(Host.Root, "from"), to = Path.Combine(Host.Root, "to");
                Directory.CreateDirectory(Path.Combine(from, "sub"));
                File.WriteAllText(Path.Combine(from, "sub/a.txt"), "a");
                Directory.CreateDirectory(to);
                // A file named sub stands where the subfolder must be created.
                File.WriteAllText(Path.Combine(to, "sub"), "a file");
                // ThrowsAnyAsync accepts any exception type, not only Exception itself.
                await Assert.ThrowsAnyAsync<Exception>(() => BundleHelper.CopyDir(from, to));
            }
        }

        [Fact]
        public void CodeFileIsDownloadedOnlyWhenItsMd5Differs()
        {
            using (Host host = new Host())
            {
                StartOfflineThenConnect(host);
                // Delayed so the download panel can be seen while code.lua arrives.
                host.Cdn.Delay = 100;

                bool panel = false;
                // Direct call: only code.json and code.lua are fetched, never Version.json, as
                // asserted below.
                Init.Instance.DownloadCodeAndInit();
                Assert.True(Host.RunUntil(() =>
                {
                    panel |= GameObject.Find(PanelRoot + "Panel_Downloading") != null;
                    return Lunity.LuaManager.Instance != null;
                }));
                Assert.True(panel);
                Assert.Null(GameObject.Find(PanelRoot + "Panel_Downloading"));
                Assert.Equal(1, Asked(host, "code/code.json"));
                Assert.Equal(1, Asked(host, "code/code.lua"));
                Assert.Equal(0, Asked(host, "Version.json"));
                Assert.Equal(UtilMD5.FileMD5(Cdn("code/code.lua")), UtilMD5.FileMD5(Local("code.lua")));

                // Same MD5 now: code.json is read again, the code file is not.
                panel = false;
                Init.Instance.DownloadCodeAndInit();
                // Waits until the second read of code.json has happened.
                Assert.True(Host.RunUntil(() => Asked(host, "code/code.json") == 2));
                // The predicate is always false, so this simply pumps for 0.5 seconds to give a
                // wrong download time to show; its result is ignored.
                Host.RunUntil(() =>
                {
                    panel |= GameObject.Find(PanelRoot + "Panel_Downloading") != null;
                    return false;
                }, 0.5f);
                Assert.False(panel);
                Assert.Equal(1, Asked(host, "code/code.lua"));
                // No CodeDownloaderComponent is left in the scene after the second run.
                Assert.Null(Game.Scene.GetComponent<CodeDownloaderComponent>());
            }
        }

        [Fact]
        public void HotFixModeAndLocalVersionFile()
        {
            using (Host host = new Host())
            {
                VersionManager vm = VersionManager.Instance;
                // With no version info set, the mode is Error.
                Assert.Equal(HotFixMode.Error, vm.GetHotFixMode());
                // Local AppVersion is always 100; only the remote values vary.
                HotFixMode Mode(int remote, bool force, int minCapable)
                {
                    vm.RemoteVersionInfo = new VersionInfo { AppVersion = remote, ForceUpdate = force, MinCapableVersion = minCapable };
                    vm.LocalVersionInfo = new VersionInfo { AppVersion = 100 };
                    return vm.GetHotFixMode();
                }
                // Remote 101 with force set gives a forced update.
                Assert.Equal(HotFixMode.HasFullApp_ForceUpdate, Mode(101, true, 0));
                // Remote 101 with MinCapableVersion 101, above local 100, also forces the update.
                Assert.Equal(HotFixMode.HasFullApp_ForceUpdate, Mode(101, false, 101));
                // MinCapableVersion 100 equals local, so the update is optional.
                Assert.Equal(HotFixMode.HasFullApp_AlternativeUpdate, Mode(101, false, 100));
                // Equal remote version gives resource update, even with force set and
                // MinCapableVersion 200.
                Assert.Equal(HotFixMode.ResUpdateMode, Mode(100, true, 200));
                // Remote 99 below local gives test mode.
                Assert.Equal(HotFixMode.TestMode, Mode(99, false, 0));

                // The installed build has version code 100 and version "1.0.0".
                string file = Path.Combine(Host.Root, "v/Version.json");
                VersionInfo Load(int savedAppVersion)
                {
                    // Writes an encoded file with Version "0.9", the given AppVersion and a marker
                    // log, then loads it.
                    HelperJson.SaveEncyptJson(new VersionInfo { Version = "0.9", AppVersion = savedAppVersion, UpdateAppLog = "saved" }, file);
                    return vm.LoadLocalVersionInfo(file);
                }
                VersionInfo Saved()
                {
                    return HelperJson.DecyptToObject<VersionInfo>(File.ReadAllText(file));
                }
                // A missing file gives the build's values and, as the next check shows, is written
                // out with them.
                VersionInfo missing = vm.LoadLocalVersionInfo(Path.Combine(Host.Root, "none/Version.json"));
                Assert.Equal(new object[] { 100, "1.0.0" }, new object[] { missing.AppVersion, missing.Version });
                Assert.Equal(100, HelperJson.DecyptToObject<VersionInfo>(File.ReadAllText(Path.Combine(Host.Root, "none/Version.json"))).AppVersion);
                // Same AppVersion: the saved log is kept, but Version is taken from the build and
                // saved back.
                VersionInfo same = Load(100);
                Assert.Equal(new object[] { 100, "1.0.0", "saved" }, new object[] { same.AppVersion, same.Version, same.UpdateAppLog });
                Assert.Equal("1.0.0", Saved().Version);
                // Saved AppVersion below or above the build's both reset to the build's values,
                // drop the log and rewrite the file with 100.
                foreach (int other in new[] { 90, 110 })
                {
                    VersionInfo info = Load(other);
                    Assert.Equal(new object[] { 100, "1.0.0", null }, new object[] { info.AppVersion, info.Version, info.UpdateAppLog });
                    Assert.Equal(100, Saved().AppVersion);
                }
                // An undecodable file still yields 100 but is left on disk unchanged.
                File.WriteAllText(file, "not an encoded file");
                Assert.Equal(100, vm.LoadLocalVersionInfo(file).AppVersion);
                Assert.Equal("not an encoded file", File.ReadAllText(file));
            }
        }

        [Fact]
        public void ShownVersionAndDownloadPrefix()
        {
            using (Host host = new Host())
            {
                VersionManager vm = VersionManager.Instance;
                // Before anything is fetched the fourth to sixth fields are 0.
                Assert.Equal("1.0.0.0.0.0.1", vm.RefreshShowVersion());
                vm.RemoteCommonResConfig = new ResConfig { ResVersion = 3 };
                // Common ResVersion 3 fills the fifth field.
                Assert.Equal("1.0.0.0.3.0.1", vm.RefreshShowVersion());
                vm.CodeJson = "{\"File\":\"code.lua\",\"Version\":\"5\"}";
                vm.RemoteGameResConfig = new ResConfig { ResVersion = 2 };
                // Code version 5 fills the fourth field and game ResVersion 2 the sixth.
                Assert.Equal("1.0.0.5.3.2.1", vm.RefreshShowVersion());
                Assert.Equal("1.0.0.5.3.2.1", vm.ShowVersion);
                // Nothing fetched this time: the kept resource version is shown.
                vm.CodeJson = null;
                vm.RemoteCommonResConfig = null;
                vm.RemoteGameResConfig = null;
                // With nothing fetched, the last values are kept.
                Assert.Equal("1.0.0.5.3.2.1", vm.RefreshShowVersion());

                string online = host.Cdn.BaseUrl;
                // In the online environment the prefix is the CDN's base URL.
                Assert.Equal(online, vm.DownloadUrlPrefix);
                // "beta/" is inserted after the prefix, and a URL that already has it is not
                // changed twice.
                Assert.Equal(online + "beta/android/x", vm.ReplaceUrlForOuterBeta(online + "android/x"));
                Assert.Equal(online + "beta/android/x", vm.ReplaceUrlForOuterBeta(online + "beta/android/x"));
                // Environment is a static setting; finally restores Online so it cannot leak into
                // later tests.
                try
                {
                    VersionManager.VersionSetter.Environment = EM_Environment.OuterBeta;
                    Assert.Equal(online + "beta/", vm.DownloadUrlPrefix);
                }
                finally
                {
                    VersionManager.VersionSetter.Environment = EM_Environment.Online;
                }
            }
        }
    }
}
