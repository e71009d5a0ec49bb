/*
 * Drives BRDataManager and the TalkingData managers the way the game does. It reads the records at
 * the socket fixture's collector and the calls listed by TalkingDataGA and TalkingDataAdTracking.
 * Each test gets a fresh Host and an empty TalkingDataGA.Calls. Arrived waits for the event
 * records a test expects, by id, after a count taken beforehand. Calls copies a call list under
 * its lock so the snapshot can be compared while other threads may still add to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BuryingPoint;
using BuryingPoint.Network;
using Eldeto;
using ETModel;
using Newtonsoft.Json;
using Stubs.Collector;
using Tests.BuryingPoint;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests.ETModel
{
    /// <summary>
    /// BRDataManager's records and the TalkingData calls. SocketManager is one per process and the
    /// socket fixture owns its connection, so the records arrive at that fixture's collector.
    /// Init itself is not started here: its OnDestroy closes the process's socket for good.
    /// </summary>
    [Collection("socket")]
    public sealed class AnalyticsTests : IDisposable
    {
        private readonly ConnectedSocket socket;
        private readonly Host host;

        public AnalyticsTests(ConnectedSocket socket)
        {
            this.socket = socket;
            host = new Host();
            // The call list is locked wherever it is read, so it is cleared under the same lock.
            lock (TalkingDataGA.Calls)
            {
                TalkingDataGA.Calls.Clear();
            }
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>The event records (6/18) with these ids that arrive after the first `before` records.</summary>
        private List<CollectorRecord> Arrived(int before, params string[] ids)
        {
            // Keeps only records past the starting count with sub id 18 and a listed id; a
            // repeated id, such as two button_click entries, counts twice toward ids.Length.
            Func<List<CollectorRecord>> mine = () => socket.Collector.Records.Skip(before).Where(r => r.SubId == 18 && ids.Contains(r.EventId)).ToList();
            // On timeout the shorter list is returned, and the caller's asserts fail on it.
            TestLog.WaitFor(() => mine().Count >= ids.Length);
            return mine();
        }

        private static List<string> Calls(List<string> calls)
        {
            lock (calls)
            {
                return new List<string>(calls);
            }
        }

        [Fact]
        public void StartHandsOverTheLogPreparesTheLaunchAndConnectsToTheConfiguredCollector()
        {
            // The cached public IP that Start reads: its city code ends up in UserInfo, and its ip
            // and address in the launch record.
            PlayerPrefs.SetString(HelperPlatform.IpCacheKey, "{\"ip\":\"1.2.3.4\",\"addr\":\"深圳\",\"cityCode\":\"440300\"}");
            List<string> log = new List<string>();
            // Collects Unity log text, so the lines SocketManager writes through the logger
            // BRDataManager gives it can be checked.
            Application.logMessageReceived += (text, stack, type) => { lock (log) { log.Add(text); } };
            Log.SetDebugLevel(Log.EM_DebugLevel.Debug);

            // What Init.Start runs first.
            Singleton<BRDataManager>.Instance.Start();
            Singleton<TalkingDataManager>.Instance.Start();
            Singleton<TalkingDataAdManager>.Instance.Start();
            Singleton<TalkingDataManager>.Instance.LaunchBuryingPoint();

            Assert.Equal("440300", UserInfo.IpCityCode);
            Assert.Equal(string.Format("eventId=launch,mac={0},channel=1,deviceModel={1},deviceSystem={2},uid=0,ip=1.2.3.4,clientVer={3},extra={{\"cityCode\":\"440300\",\"address\":\"深圳\"}}",
                UserInfo.MachineNumber, UserInfo.DeviceBrandModel, UserInfo.DeviceSysVer, VersionManager.Instance.ShowVersion ?? ""), Common.LaunchInfoBRMsg.ToString());
            // The socket is the fixture's already: SocketManager refuses, and says so through the
            // log it was handed, which now writes into the game's log.
            lock (log)
            {
                Assert.Contains("你已连接，请勿重复连接", log);
                // BRDataManager connects to the Host's collector, not the fixture's; because that
                // connect is refused, the records below still reach the fixture's collector.
                Assert.Contains(log, l => l.StartsWith("BRDataManager Start: connect 127.0.0.1:" + host.Collector.Port + " started = False"));
            }
            // The constructor emptied the list, so TalkingDataGA must hold exactly the start call
            // and the launch event.
            Assert.Equal(new[] { "OnStart LOCAL-TALKINGDATA-APP official", "OnEvent launch mac=" + UserInfo.MachineNumber + " uuid=" + UserInfo.UUID
                + " version=" + VersionManager.Instance.ShowVersion + " device=" + UserInfo.DeviceBrandModel + "_" + UserInfo.DeviceSysVer + " channel=1" }, Calls(TalkingDataGA.Calls));
            Assert.Equal("OnStart LOCAL-TALKINGDATA-AD official", Calls(TalkingDataAdTracking.Calls).Last());

            // Later records carry the public IP read at Start.
            int before = socket.Collector.Records.Count;
            BRDataManager.Instance.OnCommonCustomEvent("after_start");
            Assert.Equal("1.2.3.4", Arrived(before, "after_start").Single().Ip);
        }

        [Fact]
        public void EachCallArrivesAsARecordSentOffTheCallersThread()
        {
            // A separate instance, not the singleton, still sends through the one SocketManager.
            BRDataManager br = new BRDataManager();
            int before = socket.Collector.Records.Count;
            string[] ids = { "record_common", "record_custom", "custom_event", "record_named", "load_lua_success" };
            // SocketManager sends under lock(itself). Holding it here keeps every record back,
            // which a send on this thread would not (the lock is re-entrant).
            lock (SocketManager.Instance)
            {
                br.OnCommonCustomEvent("record_common");
                br.OnCustomEvent("record_custom", new Dictionary<string, string> { { "k", "v" } });
                // Without an event id, the 17 values go out under custom_event, each under its own
                // JSON key. The next call starts with its event id and fills only two fields.
                br.AddCustomEvent("ydf", "room", "mode", "props", "style", "1", "2", "3", "4", "5", "quit", "6", "7", "buff", "yes", "op", "open");
                br.AddCustomEvent("record_named", "cost", "1.50", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
                br.LoadLuaSuccess();
                // 300 ms gives a sending thread time to deliver if it could; nothing may arrive
                // while the lock is held.
                Thread.Sleep(300);
                Assert.Empty(socket.Collector.Records.Skip(before).Where(r => ids.Contains(r.EventId)));
            }

            List<CollectorRecord> records = Arrived(before, ids);
            // Once the lock is released, the records arrive in call order.
            Assert.Equal(ids, records.Select(r => r.EventId));
            Assert.Equal(new[]
            {
                "",
                "{\"k\":\"v\"}",
                "{\"userYdf\":\"ydf\",\"roomName\":\"room\",\"gameMode\":\"mode\",\"battleProps\":\"props\",\"battleStyle\":\"style\",\"ranking\":\"1\",\"remainingPopulation\":\"2\",\"time\":\"3\",\"killCount\":\"4\",\"gameSpeed\":\"5\",\"quitReason\":\"quit\",\"spendsTime\":\"6\",\"dropTowerTime\":\"7\",\"buff\":\"buff\",\"taskCompleted\":\"yes\",\"operatingRoom\":\"op\",\"ywOpenId\":\"open\"}",
                "{\"userYdf\":\"cost\",\"roomName\":\"1.50\"}",
                ""
            }, records.Select(r => r.Extra));
            CollectorRecord first = records[0];
            // Device fields come from UserInfo, the channel from ChannelSortUtil as a ushort, and
            // a null ShowVersion goes out as an empty string.
            Assert.Equal(new object[] { UserInfo.MachineNumber, (ushort)ChannelSortUtil.ChannelId, UserInfo.DeviceBrandModel, UserInfo.DeviceSysVer, VersionManager.Instance.ShowVersion ?? "" },
                new object[] { first.Mac, first.Channel, first.DeviceModel, first.DeviceSystem, first.ClientVersion });

            TalkingDataManager.Instance.OnCommonCustomEvent("td_common");
            TalkingDataManager.Instance.OnCustomEvent("td_custom", new Dictionary<string, object> { { "n", 3 } });
            TalkingDataManager.Instance.OnDestroy();
            // The common event adds mac, uuid and version to the TalkingData call, and OnDestroy
            // ends with OnEnd.
            Assert.Equal(new[] { "OnEvent td_common mac=" + UserInfo.MachineNumber + " uuid=" + UserInfo.UUID + " version=" + VersionManager.Instance.ShowVersion, "OnEvent td_custom n=3", "OnEnd" },
                Calls(TalkingDataGA.Calls));
        }

        [Fact]
        public void ConfirmPanelClicksAndEventPointsAreRecordedThroughBRDataManager()
        {
            // Starts the game on the host so the confirm panel can be shown and found through
            // UIComponent.
            TestLog.StartGame(host);
            int before = socket.Collector.Records.Count;

            DialogMgr.ShowConfirmViewTwoBtn("two", () => { }, () => { });
            Transform panel = Game.Scene.GetComponent<UIComponent>().Get("Panel_Confirm").GameObject.transform;
            // Pressing the left button of a two-button dialog records button_click with buttonId
            // 1001, and the right button 1002, both under moduleId 1 and viewId 2.
            panel.Find("Button_Left").GetComponent<Button>().onClick.Invoke();
            DialogMgr.ShowConfirmViewTwoBtn("two", () => { }, () => { });
            panel.Find("Button_Right").GetComponent<Button>().onClick.Invoke();
            // The ids go out as numbers (HOTFIX 2, TIP 1, the event 2001, NONE 0) and the download
            // result as its name, TimeOut.
            CommonManager.EventBuryingPoint(BuryingID.EM_ModuleId.HOTFIX, BuryingID.EM_ViewId.TIP, BuryingID.EM_EventId.HOTFIX_DOWNLOAD_APK_FAIL, BuryingID.EM_ViewId.NONE, "des", HttpDownloadResult.TimeOut);

            // The repeated id makes Arrived wait for three records.
            List<CollectorRecord> records = Arrived(before, "button_click", "button_click", "hotfix_download_apk_fail");
            Assert.Equal(new[]
            {
                "button_click {\"moduleId\":\"1\",\"viewId\":\"2\",\"buttonId\":\"1001\",\"button\":\"CONFIRMVIEW_click_left\",\"des\":\"\"}",
                "button_click {\"moduleId\":\"1\",\"viewId\":\"2\",\"buttonId\":\"1002\",\"button\":\"CONFIRMVIEW_click_right\",\"des\":\"\"}",
                "hotfix_download_apk_fail {\"moduleId\":\"2\",\"viewId\":\"1\",\"eventId\":\"2001\",\"toViewId\":\"0\",\"des\":\"des\",\"param\":\"TimeOut\"}"
            }, records.Take(3).Select(r => r.EventId + " " + r.Extra));
        }

        /// <summary>
        /// extra is the table's JSON, escaped and in GBK, cut at its 480-byte cap; empty fields
        /// stay out of AddCustomEvent's JSON and a missing table sends no extra.
        /// </summary>
        [Fact]
        public void ExtraIsTheFieldsJsonWithinItsCap()
        {
            int before = socket.Collector.Records.Count;
            Dictionary<string, string> quoted = new Dictionary<string, string> { { "说明", "a \"quoted\" 中文\n" } };
            BRDataManager.Instance.OnCustomEvent("rule_json", quoted);
            BRDataManager.Instance.OnCustomEvent("rule_null", null);
            BRDataManager.Instance.OnCustomEvent("rule_cap", new Dictionary<string, string> { { "long", new string('x', 600) } });
            BRDataManager.Instance.AddCustomEvent("rule_empty", "", null, "mode", "", "", "", "", "", "", "", "", "", "", "", "", "", "id");

            List<CollectorRecord> records = Arrived(before, "rule_json", "rule_null", "rule_cap", "rule_empty");
            // The quotes, newline and Chinese survive a round trip through JsonConvert, so the
            // extra is valid JSON.
            Assert.Equal(quoted, JsonConvert.DeserializeObject<Dictionary<string, string>>(records[0].Extra));
            Assert.Equal("", records[1].Extra);
            // The prefix {"long":" is 9 bytes, leaving 471 of the 600 x characters within the
            // 480-byte cap; the cut JSON is left unclosed.
            Assert.Equal("{\"long\":\"" + new string('x', 480 - 9), records[2].Extra);
            // The empty and null fields are left out, so only gameMode and ywOpenId remain.
            Assert.Equal("{\"gameMode\":\"mode\",\"ywOpenId\":\"id\"}", records[3].Extra);
        }
    }
}
