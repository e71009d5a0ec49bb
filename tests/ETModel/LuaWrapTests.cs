/*
 * Runs Lua scripts against C# wraps and checks the effects on C#. For calls that report events,
 * the check is the records that reach the shared socket fixture's collector. Each test gets its
 * own LuaState and Host, built in the constructor and disposed afterwards. The collector lives for
 * the whole "socket" collection, so it still holds records from earlier tests. Tests therefore
 * note the record count before acting and look only past it, filtered to SubId 18 and their own
 * "lua_" ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using ETModel;
using LuaInterface;
using Lunity;
using Stubs.Collector;
using Tests.BuryingPoint;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityHost;
using Xunit;

namespace Tests.ETModel
{
    /// <summary>
    /// Lua scripts calling the six wraps through a LuaState bound as LuaManager binds it. The
    /// BRDataManager records arrive at the socket fixture's collector (SocketManager is one per process).
    /// </summary>
    [Collection("socket")]
    public sealed class LuaWrapTests : IDisposable
    {
        /// <summary>
        /// Shared by every test in the collection; never disposed here.
        /// </summary>
        private readonly ConnectedSocket socket;
        private readonly Host host;
        /// <summary>
        /// A new LuaState per test, so globals set by one script cannot leak into the next test.
        /// </summary>
        private readonly LuaState lua = new LuaState();

        public LuaWrapTests(ConnectedSocket socket)
        {
            this.socket = socket;
            host = new Host();
            lua.Start();
            // Registers the wrap globals that the scripts below call, such as
            // ETModel.BRDataManager and ChannelSortUtil.
            LuaBinder.Bind(lua);
        }

        public void Dispose()
        {
            lua.Dispose();
            host.Dispose();
        }

        /// <summary>
        /// Returns this test's "lua_" records that arrived after the first before records, waiting
        /// until at least count are there; the wait's result is not checked, so a timeout just
        /// returns what has come.
        /// </summary>
        private List<CollectorRecord> Arrived(int before, int count)
        {
            Func<List<CollectorRecord>> mine = () => socket.Collector.Records.Skip(before).Where(r => r.SubId == 18 && r.EventId.StartsWith("lua_")).ToList();
            TestLog.WaitFor(() => mine().Count >= count);
            return mine();
        }

        [Fact]
        public void LuaManagerRunsTheEntryThatCodeJsonNames()
        {
            Directory.CreateDirectory(PathHelper.AppResPersistentPath);
            // The entry script sends one event whose id the assertion looks for.
            File.WriteAllText(Path.Combine(PathHelper.AppResPersistentPath, "entry_test.lua"), "ETModel.BRDataManager.New():OnCommonCustomEvent('lua_entry_test')");
            // CodeJson's File names the script LuaManager runs from the persistent resource
            // folder.
            VersionManager.Instance.CodeJson = "{\"File\":\"entry_test.lua\",\"MD5\":\"\",\"Size\":0}";
            int before = socket.Collector.Records.Count;
            new GameObject("Lua").AddComponent<LuaManager>();
            // One frame after adding LuaManager is enough for the entry script to have run and
            // sent its event.
            Player.Frame(0.02f);
            Assert.Equal("lua_entry_test", Arrived(before, 1).Single().EventId);
        }

        [Fact]
        public void BRDataManagerWrap_NewAndItsFourMethods()
        {
            // The Dictionary given to Lua as t is sent as JSON, {"k":"v"}, in the record's Extra.
            lua["t"] = new Dictionary<string, string> { { "k", "v" } };
            int before = socket.Collector.Records.Count;
            lua.DoString(@"
                local m = ETModel.BRDataManager.New()
                m:OnCommonCustomEvent('lua_common')
                m:OnCustomEvent('lua_custom', t)
                m:AddCustomEvent('lua_3', 'b', 'c')
                m:AddCustomEvent('lua_17', '2', '3', '4', '5', '6', '7', '8', '9', '10', '11', '12', '13', '14', '15', '16', '17')
                m:LoadLuaSuccess()");
            // AddCustomEvent records carry the id "custom_event" with the Lua name inside Extra,
            // so both places are searched.
            Func<CollectorRecord, bool> ours = r => r.SubId == 18 && (r.EventId.StartsWith("lua_") || r.Extra.Contains("lua_"));
            // Waits for four records: the two custom-event calls and the two AddCustomEvent calls.
            Assert.True(TestLog.WaitFor(() => socket.Collector.Records.Skip(before).Count(ours) >= 4));
            // The arguments after the first become JSON fields in a fixed order, with the first
            // under userYdf; a common event has an empty Extra, hence the trailing space.
            Assert.Equal(new[]
            {
                "lua_common ",
                "lua_custom {\"k\":\"v\"}",
                "custom_event {\"userYdf\":\"lua_3\",\"roomName\":\"b\",\"gameMode\":\"c\"}",
                "custom_event {\"userYdf\":\"lua_17\",\"roomName\":\"2\",\"gameMode\":\"3\",\"battleProps\":\"4\",\"battleStyle\":\"5\",\"ranking\":\"6\",\"remainingPopulation\":\"7\",\"time\":\"8\",\"killCount\":\"9\",\"gameSpeed\":\"10\",\"quitReason\":\"11\",\"spendsTime\":\"12\",\"dropTowerTime\":\"13\",\"buff\":\"14\",\"taskCompleted\":\"15\",\"operatingRoom\":\"16\",\"ywOpenId\":\"17\"}",
            }, socket.Collector.Records.Skip(before).Where(ours).Select(r => r.EventId + " " + r.Extra));
            // LoadLuaSuccess sends its own record, which may arrive after the four.
            Assert.True(TestLog.WaitFor(() => socket.Collector.Records.Skip(before).Any(r => r.EventId == "load_lua_success")));
        }

        [Fact]
        public void CommonManagerWrap_GetSettingConfigKeepsTheFetchedFile()
        {
            TestLog.StartGame(host);
            // VersionManager keeps the first VersionSetter it loads for the process: point it here.
            VersionManager.VersionSetter.Environment = EM_Environment.Online;
            // The fetch goes to the host's local CDN, which serves Setting.json.
            VersionManager.VersionSetter.UrlPrefix = "http://127.0.0.1:" + host.Cdn.Port + "/";
            string dir = Path.Combine(Host.Root, "setting");
            lua["dir"] = dir;
            SynchronizationContext context = SynchronizationContext.Current;
            // Awaits inside GetSettingConfig resume through this context, which the polling loop
            // pumps; the previous context is put back in finally even if the wait fails.
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            try
            {
                lua.DoString("CommonManager.GetSettingConfig(dir, false)");
                Assert.True(Host.RunUntil(() =>
                {
                    OneThreadSynchronizationContext.Instance.Update();
                    // Each poll pumps both the context and the event system, so the fetch can move
                    // on to writing the file.
                    Game.EventSystem.Update();
                    return File.Exists(Path.Combine(dir, "Setting.json"));
                }, 10));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            // The written file matches the CDN copy byte for byte as text.
            Assert.Equal(File.ReadAllText(Path.Combine(Host.Root, "cdn/Setting.json")), File.ReadAllText(Path.Combine(dir, "Setting.json")));
        }

        [Fact]
        public void ChannelSortUtilWrap_FunctionsAndReadOnlyVars()
        {
            lua.DoString(@"
                local C = ChannelSortUtil
                vars = table.concat({ C.BundleId, tostring(C.IsThirdChannel), C.Channel, C.ChannelName, C.SDKName, C.ChannelId,
                    C.WebSendMacUrl, C.WebOppoPayCBUrl, C.WebOppoPayCBSandboxUrl }, '|')
                login = C.GetLoginChannel()
                query = C.ParseWebUrl('app://room/join?id=7&name=a%20b')
                local msg = C.ParseWebUrlToUniMsg('app://room/join?id=7&name=a%20b')
                parsed = msg.Scheme .. ' ' .. msg.Path
                args = msg.Args
                copyright = C.GetGameCopyRightNumber('lobby')
                wechat = C.OpenWeChat()
                readonly, err = pcall(function() C.ChannelId = 5 end)");
            string web = "http://127.0.0.1:" + host.Cdn.Port + "/web/";
            // The web URLs are the CDN address plus "/web/", and Channel comes out as the enum's
            // integer value.
            Assert.Equal(string.Join("|", Application.identifier, "false", ((int)EM_Channel.official).ToString(), "official", "official", "1", web + "send_mac", web + "oppo_pay_cb", web + "oppo_pay_cb_sandbox"), lua["vars"]);
            // Lua numbers come back as double, so the enum is compared as a double.
            Assert.Equal((double)EM_LoginChannel.Official, lua["login"]);
            // ParseWebUrl gives a NameValueCollection with percent-decoded values: "a%20b" becomes
            // "a b".
            Assert.Equal("a b", ((NameValueCollection)lua["query"])["name"]);
            // The scheme and the path are split at "://".
            Assert.Equal("app room/join", lua["parsed"]);
            Assert.Equal("7", ((Dictionary<string, string>)lua["args"])["id"]);
            Assert.Equal("软著登字第0000001号", lua["copyright"]);
            Assert.Equal(true, lua["wechat"]);
            Assert.Equal("weixin://", Player.OpenedUrls.Last());
            Assert.Equal(false, lua["readonly"]);
            // Assigning to ChannelId fails inside pcall and leaves the value at 1.
            Assert.Contains("property 'ChannelId' is read-only", (string)lua["err"]);
            Assert.Equal(1, ChannelSortUtil.ChannelId);
        }

        [Fact]
        public void ReferenceCollectorWrap_LooksUpAndRebuildsFromLua()
        {
            GameObject a = new GameObject("a");
            GameObject b = new GameObject("b");
            ReferenceCollector rc = new GameObject("rc").AddComponent<ReferenceCollector>();
            ReferenceCollector other = new GameObject("other").AddComponent<ReferenceCollector>();
            rc.data.Add(new ReferenceCollectorData { key = "a", gameObject = a });
            // A Transform stored under "t" shows the difference between the two getters.
            rc.data.Add(new ReferenceCollectorData { key = "t", gameObject = a.transform });
            rc.data.Add(new ReferenceCollectorData { key = "", gameObject = b });
            // A repeated "a" pointing at b; the first entry wins.
            rc.data.Add(new ReferenceCollectorData { key = "a", gameObject = b });
            lua["rc"] = rc;
            lua["other"] = other;
            lua.DoString(@"
                rc:OnAfterDeserialize()
                gotA = rc:GetObj('a')
                gotT = rc:GetObject('t')
                tAsGo = rc:GetObj('t')
                missing = rc:GetObject('none')
                same, diff = rc == rc, rc == other
                other.data = rc.data
                other:OnBeforeSerialize()
                other:OnAfterDeserialize()
                otherA = other:GetObj('a')");
            // GetObj returns only GameObjects; GetObject returns any stored object.
            Assert.Same(a, lua["gotA"]);
            Assert.Same(a.transform, lua["gotT"]);
            // The Transform under "t" is not a GameObject, so GetObj returns nil.
            Assert.Null(lua["tAsGo"]);
            Assert.Null(lua["missing"]);
            // Wrapped components compare equal only when they are the same object.
            Assert.Equal(true, lua["same"]);
            Assert.Equal(false, lua["diff"]);
            // One list now: the empty key and the repeated "a" are dropped, the first "a" kept.
            Assert.Same(rc.data, other.data);
            // OnBeforeSerialize rewrites the shared list in place, which is why rc.data shows the
            // result as well.
            Assert.Equal(new[] { "a", "t" }, other.data.Select(d => d.key));
            Assert.Same(a, lua["otherA"]);
        }

        [Fact]
        public void OnPressListenerWrap_HandlersSetFromLuaFireOnPointerEvents()
        {
            GameObject button = new GameObject("button");
            lua["go"] = button;
            lua.DoString(@"
                fired = ''
                l = OnPressListener.Get(go)
                sameListener = OnPressListener.Get(go) == l
                l.onDown = function(g, e) fired = fired .. 'down ' end
                l.onUp = function(g, e) fired = fired .. 'up ' end
                l.onCancle = function(g, e) fired = fired .. 'cancel ' end
                local click = function(g, e) fired = fired .. (g == go and 'click ' or 'wrong ') end
                l.onClick = click
                clickReadBack = l.onClick == click");
            OnPressListener listener = button.GetComponent<OnPressListener>();
            PointerEventData press = new PointerEventData();
            listener.OnPointerDown(press);
            listener.OnPointerUp(press);
            listener.OnPointerClick(press);
            press.eligibleForClick = false;
            // With eligibleForClick false, pointer-up calls onCancle instead of onUp.
            listener.OnPointerUp(press);
            lua["ev"] = press;
            // OnListen set to false stops the click handler, so only the "down" from this script
            // is added.
            lua.DoString("l:OnPointerDown(ev) l.OnListen = false l:OnPointerClick(ev) listening = l.OnListen");
            // Down, up and click from the first press, cancel from the second up, then the
            // script's down.
            Assert.Equal("down up click cancel down ", lua["fired"]);
            Assert.Equal(true, lua["sameListener"]);
            Assert.Equal(true, lua["clickReadBack"]);
            Assert.Equal(false, lua["listening"]);
        }

        [Fact]
        public void ParticleSystemDelayControllerWrap_PlaysAfterTheDelaySetFromLua()
        {
            GameObject fx = new GameObject("fx");
            ParticleSystem first = Host.Child(fx, "first").AddComponent<ParticleSystem>();
            ParticleSystem second = Host.Child(fx, "second").AddComponent<ParticleSystem>();
            lua["c"] = fx.AddComponent<ParticleSystemDelayController>();
            lua["p1"] = first;
            lua["p2"] = second;
            lua.DoString(@"
                c.DelayTimeSecond = 0.5
                c.DelayParticleSystems = { p1, p2 }
                c.PlayWithChildren = false
                c.StopWithChildren = false
                c:PlayParticleSystem()
                vars = table.concat({ tostring(c.DelayOnAwake), c.DelayTimeSecond, #c.DelayParticleSystems, tostring(c.PlayWithChildren), tostring(c.StopWithChildren) }, ' ')");
            // DelayOnAwake reads true although the script never set it, and the table of two
            // systems reads back with length 2.
            Assert.Equal("true 0.5 2 false false", lua["vars"]);
            Player.Frame(0.3f);
            // Only 0.3 s of the 0.5 s delay has passed.
            Assert.False(first.isPlaying);
            Player.Frame(0.3f);
            Player.Frame(0.02f);
            // Checked after one more short frame, so the exact frame in which play begins is not
            // pinned down.
            Assert.True(first.isPlaying && second.isPlaying);
            lua.DoString("c:StopParticleSystem()");
            // StopParticleSystem stops both listed systems at once, with no frame in between.
            Assert.False(first.isPlaying || second.isPlaying);
        }

        /// <summary>A wrong argument count or type is a Lua error that pcall catches; nothing is sent.</summary>
        [Fact]
        public void WrongArgumentsAreLuaErrors()
        {
            GameObject fx = new GameObject("fx");
            lua["c"] = fx.AddComponent<ParticleSystemDelayController>();
            lua["rc"] = new GameObject("rc").AddComponent<ReferenceCollector>();
            int before = socket.Collector.Records.Count;
            // Each try returns "ok" or the error text, in the order called, so errors[i] lines up
            // with expected[i].
            lua.DoString(@"
                local m = ETModel.BRDataManager.New()
                local function try(f) local ok, err = pcall(f) return ok and 'ok' or tostring(err) end
                errors = {
                    try(function() ETModel.BRDataManager.New(1) end),
                    try(function() m:AddCustomEvent('lua_bad', 'x') end),
                    try(function() m:AddCustomEvent('lua_bad', 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18) end),
                    try(function() m:OnCommonCustomEvent() end),
                    try(function() m:OnCustomEvent('lua_bad', { k = 'v' }) end),
                    try(function() m:AddCustomEvent('lua_bad', {}, 'c') end),
                    try(function() CommonManager.GetSettingConfig('', 'yes') end),
                    try(function() ChannelSortUtil.GetGameCopyRightNumber() end),
                    try(function() OnPressListener.Get('button') end),
                    try(function() c.DelayTimeSecond = 'soon' end),
                    try(function() rc.data = {} end),
                }");
            // The Lua table's values are read back as strings in table order.
            string[] errors = ((MoonSharp.Interpreter.Table)lua["errors"]).Values.Select(v => v.String).ToArray();
            Assert.Equal(11, errors.Length);
            // AddCustomEvent accepts 3 to 17 arguments, so calls with 2 and 18 fail; Lua tables
            // are not converted to Dictionary or List, and a string is not taken where a number,
            // boolean or GameObject is expected.
            string[] expected =
            {
                "invalid arguments to ctor method: ETModel.BRDataManager.New",
                "invalid arguments to method: ETModel.BRDataManager.AddCustomEvent",
                "invalid arguments to method: ETModel.BRDataManager.AddCustomEvent",
                "no overload for method takes '1' arguments",
                "bad argument #3 (System.Collections.Generic.Dictionary<System.String,System.String> expected, got table)",
                "bad argument #3 (string expected, got table)",
                "bad argument #2 (boolean expected, got string)",
                "no overload for method takes '0' arguments",
                "bad argument #1 (UnityEngine.GameObject expected, got string)",
                "bad argument #2 (number expected, got string)",
                "bad argument #2 (System.Collections.Generic.List<ReferenceCollectorData> expected, got table)",
            };
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Contains(expected[i], errors[i]);
            }
            // Gives any record that might have been sent time to reach the collector before
            // checking that none did.
            Thread.Sleep(300);
            Assert.DoesNotContain(socket.Collector.Records.Skip(before), r => r.EventId == "lua_bad" || r.Extra.Contains("lua_bad"));
        }

        [Fact]
        public void LuaManagerWithoutTheEntryShowsTheLoadError()
        {
            TestLog.StartGame(host);
            // The named entry file does not exist in the persistent folder.
            VersionManager.Instance.CodeJson = "{\"File\":\"missing_entry.lua\"}";
            lock (TalkingDataGA.Calls)
            {
                // Cleared first, so only calls made by this load are searched.
                TalkingDataGA.Calls.Clear();
            }
            new GameObject("Lua").AddComponent<LuaManager>();
            Player.Frame(0.02f);
            lock (TalkingDataGA.Calls)
            {
                // The missing file is reported as a TalkingDataGA event with eventId
                // LoadHotfixLuaExp, and its description starts with "code file missing: ".
                Assert.Contains(TalkingDataGA.Calls, c => c.StartsWith("OnEvent update_show_confirm2 eventId=LoadHotfixLuaExp des=code file missing: "));
            }
            // The same failure opens Panel_Confirm in the UI.
            Assert.True(Game.Scene.GetComponent<UIComponent>().Get("Panel_Confirm").GameObject.activeSelf);
        }
    }
}
