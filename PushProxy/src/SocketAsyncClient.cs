/*
 * Wraps one TCP socket to the push server and offers three ways to connect: a direct asynchronous
 * connect, a blocking connect, and a tunnel through an HTTP proxy using CONNECT. Init must supply
 * the server, port and timeouts before any connect. Results are reported through the OnConnect,
 * OnReceive, OnErr and OnClose delegates. These are invoked without null checks, so they must be
 * assigned first. All paths share the isConnected flag. Close clears it first, so pending send and
 * receive callbacks stop instead of touching a closed socket.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Text;

namespace PushProxy
{
    public class SocketAsyncClient
    {
        /// <summary>
        /// socket
        /// </summary>
        private Socket clientSocket;

        /// <summary>
        /// 服务端IP地址
        /// </summary>
        private string server;

        /// <summary>
        /// 服务端口
        /// </summary>
        private int port;

        /// <summary>
        /// 发送超时
        /// </summary>
        private int sendTimeout = 60000;

        /// <summary>
        /// 接受超时
        /// </summary>
        private int receiveTimeout = 10000;

        /// <summary>
        /// 是否连接上
        /// </summary>
        private bool isConnected = false;

        /// <summary>
        /// 连接成功事件
        /// </summary>
        public DelegateMsg OnConnect;

        /// <summary>
        /// 发送事件
        /// </summary>
        public DelegateMsg OnSend;

        /// <summary>
        /// 接受事件
        /// </summary>
        public DelegateMsg OnReceive;

        /// <summary>
        /// 异常事件
        /// </summary>
        public DelegateMsg OnErr;

        /// <summary>
        /// 关闭事件
        /// </summary>
        public DelegateMsg OnClose;

        /// <summary>
        /// 获取设置IsConnected
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
        }


        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="desServerIp">服务端IP</param>
        /// <param name="desServerPort">服务端端口</param>
        /// <param name="sendTo">发送超时毫秒</param>
        /// <param name="receiveTo">接受超时毫秒</param>
        public void Init(string desServerIp, int desServerPort, int sendTo, int receiveTo)
        {
            // Only stores the values. The timeouts take effect when a later connect creates the
            // socket.
            server = desServerIp;
            port = desServerPort;
            sendTimeout = sendTo;
            receiveTimeout = receiveTo;
        }

        /// <summary>
        /// 代理方式连接
        /// </summary>
        /// <returns></returns>
        public bool ConnectByProxy(string proxyAddress, int proxyPort,string proxyUserName,string proxyPwd)
        {
            LogUtils.Info("<current connect type is proxy>");
            try
            {
                IPAddress ip = null;
                try
                {
                    // A host name that is not an IP literal is resolved through DNS, and its first
                    // address is used.
                    ip = IPAddress.Parse(proxyAddress);
                }
                catch (FormatException)
                {
                    ip = Dns.GetHostEntry(proxyAddress).AddressList[0];
                }

                //ProxySocket创建.
                IPEndPoint tmpRemoteEP = new IPEndPoint(ip, proxyPort);
                // The proxy leg uses a blocking connect, so this method waits until the proxy
                // accepts or the connect fails.
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                clientSocket.SendTimeout = sendTimeout;
                clientSocket.ReceiveTimeout = receiveTimeout;
                clientSocket.Connect(tmpRemoteEP);
                LogUtils.Info("<Proxy Socket Connecting>",true);
                
                // CONNECT targets the server and port stored by Init, not the proxy, giving a line
                // such as "CONNECT host:5223 HTTP/1.1". The request ends with the blank line after
                // User-Agent.
                string strHeaders = string.Format("CONNECT {0}:{1:D} HTTP/1.1\r\n", server, port);
                string strHost = string.Format("Host:{0}:{1:D}\r\n", server, port);
                string strKeepAlive = string.Format("Proxy-Connection: Keep-Alive\r\n");

                string strAgent = string.Format("User-Agent: PC/0.1\r\n\r\n");
                string auth = String.Empty;

                if (BaseHelper.IsStringValid(proxyUserName))//需要验证
                {
                    // Basic credentials are "user:password" encoded as UTF-8 and then Base64. The
                    // header is added only when the user name is non-empty.
                    String userPwd = proxyUserName + ":" + proxyPwd;
                    String encodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes(userPwd));
                    auth = string.Format("Proxy-Authorization: Basic {0}\r\n",encodedString);
                    LogUtils.Info("current proxy use auth");
                }
                else
                {
                    LogUtils.Info("current proxy no use auth");
                }

                string strRequest = strHeaders + strHost + strKeepAlive + auth + strAgent;
                byte[] strRequestBuffer = Encoding.ASCII.GetBytes(strRequest);

                clientSocket.Send(strRequestBuffer);
                byte[] recvBytes = new byte[1024];

                // The whole 1024-byte buffer is decoded, trailing zero bytes included, so
                // Substring(9, 3) never runs past the end. For "HTTP/1.1 200 Connection
                // established", characters 9–11 are "200", which matches HttpStatusCode.OK. Any
                // other status, or receiving zero bytes, falls through to return false.
                if (clientSocket.Receive(recvBytes) > 0 && ConvertUtils.ByteArrayToString(recvBytes).Substring(9, 3).Equals((Convert.ToInt32(HttpStatusCode.OK)) + ""))
                {
                    isConnected = true;
                    OnConnect("Proxy Socket Connected");
                    return true;
                }
            }
            catch (Exception e)
            {
                LogUtils.Error("use proxy exception：" + e.Message,true);
            }

            return false;
        }

        /// <summary>
        /// 异歩方式连接
        /// </summary>
        public void Connect()
        {
            try
            {
                // The server must be an IP literal here, since no DNS lookup is done. BeginConnect
                // returns at once and ConnectCallBack finishes the connect later. Setup errors are
                // reported through OnErr.
                IPAddress ip = IPAddress.Parse(server);
                IPEndPoint tmpRemoteEP = new IPEndPoint(ip, port);
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                clientSocket.SendTimeout = sendTimeout;
                clientSocket.ReceiveTimeout = receiveTimeout;
                clientSocket.BeginConnect(tmpRemoteEP, ConnectCallBack, clientSocket);
                LogUtils.Info("Socket AsyncConnect Connecting", true);
            }
            catch (Exception e)
            {
                SetExceptionMsg(e, "Connect");
            }
        }

        /// <summary>
        /// 阻塞方式连接
        /// </summary>
        /// <returns></returns>
        public bool ConnectSync()
        {
            try
            {
                // Blocking variant that sets isConnected from the outcome and returns it. It
                // raises neither OnConnect nor OnErr, and failures are only logged.
                IPAddress ip = IPAddress.Parse(server);
                IPEndPoint tmpRemoteEP = new IPEndPoint(ip, port);
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                clientSocket.SendTimeout = sendTimeout;
                clientSocket.ReceiveTimeout = receiveTimeout;

                clientSocket.Connect(tmpRemoteEP);
                isConnected = true;
            }
            catch (Exception e)
            {
                isConnected = false;
                LogUtils.Info("ConnectSync：" + e.Message, true);
            }
            return isConnected;
        }

        private void ConnectCallBack(IAsyncResult iar)
        {
            try
            {
                // The socket passed as async state is completed here. EndConnect throws if the
                // connect failed, which routes to OnErr instead of marking the client connected.
                Socket mySocket = (Socket)iar.AsyncState;
                mySocket.EndConnect(iar);

                isConnected = true;
                //广播
                OnConnect("Socket Connected");
            }
            catch (Exception e)
            {
                SetExceptionMsg(e, "ConnectCallBack");
            }
        }

        /// <summary>
        /// 请求AESCBC模式数据
        /// </summary>
        /// <param name="msg"></param>
        public byte[] RequestAESCBC(byte[] msg)
        {
            // Synchronous request and response. Returns null for empty input, when not connected,
            // when nothing is received, or on error, which is also reported to OnErr. The reply is
            // whatever a single Receive returns, at most 1024 bytes, cut to the received count. A
            // receive timeout surfaces as an exception here.
            if (msg == null || msg.Length == 0)
            {
                return null;
            }

            try
            {
                if (!isConnected)
                {
                    LogUtils.Info("RequestAESCBC Disconnect" + !isConnected);
                    return null;
                }

                clientSocket.Send(msg);

                byte[] bytes = new byte[1024];

                int content = clientSocket.Receive(bytes);
                if (content > 0)
                {
                    var arr = bytes.Skip(0).Take(content).ToArray();
                    return arr;
                }

            }
            catch (Exception e)
            {
                SetExceptionMsg(e, "RequestAESCBC");
            }

            return null;
        }

        /// <summary>
        /// Socket发送
        /// </summary>
        /// <param name="msg">报文</param>
        public void Send(byte[] msg)
        {
            // Fire-and-forget send that returns at once and reports failures only through OnErr.
            // Empty input is dropped silently, and input on a disconnected client is dropped with
            // a log entry.
            if (msg == null || msg.Length == 0)
            {
                return;
            }

            if (!isConnected)
            {
                LogUtils.Info("Send Disconnect", true);
                return;
            }

            try
            {
                ////注意：此处如果用异歩接受，当服务端强制关闭Socket，客户端接受线程出错，此时如果发送消息则出错
                clientSocket.BeginSend(msg, 0, msg.Length, SocketFlags.None, asyncResult =>
                {
                    try
                    {
                        // Close may have run between BeginSend and this callback, so the flag is
                        // checked again before EndSend.
                        if (!isConnected)
                        {
                            LogUtils.Info("EndSend Disconnect", true);
                            return;
                        }
                        clientSocket.EndSend(asyncResult);
                    }
                    catch (Exception e)
                    {
                        SetExceptionMsg(e, "EndSend");
                    }
                }, null);
            }
            catch (Exception e)
            {
                SetExceptionMsg(e, "Send");
            }
        }

        /// <summary>
        /// Socket接受
        /// </summary>
        public void Recieve()
        {
            // Keeps one receive pending at a time. Each completion copies the received bytes,
            // raises OnReceive, then calls Recieve again to arm the next read. Because OnReceive
            // runs before re-arming, a slow handler delays further reads.
            if (!isConnected)
            {
                LogUtils.Info("Recieve Disconnect");
                return;
            }

            //缓冲大小为20kb，当大缓冲到来时需要扩大缓冲区处理，此方法IO处理速度快，内存开销大
            byte[] data = new byte[20480];

            try
            {
                clientSocket.BeginReceive(data, 0, data.Length, SocketFlags.None, asyncResult =>
                {
                    try
                    {
                        // After Close clears the flag, a late completion ends the chain here
                        // without calling EndReceive.
                        if (!isConnected)
                        {
                            LogUtils.Info("EndReceive disconnect",true);
                            return;
                        }
                        // EndReceive returns 0 when the peer has closed its side. That case goes
                        // to Close(true) and so raises OnClose.
                        int count = clientSocket.EndReceive(asyncResult);

                        if (count > 0)
                        {
                            //有效数据区域
                            byte[] recData = new byte[count];
                            Array.Copy(data, recData, count);

                            //广播
                            OnReceive(recData);

                            //持续监听
                            Recieve();
                        }
                        else
                        {
                            Close(true);//有可能网络问题
                        }
                    }
                    catch (Exception e)
                    {
                        SetExceptionMsg(e, "EndReceive");
                    }
                }, null);
            }
            catch (Exception e)
            {
                SetExceptionMsg(e, "Recieve");
            }
        }

        /// <summary>
        /// 关闭Socket
        /// </summary>
        public void Close(bool isReconn)
        {
            try
            {
               LogUtils.Info("socket close",true);
                // The flag is cleared before shutdown so that in-flight send and receive callbacks
                // see it and return early. Shutdown is attempted only while the socket reports
                // Connected. OnClose fires only when isReconn is true and is passed that flag.
                // Exceptions are logged, not rethrown.
                isConnected = false;
                if (clientSocket != null)
                {
                    if (clientSocket.Connected)
                    {
                        clientSocket.Shutdown(SocketShutdown.Both);
                    }
                    clientSocket.Close();
                }

                if (isReconn)
                {
                    OnClose(isReconn);
                }
            }
            catch (Exception e)
            {
                LogUtils.Info("socket close exception:" + e.Message,true);
            }
        }

        public void SetSoLinger(bool enabled, int seconds)
        {
            // Applied only to a connected socket, and otherwise does nothing. LingerOption(true,
            // n) makes Close wait up to n seconds for unsent data.
            if (clientSocket != null && clientSocket.Connected)
            {
                try
                {
                    clientSocket.LingerState = new LingerOption(enabled, seconds);
                }
                catch (Exception e)
                {
                    LogUtils.Info("SetSoLinger error:"+e.Message);
                }
            }
        }

        /// <summary>
        /// 异常消息集中处理。
        /// </summary>
        /// <param name="e">异常</param>
        /// <param name="msg">消息</param>
        private void SetExceptionMsg(Exception e, string msg)
        {
            // The error code is filled in only for a SocketException. Other exceptions produce
            // text like "Socket Send error: =>message" with an empty code.
            string eMsg = e.Message;
            string eCode = string.Empty;
            if (e is SocketException)
            {
                eCode = ((SocketException)e).ErrorCode + "";
            }

            //广播错误消息
            OnErr(string.Format("Socket {0} error:{1} =>{2}", msg, eCode, eMsg));
        }
    }
}
