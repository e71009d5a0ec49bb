/*
 * Checks the bytes of an outgoing record and how MsgPktManager cuts incoming bytes into packets.
 * Answer builds a server reply by hand, so Append and Unpack can be fed a packet split across two
 * reads and several packets in one read.
 */
using System.Linq;
using System.Text;
using BuryingPoint;
using BuryingPoint.JsonMsg;
using BuryingPoint.Network;
using Xunit;

namespace Tests.BuryingPoint
{
    /// <summary>
    /// The packet test swaps the static Common.Log, and sharing the socket collection keeps it from
    /// running beside the other tests that read that log.
    /// </summary>
    [Collection("socket")]
    public class PacketTests
    {
        [Fact]
        public void RecordPacksLengthThenGbkBytesInWireOrderWithCaps()
        {
            // The 40-byte id is cut to 32. The expected bytes are eventId, then channel 0x0102 as
            // 2,1, then uid 0x01020304 as 4,3,2,1, then mac, four zero lengths for the empty
            // strings, and extra's two GBK bytes. Each string follows a little-endian ushort
            // length.
            byte[] body = Utils.StructToBytes(new BuryingPointReq(new string('e', 40), "m", 0x0102, "", "", 0x01020304, "", "", "汉"));
            byte[] expected = new byte[] { 32, 0 }.Concat(Enumerable.Repeat((byte)'e', 32))
                .Concat(new byte[] { 2, 1, 4, 3, 2, 1, 1, 0, (byte)'m', 0, 0, 0, 0, 0, 0, 0, 0, 2, 0, 0xBA, 0xBA }).ToArray();
            Assert.Equal(expected, body);

            // Enums pack as their backing type, little-endian.
            Assert.Equal(new byte[] { 0x81 }, Utils.StructToBytes(ByteBacked.Value));
            Assert.Equal(new byte[] { 3, 2 }, Utils.StructToBytes(ShortBacked.Value));
        }

        private enum ByteBacked : byte { Value = 0x81 }
        private enum ShortBacked : short { Value = 0x0203 }

        private static byte[] Answer(byte sub, string json)
        {
            byte[] text = Encoding.GetEncoding(54936).GetBytes(json);
            // The JSON length is written as a little-endian ushort just before the JSON bytes.
            byte[] body = new byte[] { 1, 2, 0, 3, 0, 4, 0, 1, 1, (byte)text.Length, 0 }.Concat(text).ToArray();
            int size = body.Length + 4;
            // Header bytes: size low byte, 0x80 with the size's high bits, main id 6 shifted left
            // by two (24), then the sub id; only the body is masked with 0x7b. For
            // "{\"status\":3}", 12 bytes: body 23, size 27.
            return new byte[] { (byte)size, (byte)(0x80 | (size >> 8)), 6 << 2, sub }.Concat(body.Select(b => (byte)(b ^ 0x7b))).ToArray();
        }

        [Fact]
        public void PacketsSplitAcrossReadsOrSharingOneAreEachTakenOnce()
        {
            TestLog log = new TestLog();
            ILogger saved = Common.Log;
            Common.Log = log;
            try
            {
                MsgPktManager manager = new MsgPktManager();
                byte[] first = Answer(17, "{\"status\":3}");
                // Six bytes are less than one packet, so Unpack must keep them and log nothing
                // yet.
                manager.Append(first, 6);
                manager.Unpack();
                Assert.DoesNotContain(log.Lines, l => l.StartsWith("Receive|"));
                // The rest of the first packet arrives together with two whole packets; each must
                // be taken exactly once.
                byte[] rest = first.Skip(6).Concat(Answer(19, "{\"status\":5}")).Concat(Answer(40, "{}")).ToArray();
                manager.Append(rest, rest.Length);
                manager.Unpack();
                string[] received = log.Lines.Where(l => l.StartsWith("Receive|")).ToArray();
                Assert.Equal(2, received.Length);
                Assert.Contains("Resp_BRLaunch", received[0]);
                Assert.EndsWith("status:3", received[0]);
                Assert.Contains("Resp_HeartBeart", received[1]);
                Assert.EndsWith("status:5", received[1]);
                // Sub id 40 has no response type, so it is logged as unknown instead of received.
                Assert.Contains(log.Lines, l => l.Contains("unknown message 6/40"));
            }
            finally
            {
                Common.Log = saved;
            }
        }
    }
}
