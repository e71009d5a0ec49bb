// Stand-in for the burying-point collection server, which can't be had here: a loopback TCP
// server speaking the protocol of BuryingPoint's SocketManager.Send. It unmasks and decodes each
// record (launch 6/17, event 6/18, heartbeat 6/19), keeps and prints it, and answers each with a
// Msg_Json_Resp-shaped packet holding {"status":0} under the same ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Collector
{
    public sealed class CollectorRecord
    {
        public int MainId, SubId;
        public string EventId, Mac, DeviceModel, DeviceSystem, ClientVersion, Ip, Extra;
        public ushort Channel;
        public int Uid;
        public byte Heart;
        /// <summary>The packet as received: header, then the still-masked body.</summary>
        public byte[] Packet;

        public string Kind
        {
            get { return SubId == 17 ? "launch" : SubId == 18 ? "event" : SubId == 19 ? "heartbeat" : "unknown"; }
        }

        public override string ToString()
        {
            if (SubId == 19)
            {
                return string.Format("{0}/{1} heartbeat heart={2}", MainId, SubId, Heart);
            }
            return string.Format("{0}/{1} {2} eventId={3} channel={4} uid={5} mac={6} deviceModel={7} deviceSystem={8} clientVersion={9} ip={10} extra={11}",
                MainId, SubId, Kind, EventId, Channel, Uid, Mac, DeviceModel, DeviceSystem, ClientVersion, Ip, Extra);
        }
    }

    public sealed class CollectorServer : IDisposable
    {
        private static readonly Encoding Gbk = Encoding.GetEncoding(54936);
        private readonly TcpListener listener;
        private readonly List<CollectorRecord> records = new List<CollectorRecord>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private volatile bool running;

        public CollectorServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>Connections accepted so far.</summary>
        public int Connections { get; private set; }

        public List<CollectorRecord> Records
        {
            get { lock (records) { return new List<CollectorRecord>(records); } }
        }

        public void Start()
        {
            listener.Start();
            running = true;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Drops every open connection, as a server restart would.</summary>
        public void DropClients()
        {
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
            DropClients();
        }

        private void Accept()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                    Connections++;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header = new byte[4];
                while (ReadFully(stream, header, 4))
                {
                    int size = header[0] | ((header[1] & 0x7f) << 8);
                    byte[] body = new byte[Math.Max(0, size - 4)];
                    if (!ReadFully(stream, body, body.Length))
                    {
                        break;
                    }
                    byte[] packet = new byte[4 + body.Length];
                    Array.Copy(header, packet, 4);
                    Array.Copy(body, 0, packet, 4, body.Length);
                    if ((header[1] & 0x80) != 0)
                    {
                        for (int i = 0; i < body.Length; ++i)
                        {
                            body[i] ^= 0x7b;
                        }
                    }
                    CollectorRecord record = Decode(header[2] >> 2, header[3], body);
                    record.Packet = packet;
                    lock (records)
                    {
                        records.Add(record);
                    }
                    Console.WriteLine("[collector] " + record);
                    byte[] answer = Answer(header[2], header[3], "{\"status\":0}");
                    stream.Write(answer, 0, answer.Length);
                }
            }
            catch (Exception)
            {
                // The client went away or was dropped.
            }
            client.Close();
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private static CollectorRecord Decode(int mainId, int subId, byte[] body)
        {
            CollectorRecord record = new CollectorRecord { MainId = mainId, SubId = subId };
            BinaryReader reader = new BinaryReader(new MemoryStream(body));
            if (subId == 19)
            {
                record.Heart = reader.ReadByte();
                return record;
            }
            record.EventId = Text(reader);
            record.Channel = reader.ReadUInt16();
            record.Uid = reader.ReadInt32();
            record.Mac = Text(reader);
            record.DeviceModel = Text(reader);
            record.DeviceSystem = Text(reader);
            record.ClientVersion = Text(reader);
            record.Ip = Text(reader);
            record.Extra = Text(reader);
            return record;
        }

        private static string Text(BinaryReader reader)
        {
            ushort len = reader.ReadUInt16();
            return Gbk.GetString(reader.ReadBytes(len));
        }

        /// <summary>
        /// msgType(1) msgId(2) kind(2) sourceId(2) index(1) count(1) jsonLen(2) json, masked with
        /// 0x7b behind a 4-byte header carrying the request's ids.
        /// </summary>
        private static byte[] Answer(byte idMain, byte idSub, string json)
        {
            byte[] text = Gbk.GetBytes(json);
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write((byte)1);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((byte)1);
            writer.Write((byte)1);
            writer.Write((short)text.Length);
            writer.Write(text);
            byte[] data = body.ToArray();
            int size = data.Length + 4;
            byte[] packet = new byte[size];
            packet[0] = (byte)(size & 0xff);
            packet[1] = (byte)(((size >> 8) & 0x7f) | 0x80);
            packet[2] = idMain;
            packet[3] = idSub;
            for (int i = 0; i < data.Length; ++i)
            {
                packet[4 + i] = (byte)(data[i] ^ 0x7b);
            }
            return packet;
        }
    }
}
