/*
 * Append and Unpack share m_recv and both lock it, so the receive thread and the unpacking thread
 * can differ. Unpack cuts each complete packet out while holding the lock and decodes it in
 * Dispatch after releasing it. Dispatch unmasks the body and maps main id 6 with sub ids 17 to 19
 * to a response type. It then logs the decoded JSON reply.
 */
using System;
using System.Collections.Generic;
using BuryingPoint.JsonMsg;
using Newtonsoft.Json;

namespace BuryingPoint.Network
{
    /// <summary>
    /// Keeps the bytes of the receive thread across reads and takes out every complete packet:
    /// bytes 0-1 the packet length with the top bit marking a body masked with 0x7b, byte 2 the
    /// main id shifted left by two, byte 3 the sub id, the body from byte 4.
    /// </summary>
    class MsgPktManager
    {
        public static readonly MsgPktManager Singleton = new MsgPktManager();

        private readonly List<byte> m_recv = new List<byte>();

        public void Append(byte[] data, int len)
        {
            lock (m_recv)
            {
                for (int i = 0; i < len; ++i)
                {
                    m_recv.Add(data[i]);
                }
            }
        }

        public void Unpack()
        {
            while (true)
            {
                byte[] packet;
                lock (m_recv)
                {
                    if (m_recv.Count < 4)
                    {
                        return;
                    }
                    // The length is little-endian over 15 bits, with byte 1's top bit used as the
                    // mask flag. Example: bytes 0x10, 0x80 give size 16 and a masked body.
                    int size = m_recv[0] | ((m_recv[1] & 0x7f) << 8);
                    // A length below the 4-byte header could never consume bytes, so the whole
                    // buffer is dropped instead of looping forever.
                    if (size < 4)
                    {
                        Common.Log.Error("Unpack| bad packet length {0}, dropping {1} bytes", size, m_recv.Count);
                        m_recv.Clear();
                        return;
                    }
                    // A partial packet stays buffered until later Appends complete it.
                    if (m_recv.Count < size)
                    {
                        return;
                    }
                    // The copy lets Dispatch run without holding the lock while Append keeps
                    // adding bytes.
                    packet = m_recv.GetRange(0, size).ToArray();
                    m_recv.RemoveRange(0, size);
                }
                Dispatch(packet);
            }
        }

        private void Dispatch(byte[] packet)
        {
            // XOR with 0x7b is its own inverse, so applying it from byte 4 on restores the body;
            // the header is never masked.
            if ((packet[1] & 0x80) != 0)
            {
                for (int i = 4; i < packet.Length; ++i)
                {
                    packet[i] = (byte)(packet[i] ^ 0x7b);
                }
            }
            // The low two bits of byte 2 are dropped; for example 0x18 gives main id 6.
            int mainId = packet[2] >> 2;
            int subId = packet[3];
            Type type = null;
            if (mainId == 6)
            {
                switch (subId)
                {
                    case 17: type = typeof(Resp_BRLaunch); break;
                    case 18: type = typeof(Resp_BRButton); break;
                    case 19: type = typeof(Resp_HeartBeart); break;
                }
            }
            if (type == null)
            {
                Common.Log.Warning("Unpack| unknown message {0}/{1}", mainId, subId);
                return;
            }
            try
            {
                Msg_Json_Resp resp = (Msg_Json_Resp)Packer.CreateObject(type, packet, 4);
                // Only the first jsonLen bytes of the json field are parsed.
                byte[] json = new byte[resp.jsonLen];
                Array.Copy(resp.json, json, json.Length);
                Resp_Json result = JsonConvert.DeserializeObject<Resp_Json>(Utils.GBKBytesToUtf8String(json));
                Common.Log.Info("Receive| {0} => {1}", resp, result);
            }
            catch (Exception e)
            {
                // A failed decode or parse is logged with both ids and drops only this packet;
                // Unpack carries on with the next one.
                Common.Log.Exception("Unpack| message {0}/{1}", e, mainId, subId);
            }
        }
    }
}
