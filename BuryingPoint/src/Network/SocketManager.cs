/*
 * Keeps one process-wide TCP connection to a server and sends framed messages over it. Connect
 * hands the address to a new thread running Connect_Main, which resolves the host, connects, sends
 * the launch message if it has not gone out yet, starts a receive thread and a heartbeat thread,
 * and reports progress through the stage callback. Send and SendHeartBeat go through
 * CheckSocketState, which lets a message out only in the Connect state and otherwise may start a
 * reconnect to the last good address while dropping the message. The receive and heartbeat loops
 * run while state is Connect and share the time counter. Connect_Main, SendMsg and Close serialize
 * on a lock on the instance, and Close makes every later send fail.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using BuryingPoint.JsonMsg;
using System.Security;
using System.Net;

namespace BuryingPoint.Network
{
    /// <summary>
    /// 收发网络消息
    /// </summary>
    public sealed class SocketManager
    {
        /// <summary>
        /// socket 状态
        /// </summary>
        public enum SocketStage
        {
            /// <summary>
            /// Connect_Main moves through these in order READY, CREATE (only when a new socket is
            /// made), CONNECT, OK; FAIL is set after a failed attempt, and the stage reached is
            /// what the callback receives.
            /// </summary>
            READY = 0,
            CREATE = 1,
            CONNECT = 2,
            OK = 3,
            FAIL = 4,
        }
        private enum SocketState
        {
            /// <summary>
            /// The loops key off this: Receive and CheckConnect run only while it is Connect, and
            /// CheckSocketState lets sends through only then.
            /// </summary>
            Connect = 0,
            Connecting = 1,
            Close = 2,
        };

        public delegate void CbOnConnectReturn(SocketStage phase);

        /// <summary>
        /// 实例
        /// </summary>
        private static volatile SocketManager sInstance = null;
        private static readonly object locker = new object();
        /// <summary>
        /// Double-checked locking on the volatile field builds the instance once; if the
        /// constructor throws, the exception is swallowed and this returns null.
        /// </summary>
        public static SocketManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    lock (locker)
                    {
                        if (sInstance == null)
                        {
                            try
                            {
                                sInstance = new SocketManager();
                            }
                            catch (Exception) { }
                        }
                    }
                }

                return sInstance;
            }
        }

        /// <summary>
        /// Static, so it is not tied to the instance; once Close sets it, CheckSocketState refuses
        /// every send, and only the constructor clears it.
        /// </summary>
        private static bool isClose = false;

        private SocketState state = SocketState.Close;

        private SocketManager()
        {
            isClose = false;
        }
        /// <summary>
        /// 阶段
        /// </summary>
        private SocketStage stage = SocketStage.READY;

        /// <summary>
        /// socket
        /// </summary>
        private Socket m_socket = null;

        /// 线程
        private Thread receiveThread = null;
        private Thread checkThread = null;

        /// <summary>
        /// Roughly the seconds since data was last received or a heartbeat sent: CheckConnect adds
        /// 0.1 every 100 ms, and Receive, CheckConnect and Close reset it to 0.
        /// </summary>
        private float time = 0;

        /// 连接的ip地址
        private string currentIP = null;

        /// <summary>
        /// currentIP and currentPort are set only after a successful connect and are what
        /// CheckSocketState reconnects to; while currentIP is null, that reconnect returns false at
        /// once.
        /// </summary>
        private int currentPort = 0;

        /// <summary>
        /// 网络是否连接
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Socket.Connected reflects the last completed send or receive, so this can stay
                // true for a while after the peer has gone.
                return m_socket != null && m_socket.Connected;
            }
        }

        /// 将要连接的id地址
        private string will_connect_ip = "";

        /// <summary>
        /// Handed from Connect to the connect thread, which copies them into locals at its start.
        /// </summary>
        private int will_connect_port = 0;

        /// <summary>
        /// Starts as an empty lambda, so it can be invoked without a null check.
        /// </summary>
        private CbOnConnectReturn mOnConnectReturn = (phase) => { };

        #region 网络消息
        /// <summary>
        /// 连接服务器
        /// </summary>
        public bool Connect(string ip, int port = 9090)
        {
            // Returns true when a connect thread was started, not when the socket is connected;
            // the outcome arrives later through the stage callback. An already connected socket or
            // an empty ip returns false without starting one.
            if (m_socket != null && m_socket.Connected)
            {
                this.state = SocketState.Connect;
                Common.Log.Info("你已连接，请勿重复连接");
                return false;
            }

            if (String.IsNullOrEmpty(ip))
                return false;

            will_connect_ip = ip;
            will_connect_port = port;
            // The connect thread is not a background thread, so a connect in progress keeps the
            // process alive until it finishes.
            Thread connectThread = new Thread(Connect_Main);
            Common.Log.Info(">>Connect new thread[{0}]", connectThread.ManagedThreadId);
            connectThread.Start();

            return true;
        }

        private void Connect_Main()
        {
            // The same lock guards SendMsg and Close, so sends and shutdown wait while a connect
            // is in progress.
            lock (this)
            {
                this.stage = SocketStage.READY;

                // 这里挪动一下，要不然在new Thead处会崩
                string ip = will_connect_ip;
                int port = will_connect_port;

                try
                {
                    // 创建socket
                    if (m_socket == null)
                    {
                        m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        this.stage = SocketStage.CREATE;
                    }

                    // 开始连接
                    if (m_socket != null)
                    {
                        // All resolved addresses go to Socket.Connect, which tries them in turn;
                        // only the first one is logged.
                        IPAddress[] addrList = Dns.GetHostAddresses(ip);
                        Common.Log.Info("Connect：" + addrList[0] + ", original = " + ip);
                        this.state = SocketState.Connecting;
                        m_socket.Connect(addrList, port);
                    }

                    // The launch message is sent on each successful connect until one send
                    // succeeds. Send re-enters the lock held here, which a Monitor lock allows on
                    // the same thread.
                    if (m_socket.Connected && !Common.SendLaunchInfoSuccess && Common.LaunchInfoBRMsg != null)
                    {
                        Common.SendLaunchInfoSuccess = Send(Common.LaunchInfoBRMsg, 6, 17);
                        Common.Log.Info("SendLaunchInfoSuccess result = " + Common.SendLaunchInfoSuccess.ToString());
                    }

                    // 连接成功
                    this.state = SocketState.Connect;
                    this.stage = SocketStage.CONNECT;

                    this.currentIP = ip;
                    this.currentPort = port;

                    Common.Log.Info("Connect Success");

                    // 开启接受线程
                    if (receiveThread == null)
                    {
                        // The loops clear their thread fields when they exit, so after a drop the
                        // next connect starts fresh threads; while one still runs, no second copy
                        // is started.
                        Common.Log.Info("开启receiveThread线程");
                        receiveThread = new Thread(Receive);
                        receiveThread.IsBackground = true;
                        receiveThread.Start();
                    }

                    // 开启检测心跳线程
                    if (checkThread == null)
                    {
                        Common.Log.Info("开启checkThread线程");
                        checkThread = new Thread(CheckConnect);
                        checkThread.IsBackground = true;
                        checkThread.Start();
                    }

                    // 连接成功
                    this.stage = SocketStage.OK;
                    mOnConnectReturn(this.stage);
                }
                catch (SocketException ex)
                {
                    Common.Log.Exception(">>SocketException(thread[{0}]), stage = {1}: ", ex, Thread.CurrentThread.ManagedThreadId, this.stage);
                    // Closing and dropping the socket makes the next attempt create a fresh one
                    // rather than reuse a failed one.
                    m_socket?.Close();
                    m_socket = null;
                    // Every stage except OK is reported; stage is OK only if the success callback
                    // itself threw, and that outcome has then already been reported.
                    switch (this.stage)
                    {
                        case SocketStage.READY:
                        case SocketStage.CREATE:
                        case SocketStage.CONNECT:
                        case SocketStage.FAIL:
                            mOnConnectReturn(this.stage);
                            break;
                    }

                    // 其他情况已经反映给界面
                    this.stage = SocketStage.FAIL;
                }
                catch (Exception ex)
                {
                    Common.Log.Exception(">>Exception(thread[{0}]), stage = {1}: ", ex, Thread.CurrentThread.ManagedThreadId, this.stage);
                    m_socket?.Close();
                    m_socket = null;

                    // Unlike the socket error path, this one reports whatever stage was reached,
                    // OK included.
                    mOnConnectReturn(this.stage);

                    // 其他情况已经反映给界面
                    this.stage = SocketStage.FAIL;
                }
            }
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        internal bool Send(BuryingPointReq msg, byte mainId, byte subId)
        {
            // Every send first blocks the calling thread for 50 ms, even when it is then refused.
            Thread.Sleep(50);

            // When the socket is not ready the message is dropped, not queued; CheckSocketState
            // may start a reconnect for later sends.
            if (!this.CheckSocketState())
                return false;

            byte[] data = new byte[1024];
            ushort size = 0;
            bool encryptMsg = true;
            bool noticeMsg = false;
            bool multipleMsg = false;

            // The body goes after a 4-byte header in a 1024-byte buffer, so it must be at most
            // 1020 bytes or BlockCopy throws. A null result leaves an empty body and a 4-byte
            // packet.
            byte[] destData = Utils.StructToBytes(msg);
            if (destData != null)
            {
                size = (ushort)destData.Length;
                Buffer.BlockCopy(destData, 0, data, 4, size);

            }
            Common.Log.Verbose("Send| start");

            // 丢入消息包大小
            size += 4;

            // 加密消息
            if (encryptMsg)
            {
                // Only the body is XORed with 0x7b; header bytes 0 to 3 are left plain.
                for (int i = 4; i < size; ++i)
                {
                    data[i] = (byte)(data[i] ^ 0x7b);
                }
            }

            // 封包头
            data[0] = (byte)(size & 0x00ff);
            // The header holds the total length including itself, low byte first, with bit 0x80 of
            // byte 1 marking encryption; byte 2 holds mainId shifted left by 2 with its low bits
            // as flags, and byte 3 holds subId. mainId must be below 64 to survive the mask.
            // Example: a 100-byte body gives size 104, so the bytes are 0x68, 0x80, then 0x18 for
            // mainId 6, then subId.
            data[1] = (byte)((size & 0xff00) >> 8);
            data[2] = (byte)((mainId << 2) & 0x00fc);
            data[3] = subId;
            if (encryptMsg)
            {
                data[1] |= 0x80;
            }

            if (noticeMsg)
            {
                data[2] |= 0x01;
            }
            if (multipleMsg)
            {
                data[2] |= 0x02;
            }

            // True means Socket.Send returned without an error, not that the server received the
            // data.
            bool result = SendMsg(data, size);
            if (result)
            {
                Common.Log.Info("Send| {0}", msg);
            }
            else
            {
                Common.Log.Error("Send fail| {0}", msg);
            }

            msg = null;
            return result;
        }
        /// <summary>
        /// 发送信息
        /// </summary>
        internal bool SendHeartBeat(HeartBeatReq msg, byte mainId, byte subId)
        {
            // Same framing as Send (50 ms wait, state check, XOR body, 4-byte header); only the
            // logging differs, and a failed heartbeat is not logged here.
            Thread.Sleep(50);

            if (!this.CheckSocketState())
                return false;

            byte[] data = new byte[1024];
            ushort size = 0;
            bool encryptMsg = true;
            bool noticeMsg = false;
            bool multipleMsg = false;

            byte[] destData = Utils.StructToBytes(msg);
            if (destData != null)
            {
                size = (ushort)destData.Length;
                Buffer.BlockCopy(destData, 0, data, 4, size);

            }
            Common.Log.Verbose("Send| SendHeartBeat start");

            // 丢入消息包大小
            size += 4;

            // 加密消息
            if (encryptMsg)
            {
                for (int i = 4; i < size; ++i)
                {
                    data[i] = (byte)(data[i] ^ 0x7b);
                }
            }

            // 封包头
            data[0] = (byte)(size & 0x00ff);
            data[1] = (byte)((size & 0xff00) >> 8);
            data[2] = (byte)((mainId << 2) & 0x00fc);
            data[3] = subId;
            if (encryptMsg)
            {
                data[1] |= 0x80;
            }

            if (noticeMsg)
            {
                data[2] |= 0x01;
            }
            if (multipleMsg)
            {
                data[2] |= 0x02;
            }

            bool result = SendMsg(data, size);
            if (result)
            {
                Common.Log.Verbose("Send| {0}", msg);
            }

            msg = null;
            return result;
        }


        private bool CheckSocketState()
        {
            if (isClose)
            {
                Common.Log.Info("已经退出");
                return false;
            }

            // A live socket overrides whatever state says, so the launch message sent from inside
            // Connect_Main, before it sets state, still goes through.
            if (m_socket != null && m_socket.Connected)
            {
                this.state = SocketState.Connect;
            }

            switch (this.state)
            {
                // 已经连接，直接发送
                case SocketState.Connect:
                    return true;

                // 发生过错误
                case SocketState.Connecting:
                case SocketState.Close:
                    // 如果已经开启线程，并且正在连接就等着
                    if (this.stage != SocketStage.FAIL && this.stage != SocketStage.OK)
                    {
                        // A stage other than FAIL or OK means a connect thread is still working,
                        // so no second one is started.
                        Common.Log.Info("正在连接 {0}", Enum.GetName(typeof(SocketStage), this.stage));
                        return false;
                    }

                    // 重连
                    Common.Log.Info("重新连接");
                    // The Connect result is ignored, since the current message is refused either
                    // way. With stage OK, a connection lost after success lands here and is
                    // retried.
                    Connect(this.currentIP, this.currentPort);

                    return false;
                // 未连接, 重连
                default:
                    if (this.Connect(this.currentIP, this.currentPort))
                    {
                        Common.Log.Info("正在开启线程进行连接");
                        return false;
                    }
                    else
                    {
                        Common.Log.Info("重连失败");
                        return false;
                    }

            }
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        private bool SendMsg(byte[] data, int size)
        {
            // Checked before taking the lock, so a socket closed after this point surfaces as an
            // exception below.
            if (m_socket == null)
                return false;

            if (!m_socket.Connected)
                return false;

            lock (this)
            {
                try
                {
                    // 发送
                    m_socket.Send(data, size, SocketFlags.None);
                }
                catch (SocketException ex)
                {
                    // Any send error marks the state Close, which ends the receive and heartbeat
                    // loops and makes the next send try to reconnect.
                    state = SocketState.Close;
                    Common.Log.Exception("Send SocketException", ex);
                    return false;
                }
                catch (Exception ex)
                {
                    state = SocketState.Close;
                    Common.Log.Exception("Send Exception", ex);
                    return false;
                }

            }
            return true;
        }

        #endregion



        /// <summary>
        /// 停止
        /// </summary>
        public void Close()
        {
            // Returns at once once isClose is set; the teardown runs on a background thread, so
            // this returns before the socket is closed.
            if (isClose)
            {
                Common.Log.Info("SocketManager Close 请勿重复调用");
                return;
            }

            Thread t = new Thread(() =>
            {
                // Set before taking the lock, so sends are refused at once, even while a connect
                // still holds the lock.
                isClose = true;

                lock (this)
                {
                    if (m_socket != null)
                    {
                        try
                        {
                            // A socket that is not connected (yet, or any more) is only closed.
                            if (m_socket.Connected)
                            {
                                m_socket.Shutdown(SocketShutdown.Both);
                            }
                            m_socket.Close(50);
                        }
                        catch (Exception exp)
                        {
                            Common.Log.Exception("Socket close exp", exp);
                        }
                        finally
                        {
                            time = 0;
                        }

                        m_socket = null;
                    }
                }


                try
                {
                    // The threads are aborted only if they are still alive; the state set below
                    // ends their loops as well.
                    if (checkThread != null && checkThread.IsAlive)
                    {
                        checkThread.Abort();
                    }

                    if (receiveThread != null && receiveThread.IsAlive)
                    {
                        receiveThread.Abort();
                    }

                }
                catch (ThreadAbortException ex)
                {
                    Common.Log.Exception(">>Security ThreadAbortException :", ex);
                }
                catch (SecurityException ex)
                {
                    Common.Log.Exception(">>Security Exception :", ex);
                }

                state = SocketState.Close;

                Common.Log.Info("全部关闭");

            });

            t.IsBackground = true;
            t.Start();

        }


        /// <summary>
        /// Heartbeat loop: every 100 ms it adds 0.1 to time, and once time passes 20, about 20 s
        /// without received data, it sends Common.HeartBeatReqMsg with ids 6 and 19 and resets the
        /// counter.
        /// </summary>
        private void CheckConnect()
        {
            while (this.state == SocketState.Connect)
            {
                if (time > 20)
                {
                    try
                    {
                        Common.Log.Verbose("send heart beat...");
                        // A failed send inside SendMsg sets state to Close, which ends this loop
                        // on its next check.
                        SendHeartBeat(Common.HeartBeatReqMsg, 6, 19);
                        time = 0;
                    }
                    catch (Exception e)
                    {
                        Common.Log.Exception("CheckConnect exp...", e);
                        this.state = SocketState.Close;
                        time = 0;
                        break;
                    }
                }

                time += 0.1f;
                Thread.Sleep(100);
            }
            time = 0;
            // Clearing the field lets the next successful connect start a new heartbeat thread.
            checkThread = null;
        }

        /// <summary>
        /// Read loop: each pass reads up to 100 bytes into a fresh buffer, hands them to
        /// MsgPktManager to append and unpack, and resets the heartbeat timer; it sleeps 100 ms
        /// between reads.
        /// </summary>
        private void Receive()
        {
            while (this.state == SocketState.Connect)
            {
                if (m_socket != null && m_socket.Connected)
                {
                    try
                    {
                        byte[] recvData = new byte[100];
                        // 接受
                        int recvLen = m_socket.Receive(recvData);

                        // For a TCP socket a zero-length read means the peer closed: the state
                        // becomes Close, so the next send reconnects.
                        if (recvLen <= 0)
                        {
                            Common.Log.Info("Receive| the server closed the connection");
                            m_socket?.Close();
                            m_socket = null;
                            break;
                        }
                        else
                        {
                            MsgPktManager.Singleton.Append(recvData, recvLen);

                            MsgPktManager.Singleton.Unpack();
                            Common.Log.Verbose("Receive msg success, reset heart beat timer!");
                            time = 0;
                        }
                    }
                    catch (SocketException ex)
                    {
                        Common.Log.Exception(
                            string.Format(">>Receive SocketException... (ErrorCode_{0}_SocketErrorCode_{1}): {2} ", ex.ErrorCode, ex.SocketErrorCode, ex.Message),
                            ex);
                        receiveThread = null;
                        // Close may have dropped the socket already.
                        m_socket?.Close();
                        m_socket = null;
                        state = SocketState.Close;
                        break;
                    }
                    catch (Exception ex)
                    {
                        Common.Log.Exception(">>Receive exception... " + ex.Message + "   " + ex.ToString(), ex);
                        receiveThread = null;
                        // Close may have dropped the socket already.
                        m_socket?.Close();
                        m_socket = null;
                        state = SocketState.Close;
                        break;
                    }
                }

                Thread.Sleep(100);
            }
            // However the loop ended, state finishes as Close, which also stops CheckConnect and
            // makes the next send reconnect.
            receiveThread = null;
            state = SocketState.Close;
        }

        ~SocketManager()
        {
            // The finalizer goes through Close, whose isClose check makes it return at once when
            // Close has already run.
            Close();
        }
    }
}
