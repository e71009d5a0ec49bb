/*
 * Defines the binary message bodies exchanged with the server. Request types lay out their fields
 * in packMsgBody and replies are read field by field in unpackMsgBody, both in a fixed order that
 * the peer must share. Strings travel as a length followed by bytes, each capped when the request
 * is built. BuryingPointReq carries a tracked event with device details, HeartBeatReq a single
 * byte, and Msg_Json_Req a serialized Json_Req_Base. ToString gives the readable form that
 * SocketManager writes to its send log.
 */
using System;
using BuryingPoint.Network;
namespace BuryingPoint.JsonMsg
{
    class Msg_Json_Resp : Packer
    {
        public const int _SIZE = 1020;

        /// <summary>
        /// The seven header fields read in unpackMsgBody take 1+2+2+2+1+1+2 = 11 bytes by their C#
        /// sizes, leaving 1020 - 11 = 1009 bytes for the JSON payload.
        /// </summary>
        protected const int MIN_MSG_LEN = 11;
        protected const int MAX_STR_LEN = _SIZE - MIN_MSG_LEN;

        #region field
        public byte msgType;
        public ushort msgId;
        public ushort kind;
        public ushort sourceId;
        public byte index;//第几条信息
        public byte count; //共多少条信息
        public short jsonLen;
        public byte[] json = new byte[MAX_STR_LEN];
        #endregion
        protected override void unpackMsgBody()
        {
            unpackField(ref msgType);
            unpackField(ref msgId);
            unpackField(ref kind);
            unpackField(ref sourceId);
            unpackField(ref index);
            unpackField(ref count);
            unpackField(ref jsonLen);
            // jsonLen comes off the wire, so it is clamped to 0..1009 before being used as a read
            // count; for example 1500 becomes 1009 and -3 becomes 0.
            if (jsonLen < 0)
            {
                jsonLen = 0;
            }
            else if (jsonLen > json.Length)
            {
                jsonLen = (short)json.Length;
            }
            unpackField(json, jsonLen);
        }
        public override string ToString()
        {
            try
            {
                // The {1} slot is always filled with an empty string; Json is the GBK text of
                // its first jsonLen bytes.
                return string.Format(
       "{0}, MsgType: {1}({2}), MsgId: {3}, Kind: {4}, SourceId: {5}, Index: {6}, Count: {7}, JsonLen: {8}, Json: {9}",
                base.ToString(),
                "",
                msgType,
                msgId,
                kind,
                sourceId,
                index,
                count,
                jsonLen,
                System.Text.Encoding.GetEncoding(54936).GetString(json, 0, jsonLen));
            }
            catch (Exception e)
            {
                // Any formatting or decoding failure is logged and yields an empty string instead
                // of propagating.
                Common.Log.Exception("转换异常：", e);
                return "";
            }
        }
    }

    class Msg_Json_Req : Packer
    {
        #region 公用方法
        public ushort msgType;
        public uint msgID;
        public short iCmdLen;
        public byte[] sCmd;
        private string json;
        public int _SIZE = 1032;
        /// <summary>
        /// Serializes msg right away, so later changes to msg are not carried; mid defaults to 0
        /// and type is stored as its numeric code.
        /// </summary>
        public Msg_Json_Req(EM_JsonReqMsgType type, Json_Req_Base msg, ushort mid = 0)
        {
            msgType = (ushort)type;
            msgID = mid;
            msg.Serialize();
            iCmdLen = (short)msg.iCmdLen;
            sCmd = msg.sCmd;
            // _SIZE is replaced by 6 plus the length of sCmd once the payload is known.
            _SIZE = 6 + sCmd.Length;
            json = msg.ToString();
        }
        protected override void packMsgBody()
        {
            packField(msgType);
            packField(msgID);
            packField(iCmdLen);
            packField(sCmd);
        }
        
        public override string ToString()
        {
            return json;
        }
        #endregion
    }
    class HeartBeatReq : Packer
    {
        #region 公用方法
        /// <summary>
        /// The body is this one byte, which stays 0 unless set.
        /// </summary>
        public byte heart;

        protected override void packMsgBody()
        {
            packField(heart);
        }
        #endregion
    }

    class BuryingPointReq : Packer
    {

        #region 公用方法
        public ushort extraDataLen;//保留字符数
        public byte[] extraDataByte;//保留字符
        public ushort deviceModelLen;//手机型号
        public byte[] deviceModelByte;
        public ushort deviceSystemLen;//安卓windows 苹果
        public byte[] deviceSystemByte;
        public ushort clientVersionLen;//客户端版本号
        public byte[] clientVersionByte;
        private string clientVersion;
        public ushort macLen;//MA地址
        public byte[] macByte;
        public ushort ipLen;
        public byte[] ipByte;
        public ushort eventIdLen;
        public byte[] eventIdByte;
        private ushort channel;
        private int uid;
        private string content;
        /// <summary>
        /// Each string is converted with its own cap: eventId, deviceSystem, clientVersion and ip
        /// 32, deviceModel 64, mac 255, extra 480; the length comes back through the out parameter.
        /// content keeps the unconverted values for logging.
        /// </summary>
        public BuryingPointReq(string eventId, string mac, ushort channel, string deviceModel, string deviceSystem, int uid, string ip, string clientVersion, string extra)
        {
            content = $"eventId={eventId},mac={mac},channel={channel},deviceModel={deviceModel},deviceSystem={deviceSystem},uid={uid},ip={ip},clientVer={clientVersion},extra={extra}";
            this.channel = channel;
            this.uid = uid;
            extraDataByte = Utils.Utf8StringToGBKBytes(extra, 480, out extraDataLen);
            eventIdByte = Utils.Utf8StringToGBKBytes(eventId, 32, out eventIdLen);
            macByte = Utils.Utf8StringToGBKBytes(mac, 255, out macLen);
            deviceModelByte = Utils.Utf8StringToGBKBytes(deviceModel, 64, out deviceModelLen);
            deviceSystemByte = Utils.Utf8StringToGBKBytes(deviceSystem, 32, out deviceSystemLen);
            clientVersionByte = Utils.Utf8StringToGBKBytes(clientVersion, 32, out clientVersionLen);
            ipByte = Utils.Utf8StringToGBKBytes(ip, 32, out ipLen);
        }

        /// <summary>
        /// Field order is the wire layout and differs from the constructor's order: eventId,
        /// channel, uid, then mac, model, system, client version, ip and extra, each string as its
        /// ushort length followed by its bytes.
        /// </summary>
        protected override void packMsgBody()
        {
            packField(eventIdLen);
            packField(eventIdByte);
            packField(channel);
            packField(uid);
            packField(macLen);
            packField(macByte);
            packField(deviceModelLen);
            packField(deviceModelByte);
            packField(deviceSystemLen);
            packField(deviceSystemByte);
            packField(clientVersionLen);
            packField(clientVersionByte);
            packField(ipLen);
            packField(ipByte);
            packField(extraDataLen);
            packField(extraDataByte);
        }
        public override string ToString()
        {
            return content;
        }
        #endregion
    }

    class Resp_BRLaunch : Msg_Json_Resp
    {
        #region 公用方法
        /// <summary>
        /// Hides the base constant with the same value, so either name gives 1020.
        /// </summary>
        public new const int _SIZE = 1020;
        #endregion
    }

    class Resp_BRButton : Msg_Json_Resp
    {
        #region 公用方法
        public new const int _SIZE = 1020;
        #endregion
    }

    class Resp_HeartBeart : Msg_Json_Resp
    {
        #region 公用方法
        public new const int _SIZE = 1020;
        #endregion
    }


    public class Resp_Json
    {
        public int status;
        public override string ToString()
        {
            // base.ToString is object.ToString, which gives the full type name, so a fresh
            // instance prints "BuryingPoint.JsonMsg.Resp_Json status:0".
            return base.ToString() + " status:" + status;
        }
    }
}
