/*
 * Runs SocketManager against a local CollectorServer and checks what the collector decodes from
 * each packet. The ConnectedSocket fixture connects once with a launch record, and every class in
 * the socket collection shares that connection. The tests cover the launch record, masking, the
 * heartbeat, logged answers, reconnecting after a drop and the log file. CloseTests needs a socket
 * closed for good, so it checks the example program's output from that program's own process.
 */
using System;
using System.IO;
using System.Linq;
using BuryingPoint;
using BuryingPoint.JsonMsg;
using BuryingPoint.Log;
using BuryingPoint.Network;
using Stubs.Collector;
using Xunit;

namespace Tests.BuryingPoint
{
    /// <summary>
    /// SocketManager is one per process: the fixture starts the collector stand-in and connects
    /// it once with a launch record; every test of the connected socket shares it.
    /// </summary>
    public sealed class ConnectedSocket : IDisposable
    {
        public readonly CollectorServer Collector = new CollectorServer();
        public readonly TestLog Log = new TestLog();

        public ConnectedSocket()
        {
            Collector.Start();
            Common.Log = Log;
            // Set before Connect, so the collector's first record is this launch record (sub 17).
            Common.LaunchInfoBRMsg = new BuryingPointReq("launch", "mac-1", 7, "Model X", "Android 9", 11, "127.0.0.2", "2.3.4", "{\"a\":1}");
            SocketManager.Instance.Connect("127.0.0.1", Collector.Port);
            // The fixture is ready only once the launch record has been decoded and the socket
            // reports connected.
            TestLog.WaitFor(() => Collector.Records.Count >= 1 && SocketManager.Instance.IsConnected);
        }

        public CollectorRecord SendAndWait(string eventId, string extra = "")
        {
            // Records already present, such as heartbeats (sub 19) or other tests' records, are
            // skipped by counting first. FirstOrDefault gives null if the wait times out.
            int before = Collector.Records.Count;
            SocketManager.Instance.Send(new BuryingPointReq(eventId, "mac-1", 7, "Model X", "Android 9", 11, "127.0.0.2", "2.3.4", extra), 6, 18);
            TestLog.WaitFor(() => Collector.Records.Skip(before).Any(r => r.SubId == 18));
            return Collector.Records.Skip(before).FirstOrDefault(r => r.SubId == 18);
        }

        /// <summary>
        /// Closes the socket before the process ends, so SocketManager's finalizer finds it closed
        /// and starts no thread while the runtime shuts down.
        /// </summary>
        public void Dispose()
        {
            SocketManager.Instance.Close();
            // Waits for the socket to report closed before the collector is stopped.
            TestLog.WaitFor(() => !SocketManager.Instance.IsConnected);
            Collector.Dispose();
        }
    }

    /// <summary>
    /// Classes marked [Collection("socket")] share one ConnectedSocket, and xunit never runs tests
    /// in one collection in parallel.
    /// </summary>
    [CollectionDefinition("socket")]
    public class SocketCollection : ICollectionFixture<ConnectedSocket> { }

    [Collection("socket")]
    public class SocketTests
    {
        private readonly ConnectedSocket socket;

        public SocketTests(ConnectedSocket socket)
        {
            this.socket = socket;
        }

        [Fact]
        public void ConnectReportsTheLaunchRecordOnce()
        {
            CollectorRecord launch = socket.Collector.Records.First();
            Assert.Equal("6/17 launch eventId=launch channel=7 uid=11 mac=mac-1 deviceModel=Model X deviceSystem=Android 9 clientVersion=2.3.4 ip=127.0.0.2 extra={\"a\":1}",
                launch.ToString());
            // A second Connect while connected, and one with an empty host, both return false.
            Assert.False(SocketManager.Instance.Connect("127.0.0.1", socket.Collector.Port));
            Assert.False(SocketManager.Instance.Connect("", 1));
        }

        [Fact]
        public void SendMasksTheBodyBehindTheHeader()
        {
            // The id's eleven Chinese characters take two GBK bytes each, so 22 bytes; with '_'
            // that is 23, and nine letters fill the 32-byte cap, ending at 'i'.
            CollectorRecord record = socket.SendAndWait("送出一条很长的事件名称_abcdefghijklmnopqrstuvwxyz", "中文");
            Assert.NotNull(record);
            byte[] packet = record.Packet;
            // The first two bytes hold the whole packet length in 15 bits, with the top bit of the
            // second byte set; 0x18 is main id 6 shifted left by two.
            Assert.Equal(packet.Length, packet[0] | ((packet[1] & 0x7f) << 8));
            Assert.Equal(0x80, packet[1] & 0x80);
            Assert.Equal(0x18, packet[2]);
            Assert.Equal(18, packet[3]);
            // The body starts with eventIdLen, capped at 32 bytes, masked with 0x7b.
            Assert.Equal(32 ^ 0x7b, packet[4]);
            Assert.Equal("送出一条很长的事件名称_abcdefghi", record.EventId);
            Assert.Equal("中文", record.Extra);
        }

        [Fact]
        public void HeartbeatGoesOutAfterTwentyQuietSeconds()
        {
            int before = socket.Collector.Records.Count(r => r.SubId == 19);
            // Allows up to 30 s, so a 20-second quiet period fits even if a record went out just
            // before.
            Assert.True(TestLog.WaitFor(() => socket.Collector.Records.Count(r => r.SubId == 19) > before, 30000));
            Assert.Equal(6, socket.Collector.Records.Last(r => r.SubId == 19).MainId);
        }

        [Fact]
        public void AnswersAreLoggedWithTheirStatus()
        {
            // Another test can leave Common.Log pointing elsewhere (BRDataManager.Start hands it a
            // logger), so the fixture's log is set back before the answer is awaited.
            Common.Log = socket.Log;
            socket.SendAndWait("answer_check");
            // The collector's answer carries {"status":0}, and the logged line must show its type,
            // its JSON and the parsed status.
            Assert.True(TestLog.WaitFor(() => socket.Log.Lines.Any(l => l.StartsWith("Receive|") && l.Contains("MsgType: (1)") && l.Contains("Json: {\"status\":0}") && l.EndsWith("status:0"))));
        }

        [Fact]
        public void DroppedConnectionReconnectsWithoutASecondLaunch()
        {
            int connections = socket.Collector.Connections;
            socket.Collector.DropClients();
            // Sends made before the reconnect can be lost, so the send is repeated inside the wait
            // until one arrives.
            Assert.True(TestLog.WaitFor(() =>
            {
                SocketManager.Instance.Send(new BuryingPointReq("after_drop", "mac-1", 7, "m", "s", 1, "ip", "v", ""), 6, 18);
                return socket.Collector.Records.Any(r => r.EventId == "after_drop");
            }, 10000));
            // Exactly one new connection, and the only launch record (sub 17) is still the
            // fixture's first.
            Assert.Equal(connections + 1, socket.Collector.Connections);
            Assert.Single(socket.Collector.Records, r => r.SubId == 17);
        }

        [Fact]
        public void LogFileAppendsTypeTimeAndMessage()
        {
            LogFile.Instance.Log("written to the file", LogType.LogError);
            string last = File.ReadAllLines(LogFile.outPath).Last();
            Assert.StartsWith("LogError:   ", last);
            Assert.EndsWith(":written to the file", last);
        }
    }

    /// <summary>Close is final for the process's SocketManager, so it runs in the example's process.</summary>
    public class CloseTests
    {
        [Fact]
        public void CloseShutsTheSocketAndRefusesLaterSends()
        {
            int exitCode;
            // Runs the example executable as its own process and checks the lines it prints and
            // its exit code.
            string output = TestLog.RunExample("BuryingPointExample.exe", out exitCode);
            Assert.Contains("the collector decoded 2 records:", output);
            Assert.Contains("closed; connected = False", output);
            Assert.Contains("send after close: refused", output);
            Assert.Equal(0, exitCode);
        }
    }
}
