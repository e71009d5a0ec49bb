/*
 * Holds the request type codes and the base class for JSON requests, plus LaunchBRMsgReq, which
 * only forwards its arguments to BuryingPointReq. A request object is turned into JSON by
 * Serialize, and Msg_Json_Req then packs the resulting bytes and their length.
 */
using System;
using Newtonsoft.Json;

namespace BuryingPoint.JsonMsg
{
    #region Json消息类型
    internal enum EM_JsonReqMsgType
    {
        /// <summary>
        /// 空
        /// </summary>
        None = 0,

        /// <summary>
        /// 启动参数
        /// </summary>
        Launch = 1,

        /// <summary>
        /// 按键点击
        /// </summary>
        ButtonClick = 2,

        /// <summary>
        /// 事件
        /// </summary>
        Event = 3,

        /// <summary>
        /// 消息
        /// </summary>
        Msg = 4,

        /// <summary>
        /// 心跳
        /// </summary>
        HeartBeat = 10
    }
    #endregion

    #region JsonMsgHandle
    // Json的消息基类
    abstract class Json_Req_Base
    {
        /// <summary>
        /// The JsonIgnore fields hold routing ids and serialization results, so none of them is
        /// written into the JSON itself.
        /// </summary>
        [JsonIgnore]
        public byte ID_MAIN;
        [JsonIgnore]
        public byte ID_SUB;
        [JsonIgnore]
        public string JsonStr;
        [JsonIgnore]
        protected String TAG { get { return this.GetType().ToString(); } }
        public override string ToString()
        {
            // Null until Serialize has run.
            return JsonStr;
        }
        [JsonIgnore]
        internal int iCmdLen;
        [JsonIgnore]
        internal byte[] sCmd;
        const int byteLenth = 1018;
        /// <summary>
        /// Must run before sCmd or iCmdLen are read, and Msg_Json_Req's constructor calls it. The
        /// JSON text goes to Utils.Utf8StringToGBKBytes with the 1018 cap, which also yields
        /// iCmdLen through its out parameter.
        /// </summary>
        public void Serialize()
        {
            JsonStr = JsonUtils.ToJson(this);
            sCmd = Utils.Utf8StringToGBKBytes(JsonStr, byteLenth, out iCmdLen);
        }
        protected Json_Req_Base()
        {
        }
    }

    class LaunchBRMsgReq : BuryingPointReq
    {
        public LaunchBRMsgReq(string eventId, string mac, ushort channel, string deviceModel, string deviceSystem, int uid, string ip, string clientVersion, string extra)
            : base(eventId, mac, channel, deviceModel, deviceSystem, uid, ip, clientVersion, extra)
        {
        }
    }
    #endregion
}
