/*
 * Keeps one push long connection for the whole process. ConnectSocket builds a socket client whose
 * callbacks drive everything else: a successful connect sends the registration frame, received
 * bytes go through Receive, which cuts them into whole frames for Handle, and an error or close
 * goes to Reconnect, which tries again after a delay unless Quit has set isQuit. A timer sends
 * heartbeats and closes the socket when nothing has arrived for two periods. lastReceiveTime is
 * shared by Register, Receive and HeartBeat. Every pushed message and every registration change
 * leaves through PushMsgEvent as a PushToClientParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using SyreBex.Utils.Helpers;

namespace PushProxy.Service
{
    /// <summary>
    /// push 长连接。帧格式（整数大端，各字段宽度见 TcpMsgLen）：
    /// cmd(1) | total_len(2, 含这3字节) | body。
    /// 注册 0x40: control(0x02) | device_id_len(1) | device_id | net_type(1) | agent_ver(4) | chan_mode(1) | token_len(2) | token，
    /// 应答 0x41: result(1)，见 ProtocolResult；心跳 0x46/0x47、连接检测 0x48/0x49 无 body；
    /// 推送 0x44: control(1) | msgid_len(1) | msgid | payload_len(2) | payload（json {cmd, content}，control 含 HAS_GZIP_BIT 时为 gzip），
    /// 应答 0x45: control(0x30) | msgid_len(1) | msgid | result(1)。
    /// 一次读到的数据可能含半帧或多帧，按 total_len 拼接后逐帧处理。
    /// </summary>
    public class TcpService
    {
        /// <summary>
        /// Created eagerly; the private constructor makes GetInstance the only way to reach the
        /// connection.
        /// </summary>
        private static readonly TcpService instance = new TcpService();
        /// <summary>
        /// Serializes ConnectSocket and Quit, so the client, the timer and the flags are replaced
        /// in one step. Receive uses the buffer itself as its lock instead.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Holds received bytes that do not yet form a whole frame. ConnectSocket clears it, so
        /// leftovers from an old connection are never joined to new data.
        /// </summary>
        private readonly List<byte> buffer = new List<byte>();
        private SocketAsyncClient client;
        private Timer heartBeatTimer;
        /// <summary>
        /// Becomes true only when a register reply carries ProtocolResult.OK. Connect, quit and
        /// reconnect clear it.
        /// </summary>
        private bool isRegistered;
        /// <summary>
        /// Reconnect checks this flag both before it queues a retry and again after its sleep, so a
        /// Quit during the delay still stops the retry.
        /// </summary>
        private bool isQuit;
        private bool isProxy;
        /// <summary>
        /// Millisecond timestamp of the last received data. Register seeds it so the first
        /// heartbeat check does not count the time spent connecting.
        /// </summary>
        private long lastReceiveTime;
        private string userId;
        private string proxyUserName;
        private string proxyPwd;

        /// <summary>
        /// Raised for pushed messages and also for connection changes, which use cmd SocketStatus
        /// with content "true" or "false".
        /// </summary>
        public event PushMsgDelegate PushMsgEvent;

        private TcpService()
        {
        }

        public static TcpService GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 已连接且注册成功
        /// </summary>
        public bool GetTcpStatus()
        {
            // All three must hold; a connected socket whose registration was refused or is still
            // pending reports false.
            return isRegistered && client != null && client.IsConnected;
        }

        public void SetUserId(string userId)
        {
            this.userId = userId;
            LogUtils.Info("push user changed");
        }

        public void SetProxyAuthInfo(string userName, string pwd)
        {
            proxyUserName = userName;
            proxyPwd = pwd;
        }

        /// <summary>
        /// 连接 TRS 给出的 push 服务器；系统设了代理时经代理连接
        /// </summary>
        public void ConnectSocket()
        {
            lock (locker)
            {
                isQuit = false;
                isRegistered = false;
                buffer.Clear();
                // A connect registers at once; an error is logged and then reconnects; a close
                // reconnects.
                client = new SocketAsyncClient
                {
                    OnConnect = o => { LogUtils.Info(o as string); Register(); },
                    OnReceive = o => Receive((byte[])o),
                    OnErr = o => { LogUtils.Error(o as string); Reconnect(); },
                    OnClose = o => Reconnect(),
                    OnSend = o => { },
                };
                TrsService trs = TrsService.GetInstance();
                client.Init(trs.GetPushIp(), trs.GetPushPort(), (int)HeartBeatConst.PROXY_HEARTBEAT_INTERVAL, 0);
                string proxy = GetProxyAddress();
                // When ProxyHelper throws or returns an empty address, the client connects
                // directly.
                isProxy = BaseHelper.IsStringValid(proxy);
                if (isProxy)
                {
                    // A proxy address is read as host:port, and a missing port means 80;
                    // "proxyhost:8080" connects to proxyhost on port 8080, and "proxyhost"
                    // connects on port 80.
                    string[] hostPort = proxy.Split(':');
                    if (!client.ConnectByProxy(hostPort[0], hostPort.Length > 1 ? int.Parse(hostPort[1]) : 80, proxyUserName, proxyPwd))
                    {
                        Reconnect();
                    }
                }
                else
                {
                    client.Connect();
                }
                // Interval in milliseconds. A proxy connection always uses the proxy constant;
                // otherwise TRS decides, for example a heartbeat of 30 gives 30000.
                long interval = isProxy ? HeartBeatConst.PROXY_HEARTBEAT_INTERVAL : trs.GetHeartBeatInterval();
                // Disposes the timer of an earlier connection so a reconnect does not leave two
                // heartbeat timers running.
                heartBeatTimer?.Dispose();
                heartBeatTimer = new Timer(o => HeartBeat(interval), null, interval, interval);
            }
        }

        /// <summary>
        /// 退出：停心跳，关连接，不再重连
        /// </summary>
        public void Quit()
        {
            lock (locker)
            {
                // isQuit is set before the close, so if the close raises OnClose, Reconnect sees
                // it and schedules nothing.
                isQuit = true;
                isRegistered = false;
                heartBeatTimer?.Dispose();
                heartBeatTimer = null;
                client?.Close(false);
            }
        }

        private static string GetProxyAddress()
        {
            try
            {
                return ProxyHelper.GetProxyInformation().ProxyAddress;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Register()
        {
            TrsService trs = TrsService.GetInstance();
            // A null device id or token is sent as a zero-length field.
            byte[] deviceId = Encoding.UTF8.GetBytes(trs.GetDeviceId() ?? string.Empty);
            byte[] token = Encoding.UTF8.GetBytes(trs.GetPushToken() ?? string.Empty);
            // The device id length must fit the one-byte length field.
            var body = new List<byte> { Control.DEVICE_REG_REQ_CONTROL, (byte)deviceId.Length };
            body.AddRange(deviceId);
            body.Add((byte)NetWorkType.UNKNOWN);
            // agent_ver is the 4-byte big-endian value 1, and token_len below is 2 bytes.
            body.AddRange(ConvertUtils.IntToBigByteArray(1));
            body.Add((byte)PushConstSystem.KEEP_SOCKET);
            body.AddRange(ConvertUtils.ShortToBigByteArray((short)token.Length));
            body.AddRange(token);
            lastReceiveTime = BaseHelper.GetTimesStampMilliseconds();
            Send(CmdTypeFromServer.CMD_DEVICE_REG_REQ, body);
            client.Recieve();
        }

        private void HeartBeat(long interval)
        {
            if (client == null || !client.IsConnected)
            {
                return;
            }
            // 两个周期都没有收到任何数据，视为断线
            if (BaseHelper.GetTimesStampMilliseconds() - lastReceiveTime > interval * 2)
            {
                client.Close(true);
                return;
            }
            // An empty body gives a 3-byte frame whose total_len is 3.
            Send(CmdTypeFromServer.CMD_PUSH_HEARTBEAT_REQ, new List<byte>());
        }

        private void Reconnect()
        {
            // SocketStatus "false" goes out only when the connection was registered, so repeated
            // failed attempts send no further notices.
            bool wasOnline = isRegistered;
            isRegistered = false;
            if (wasOnline)
            {
                Notify(PushToClientCommand.SocketStatus, "false");
            }
            if (!isQuit)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.Sleep(5 * TimeBasic.SECONDS);
                    // Checks again after the sleep: a Quit, or a connection made meanwhile,
                    // cancels this attempt.
                    if (!isQuit && (client == null || !client.IsConnected))
                    {
                        ConnectSocket();
                    }
                });
            }
        }

        private void Send(byte cmd, List<byte> body)
        {
            var frame = new List<byte> { cmd };
            // total_len counts the 3 header bytes plus the body; a 10-byte body gives 13, sent as
            // 0x00 0x0D.
            frame.AddRange(ConvertUtils.ShortToBigByteArray((short)(TcpMsgLen.CMD + TcpMsgLen.TOTAL_LEN + body.Count)));
            frame.AddRange(body);
            client?.Send(frame.ToArray());
        }

        /// <summary>
        /// 拼接收到的数据，取出完整的帧
        /// </summary>
        private void Receive(byte[] data)
        {
            // Frames are handled after the lock is released, so Handle's sends and event handlers
            // never run under the buffer lock.
            var frames = new List<byte[]>();
            lock (buffer)
            {
                // Any data at all counts as a sign of life for HeartBeat.
                lastReceiveTime = BaseHelper.GetTimesStampMilliseconds();
                buffer.AddRange(data);
                while (buffer.Count >= TcpMsgLen.CMD + TcpMsgLen.TOTAL_LEN)
                {
                    // Big-endian length from bytes 1 and 2; for example 0x44 0x00 0x10 gives 16. A
                    // 20-byte buffer then yields one 16-byte frame and keeps 4 bytes for later.
                    int total = (buffer[1] << 8) | buffer[2];
                    // A length below the header size would never shrink the buffer (a length of 0
                    // would remove nothing and loop forever), so everything is dropped to start
                    // over.
                    if (total < TcpMsgLen.CMD + TcpMsgLen.TOTAL_LEN)
                    {
                        LogUtils.Error("bad frame length:" + total);
                        buffer.Clear();
                        break;
                    }
                    if (buffer.Count < total)
                    {
                        break;
                    }
                    frames.Add(buffer.GetRange(0, total).ToArray());
                    buffer.RemoveRange(0, total);
                }
            }
            foreach (byte[] frame in frames)
            {
                // A frame that throws is logged and the remaining frames are still handled.
                try
                {
                    Handle(frame);
                }
                catch (Exception e)
                {
                    LogUtils.Error("handle frame 0x" + frame[0].ToString("x2") + " error:" + e.Message);
                }
            }
        }

        private void Handle(byte[] frame)
        {
            int pos = TcpMsgLen.CMD + TcpMsgLen.TOTAL_LEN;
            switch (frame[0])
            {
                case CmdTypeFromServer.CMD_DEVICE_REG_RSP:
                    // Only a result byte equal to OK registers; any other byte reports "false".
                    isRegistered = frame[pos] == ProtocolResult.OK;
                    LogUtils.Info("push register result:" + frame[pos], true);
                    Notify(PushToClientCommand.SocketStatus, isRegistered.ToString().ToLower());
                    break;
                case CmdTypeFromServer.CMD_PUSH_REQ:
                    byte control = frame[pos++];
                    int msgIdLen = frame[pos++];
                    byte[] msgId = frame.Skip(pos).Take(msgIdLen).ToArray();
                    pos += msgIdLen;
                    byte result = ProtocolResult.OK;
                    if ((control & Control.HAS_PAYLOAD) != 0)
                    {
                        // payload_len is two big-endian bytes right after msgid, and the payload
                        // starts after them.
                        int payloadLen = (frame[pos] << 8) | frame[pos + 1];
                        byte[] payload = frame.Skip(pos + TcpMsgLen.PAYLOAD_LEN).Take(payloadLen).ToArray();
                        if ((control & Control.HAS_GZIP_BIT) != 0)
                        {
                            payload = ConvertUtils.Decompress(payload);
                        }
                        // A missing "cmd" or "content" is passed on as null. If parsing throws,
                        // the exception leaves Handle before the ack, so that message is not
                        // acknowledged.
                        JObject json = JObject.Parse(Encoding.UTF8.GetString(payload));
                        Notify((string)json["cmd"], (string)json["content"]);
                    }
                    // The ack echoes msgid and is sent even when the push had no payload.
                    var ack = new List<byte> { Control.MESSAGE_RSP_CONTROL, (byte)msgId.Length };
                    ack.AddRange(msgId);
                    ack.Add(result);
                    Send(CmdTypeFromServer.CMD_PUSH_RSP, ack);
                    break;
                // These replies need no action; their arrival already refreshed lastReceiveTime in
                // Receive.
                case CmdTypeFromServer.CMD_PUSH_HEARTBEAT_RSP:
                case CmdTypeFromServer.CMD_CHECK_CONNECTION_RSP:
                    break;
                default:
                    LogUtils.Info("unknown push cmd 0x" + frame[0].ToString("x2"));
                    break;
            }
        }

        private void Notify(string cmd, string content)
        {
            PushMsgEvent?.Invoke(new PushToClientParameter { cmd = cmd, content = content });
        }
    }
}
