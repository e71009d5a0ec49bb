/*
 * Runs the startup flow through Init on a Host with a scene and a CDN. It checks which dialog,
 * text and button labels appear and what each press does: quit, retry, download the package or
 * resume the resource download. Network state, quit requests and opened URLs are set and read on
 * Player, and fetched files are counted from the CDN's request list. Each test builds its own Host
 * and clears TalkingDataGA.Calls first, so Called only sees analytics calls made during that test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ETModel;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests.ETModel
{
    /// <summary>
    /// The confirm dialog, the downloading panel and the download-failure handling, started as the
    /// program starts them (Init, BundleHelper's flow, events run by name) over the Unity and CDN
    /// stand-ins; buttons are pressed through their onClick.
    /// </summary>
    public sealed class DialogTests : IDisposable
    {
        private readonly Host host;

        public DialogTests()
        {
            lock (TalkingDataGA.Calls)
            {
                TalkingDataGA.Calls.Clear();
            }
            host = new Host();
            host.MakeScene();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        private static GameObject Panel(string type = "Panel_Confirm")
        {
            // Null when the scene has no UIComponent or no panel of that type is registered.
            UI ui = Game.Scene.GetComponent<UIComponent>()?.Get(type);
            return ui == null ? null : ui.GameObject;
        }

        /// <summary>
        /// Shown needs the panel to exist and to be active.
        /// </summary>
        private static bool Shown() => Panel() != null && Panel().activeSelf;
        private static string Content() => Panel().transform.Find("Content_Text").GetComponent<Text>().text;
        private static string Label(string button) => Panel().transform.Find(button + "/Text").GetComponent<Text>().text;
        private static void Press(string button) => Panel().transform.Find(button).GetComponent<Button>().onClick.Invoke();
        /// <summary>
        /// Matches by suffix, so a bare file name counts requests for it from every directory.
        /// </summary>
        private int Asked(string path) => host.Cdn.Requests.Count(r => r.EndsWith(path));

        private static bool Called(string text)
        {
            lock (TalkingDataGA.Calls)
            {
                return TalkingDataGA.Calls.Any(c => c.Contains(text));
            }
        }

        /// <summary>
        /// Adds Init as the scene does. Continuations go to the frame's thread as on Unity's main
        /// thread: the context Init sets in its async Start is undone when Start returns.
        /// </summary>
        private void Start()
        {
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            host.StartInit();
        }

        /// <summary>Init started without network: the flow stops at its dialog, the game is set up.</summary>
        private void StartOffline()
        {
            Player.Reachability = NetworkReachability.NotReachable;
            Start();
            Assert.True(Host.RunUntil(Shown, 10));
        }

        [Fact]
        public void ConfirmEvents_ShowTheirDialogs()
        {
            StartOffline();
            Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            // One button: the text carries the error, the only button quits.
            Game.EventSystem.Run("ShowConfirmView2", "LoadHotfixLuaExp", "boom");
            // The one-button form shows code 210010 with the error text and hides the left button.
            Assert.Contains("210010,boom", Content());
            Assert.False(Panel().transform.Find("Button_Left").gameObject.activeSelf);
            Assert.Equal("确定", Label("Button_Right"));
            Assert.True(Called("update_show_confirm2 eventId=LoadHotfixLuaExp des=boom"));
            Press("Button_Right");
            Assert.False(Shown());
            Assert.True(Player.QuitRequested);
            // Reset so the next press's quit request is seen on its own.
            Player.QuitRequested = false;

            // Two buttons: left quits (and closes first).
            Game.EventSystem.Run("ShowConfirmView2", "DownloadResAndInitExp", "x");
            Assert.True(Shown());
            Assert.Contains("210008", Content());
            Assert.Equal("取消", Label("Button_Left"));
            Assert.Equal("确定", Label("Button_Right"));
            Press("Button_Left");
            Assert.False(Shown());
            Assert.True(Player.QuitRequested);
            Player.QuitRequested = false;

            // HttpError: the text of its result with "ErrCode_StatusCode"; the button quits.
            HttpDownloadResultInfo info = new HttpDownloadResultInfo
            {
                Response = new WebRequestResponse(false, 404L, "Not Found"),
                ErrCode = 3,
                StatusCode = 404,
                Result = HttpDownloadResult.WebNotFound
            };
            Game.EventSystem.Run("HttpError", info);
            // The code pair is ErrCode 3 and StatusCode 404; the analytics call also carries the
            // response text.
            Assert.Equal("资源不存在（3_404），请稍后再试。", Content());
            Assert.True(Called("update_http_error errCode=3 err=HttpError_3_404_Not Found"));
            Press("Button_Right");
            Assert.False(Shown());
            Assert.True(Player.QuitRequested);

            // A timed dialog closes as the left button; a newer SetView drops the older timer.
            int left = 0;
            int right = 0;
            // The handler after the text is the right button's and the last is the left's, as the
            // presses later in this test show. SetView below replaces both with leftBtn and
            // rightBtn.
            UIConfirmComponent confirm = DialogMgr.ShowConfirmViewTwoBtn("timed", () => right++, () => left++);
            var leftBtn = new UIConfirmComponent.FelxibleButtonInfo { Handler = () => left++ };
            var rightBtn = new UIConfirmComponent.FelxibleButtonInfo { CloseViewBeforeHandler = true };
            // The last argument is the timeout, 0.3 s.
            confirm.SetView("timed", UIConfirmComponent.ViewType.TwoBtn, leftBtn, rightBtn, "", true, TextAnchor.MiddleCenter, 0.3f);
            confirm.SetView("untimed", UIConfirmComponent.ViewType.TwoBtn, leftBtn, rightBtn);
            // 1.5 s of frames, five times the dropped timeout, shows the older timer never fires.
            Host.RunUntil(() => false, 1.5f);
            Assert.True(Shown());
            confirm.SetView("timed", UIConfirmComponent.ViewType.TwoBtn, leftBtn, rightBtn, "", true, TextAnchor.MiddleCenter, 0.3f);
            // Timing out acts as the left button, so left reaches 1; rightBtn has no handler yet,
            // so right stays 0.
            Assert.True(Host.RunUntil(() => !Shown(), 5));
            Assert.Equal(1, left);
            Assert.Equal(0, right);

            // A right click ends the timeout: the left choice does not follow it.
            rightBtn.Handler = () => right++;
            confirm.SetView("timed", UIConfirmComponent.ViewType.TwoBtn, leftBtn, rightBtn, "", true, TextAnchor.MiddleCenter, 0.3f);
            Press("Button_Right");
            // A second of frames leaves time for the 0.3 s timer to fire, had the press not ended
            // it.
            Host.RunUntil(() => false, 1f);
            Assert.Equal(new[] { 1, 1 }, new[] { left, right });

            // A left handler that shows the dialog again keeps the new dialog's left handler.
            DialogMgr.ShowConfirmViewTwoBtn("first", () => { }, () => DialogMgr.ShowConfirmViewTwoBtn("second", () => { }, () => left++));
            Press("Button_Left");
            Assert.Equal("second", Content());
            Press("Button_Left");
            Assert.Equal(2, left);
        }

        [Fact]
        public void DownloadingPanel_ShowsSizeSpeedAndPercent()
        {
            StartOffline();
            Game.EventSystem.Run("DownloadingBegin");
            GameObject panel = Panel("Panel_Downloading");
            UIDownloadingComponent view = Game.Scene.GetComponent<UIComponent>().Get("Panel_Downloading").GetComponent<UIDownloadingComponent>();
            Func<string, string> text = name => panel.transform.Find(name).GetComponent<Text>().text;
            // Opening the panel also sets the check tip's text.
            Assert.Equal("正在更新资源...", GameObject.Find("Canvas/UGUIPanels/Panels/CheckTip/Text_Content").GetComponent<Text>().text);

            // Under a second since the start: no speed yet.
            view.SetProgress(512000, 2048000, 25);
            Assert.Equal("已下载 0.49M/1.95M", text("Text_down"));
            Assert.Equal("25%", text("Text_progress"));
            Assert.Equal("", text("Text_speed"));

            // More than a second after the panel began, so a speed can be shown.
            Thread.Sleep(1100);
            // Here the total, 819200, is under 1 MiB, so both sizes show in KB: 614400/1024 = 600
            // and 819200/1024 = 800.
            view.SetProgress(614400, 819200, 75);
            Assert.Equal("已下载 600KB/800KB", text("Text_down"));
            Assert.Equal("75%", text("Text_progress"));
            Assert.Matches("^下载速度 [1-9][0-9]*KB/s$", text("Text_speed"));

            Game.EventSystem.Run("DownloadingFinish");
            // Finishing removes the panel, so Panel returns null.
            Assert.Null(Panel("Panel_Downloading"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Xiaomi_OnMobileData_OverTheFlowLimit_AsksBeforeDownloading(bool firstLaunch)
        {
            // Gives the xiaomi channel its own copy of the official CDN tree.
            string official = Path.Combine(Host.Root, "cdn/android/official");
            foreach (string file in Directory.GetFiles(official, "*", SearchOption.AllDirectories))
            {
                string to = file.Replace("/official/", "/xiaomi/");
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            string info = Path.Combine(Host.Root, "Resources/Config/InfoConfig.json");
            // Switches the channel to xiaomi and replaces the configured 52428800 with 10, so any
            // resource download is over the limit.
            File.WriteAllText(info, File.ReadAllText(info).Replace("\"official\"", "\"xiaomi\"").Replace("52428800", "10"));
            // FullSpeed is set only when this is not the first launch; both cases must still ask.
            if (!firstLaunch)
            {
                PlayerPrefs.SetInt("FullSpeed", 1);
            }
            Player.Reachability = NetworkReachability.ReachableViaCarrierDataNetwork;

            Start();
            Assert.True(Host.RunUntil(Shown, 10));
            // A few more frames show that no bundle request follows the dialog on its own.
            Host.RunUntil(() => false, 0.3f);
            Assert.Equal("当前使用移动数据网络，更新资源会消耗流量，是否继续下载？", Content());
            // The game config has been fetched, but no bundle until the player agrees.
            Assert.True(Asked("xiaomi/100/game/game.json") > 0);
            Assert.Equal(0, Asked("ui_main.assetbundle"));

            Press("Button_Right");
            Assert.True(Host.RunUntil(() => Lunity.LuaManager.Instance != null, 10));
            // Agreeing downloads the bundle exactly once and reaches Lua without quitting.
            Assert.Equal(1, Asked("xiaomi/100/common/ui_main.assetbundle"));
            Assert.False(Player.QuitRequested);
        }

        [Fact]
        public void FirstLaunch_FailedDownloadShowsItsOwnDialog_RetryRecovers()
        {
            string code = Path.Combine(Host.Root, "cdn/android/official/100/code/code.lua");
            // With code.lua moved away the CDN answers 404, which the first launch shows as
            // 210006_404.
            File.Move(code, code + ".away");
            Start();
            Assert.True(Host.RunUntil(Shown, 10));
            Host.RunUntil(() => false, 0.3f);
            Assert.Equal("资源不存在（210006_404），请稍后再试。", Content());

            // Back on the CDN: the retry (what the retry buttons run) downloads it and loads Lua.
            File.Move(code + ".away", code);
            // Hiding first lets the last assert show that the retry raised no new dialog.
            DialogMgr.HideConfirmPanel();
            Init.Instance.DownloadResAndInit();
            Assert.True(Host.RunUntil(() => Lunity.LuaManager.Instance != null, 10));
            Assert.False(Shown());
        }

        [Fact]
        public void NoNetworkAtStart_ConnectRetriesOnceOnline()
        {
            StartOffline();
            Assert.Equal("当前没有网络连接，请连接网络后重试。", Content());
            Assert.Equal("连接网络", Label("Button_Right"));

            // Still offline: the dialog stays open and nothing is fetched.
            Press("Button_Right");
            Host.RunUntil(() => false, 0.3f);
            Assert.True(Shown());
            Assert.Equal(0, Asked("Version.json"));

            Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Press("Button_Right");
            // Online, the press closes the dialog at once and the flow fetches Version.json.
            Assert.False(Shown());
            Assert.True(Host.RunUntil(() => Asked("Version.json") > 0, 10));
            Assert.False(Player.QuitRequested);
        }

        [Fact]
        public void DownloadFailures_ShowTheirDialogByCode()
        {
            StartOffline();
            Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            // Configs (210005): reported to analytics, one button that quits.
            CommonManager.HttpDownloadError(new WebRequestResponse(false, 500L, "HTTP/1.1 500 Internal Server Error") { extendCode = 210003L }, 210005);
            Assert.True(Called("update_http_result code=210005 errCode=210003 err=HttpDResult210005_210003_500_HTTP/1.1 500 Internal Server Error"));
            Assert.Equal("网络请求出错（210003_500），请稍后再试。", Content());
            Assert.Equal("确定", Label("Button_Right"));
            Press("Button_Right");
            Assert.True(Player.QuitRequested);
            Player.QuitRequested = false;

            // Version file missing (210000, 404): quit only.
            CommonManager.HttpDownloadError(new WebRequestResponse(false, 404L, "HTTP/1.1 404 Not Found") { extendCode = 210000L }, 210000);
            Assert.Equal("资源不存在（210000_404），请稍后再试。", Content());
            // For the version stage with a 404, the one button is the quit label and it quits.
            Assert.Equal("退出", Label("Button_Right"));
            Press("Button_Right");
            Assert.True(Player.QuitRequested);
            Player.QuitRequested = false;

            // App package without network (211002): the button downloads the package again.
            Directory.CreateDirectory(Path.Combine(Host.Root, "cdn/app"));
            File.WriteAllText(Path.Combine(Host.Root, "cdn/app/app.apk"), "package");
            // Gives UpdateApp a package URL the CDN serves from cdn/app.
            VersionManager.Instance.RemoteVersionInfo = new VersionInfo { AppVersion = 101, Url = host.Cdn.BaseUrl + "app/app.apk" };
            Player.Reachability = NetworkReachability.NotReachable;
            AppDownloadHelper.UpdateApp(101);
            // Offline, UpdateApp shows the no-network text with 0_0 as its codes.
            Assert.Equal("网络未连接（0_0），请检查网络后重试。", Content());
            Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Press("Button_Right");
            // Back online, the press downloads the package again and opens it under apk/, named
            // with the identifier and version 101.
            Assert.True(Host.RunUntil(() => Player.OpenedUrls.Any(u => u.EndsWith("apk/com.Company.ProductName_101.apk")), 10));

            // Version request failed (210000) for want of network: the button runs DownloadResAndInit again.
            VersionManager.Instance.RemoteVersionInfo = null;
            Player.Reachability = NetworkReachability.NotReachable;
            Game.EventSystem.Run("HttpDownloadResult", new HttpDownloadResultInfo { Response = new WebRequestResponse(false), Result = HttpDownloadResult.NoNetwork }, 210000);
            Assert.Equal("网络未连接（0_0），请检查网络后重试。", Content());
            Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Press("Button_Right");
            Assert.True(Host.RunUntil(() => Asked("Version.json") > 0, 10));
            Assert.False(Player.QuitRequested);
        }

        [Fact]
        public void AppPackageFailures_RetryThreeTimes_ThenAppDownloadExp()
        {
            StartOffline();
            Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            DialogMgr.HideConfirmPanel();
            // The URL names a file the CDN does not have, so every attempt fails.
            VersionManager.Instance.RemoteVersionInfo = new VersionInfo { AppVersion = 101, Url = host.Cdn.BaseUrl + "app/missing.apk" };

            AppDownloadHelper.UpdateApp(101);
            Assert.True(Host.RunUntil(Shown, 15));
            // Four requests are one attempt and three retries; only then does the AppDownloadExp
            // dialog show 211002.
            Assert.Equal(4, Asked("app/missing.apk"));
            Assert.Equal("更新出现错误(211002)，是否重试？", Content());
            Assert.True(Called("update_show_confirm eventId=AppDownloadExp"));

            // Retry starts a new round of attempts; quit quits.
            Press("Button_Right");
            // Retry sends requests beyond the first four and ends at the same dialog.
            Assert.True(Host.RunUntil(() => Asked("app/missing.apk") > 4, 5));
            Assert.True(Host.RunUntil(Shown, 15));
            Press("Button_Left");
            Assert.True(Player.QuitRequested);
        }

        /// <summary>The remote version file: app 101 of 50 MB, the package beside it on the CDN.</summary>
        private void RemoteVersion(int minCapable)
        {
            string dir = Path.Combine(Host.Root, "cdn/android/official");
            File.WriteAllText(Path.Combine(dir, "app.apk"), "package");
            // Written under 100/; with MinCapableVersion 101 the flow shows the forced dialog,
            // with 100 the optional one. AppSize 52428800 / 1048576 gives the 50.0M in the text.
            File.WriteAllText(Path.Combine(dir, "100/Version.json"), "{\"Version\": \"1.0.1\", \"AppVersion\": 101, \"ForceUpdate\": false, " +
                "\"MinCapableVersion\": " + minCapable + ", \"UpdateAppLog\": \"\", \"AppSize\": 52428800, " +
                "\"Url\": \"" + host.Cdn.BaseUrl + "android/official/app.apk\", \"ResConfig\": null}");
        }

        [Fact]
        public void ForcedUpdate_UpdateDownloadsPackage_QuitDeletesIt()
        {
            RemoteVersion(101);
            Start();
            Assert.True(Host.RunUntil(Shown, 10));
            Assert.Equal("发现新版本（50.0M），请更新后继续游戏。", Content());
            Assert.Equal("退出", Label("Button_Left"));
            Assert.Equal("更新", Label("Button_Right"));
            // The forced dialog holds back the resource download, so common.json is not fetched
            // yet.
            Assert.Equal(0, Asked("common/common.json"));

            Press("Button_Right");
            // The package lands in the persistent apk directory, named by identifier and version
            // 101, and is opened through its file URL.
            string apk = Path.Combine(Player.PersistentDataPath, "apk", Application.identifier + "_101.apk");
            Assert.True(Host.RunUntil(() => Player.OpenedUrls.Contains("file://" + apk), 10));
            Assert.Equal("package", File.ReadAllText(apk));

            // With an update log, the log is the text, left-aligned; quit deletes the package.
            VersionManager.Instance.RemoteVersionInfo.UpdateAppLog = "1. new\\n2. fixes";
            Game.EventSystem.Run("ShowConfirmView", "AppFullForceUpdate");
            Assert.Equal("1. new\n2. fixes", Content());
            Assert.Equal(TextAnchor.MiddleLeft, Panel().transform.Find("Content_Text").GetComponent<Text>().alignment);
            Press("Button_Left");
            // Quitting deletes the downloaded package.
            Assert.False(File.Exists(apk));
            Assert.True(Player.QuitRequested);
        }

        [Fact]
        public void OptionalUpdate_ContinueResumes_DontRemindSkipsNextTime()
        {
            RemoteVersion(100);
            Start();
            Assert.True(Host.RunUntil(Shown, 10));
            Assert.Equal("发现新版本（50.0M），是否立即更新？", Content());
            Assert.Equal("继续游戏", Label("Button_Left"));
            Assert.Equal("立即更新", Label("Button_Right"));
            Toggle toggle = Panel().transform.Find("Toggle").GetComponent<Toggle>();
            Assert.True(toggle.gameObject.activeSelf);
            Assert.False(toggle.isOn);

            // Clicking the toggle sets the don't-remind choice, which continue then reports as
            // noMoreTip=True.
            toggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
            Press("Button_Left");
            Assert.False(Shown());
            // Continue resumes the resource download, so common.json is fetched.
            Assert.True(Host.RunUntil(() => Asked("common/common.json") > 0, 10));
            Assert.True(Called("alter_update_click_continue") && Called("noMoreTip=True"));

            // The next time the optional update comes up for this installed version: no dialog.
            Host.RunUntil(() => false, 1);
            DialogMgr.HideConfirmPanel();
            // Cleared, so the assert below shows ShowConfirmView setting it again when it skips
            // the dialog.
            BundleHelper.ContinueGameWhileAppFullForceUpdate = false;
            Game.EventSystem.Run("ShowConfirmView", "AppFullAlterUpdate");
            Assert.False(Shown());
            Assert.True(BundleHelper.ContinueGameWhileAppFullForceUpdate);
            lock (TalkingDataGA.Calls)
            {
                // The view event went out once, for the first dialog; the skipped one adds none.
                Assert.Equal(1, TalkingDataGA.Calls.Count(c => c.StartsWith("OnEvent alter_update_view")));
            }
        }
    }
}
