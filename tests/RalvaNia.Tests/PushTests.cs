using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PushProxy;
using PushProxy.Service;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// Part 009: the TRS lookup, the push token and the TCP push channel, against loopback
    /// listeners that play the push servers.
    /// </summary>
    [Collection("Push")]
    public class PushTests
    {
        /// <summary>
        /// The push log lines also go to the BI log, which the program registers at sign-in.
        /// </summary>
        private class BiLog : SyreBex.Interface.IBiLog
        {
            public void OperateLog(SyreBex.Common.Enum.UpLogType logType, Dictionary<string, object> dicextend) { }
            public void OperateLog(SyreBex.Common.Enum.UpLogType logType, string code, string info, Dictionary<string, object> dicextend) { }
            public void OperateLog(SyreBex.Common.Enum.UpLogType logType, string msg, string serialnumber = null) { }
            public void OperateLog(SyreBex.Common.Enum.UpLogType logType, string code, string info, string msg, string serialnumber = null) { }
        }

        public PushTests()
        {
            if (SyreBex.Global.AppManager.Instance.Bilog == null)
            {
                SyreBex.Global.AppManager.Instance.Bilog = new BiLog();
            }
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// An HTTP listener answering each path with the given JSON; it records the bodies it got.
        /// </summary>
        private static HttpListener Serve(int port, Func<string, string, string> answer)
        {
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            Task.Run(() =>
            {
                while (http.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = http.GetContext(); } catch { return; }
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    byte[] data = Encoding.UTF8.GetBytes(answer(ctx.Request.Url.AbsolutePath, body));
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.Close();
                }
            });
            return http;
        }

        [Fact]
        public void TrsService_ParsesAndCachesAddressAndToken_AndRefusesAnErrorCode()
        {
            int port = FreePort();
            string tokenAnswer = "{\"retCode\":0,\"token\":\"tok-1\"}";
            var bodies = new List<string>();
            using (var http = Serve(port, (path, body) =>
            {
                lock (bodies) bodies.Add(path + " " + body);
                return path.EndsWith("TRSRequest") ? "{\"retCode\":0,\"ip\":\"127.0.0.1\",\"port\":5999,\"heartbeat\":20}" : tokenAnswer;
            }))
            {
                HttpConstant.DEFAULT_TRS_URL = "http://127.0.0.1:" + port;
                var trs = TrsService.GetInstance();
                trs.SetDeviceId("dev-" + Guid.NewGuid());

                Assert.True(trs.QueryTRS());
                Assert.True(trs.IsExistTrs());
                Assert.Equal("127.0.0.1", trs.GetPushIp());
                Assert.Equal(5999, trs.GetPushPort());
                Assert.Equal(20000, trs.GetHeartBeatInterval());

                Assert.False(trs.IsExistToken());
                Assert.True(trs.QueryTokenApply());
                Assert.True(trs.IsExistToken());
                Assert.Equal("tok-1", trs.GetPushToken());
                Assert.Contains(bodies, b => b.Contains("/PushTokenServer/v4/pushtoken/apply") && b.Contains(trs.GetDeviceId()));

                trs.SetDeviceId("another-device");
                Assert.False(trs.IsExistToken());
                tokenAnswer = "{\"retCode\":1,\"token\":\"tok-2\"}";
                Assert.False(trs.QueryTokenApply());
                Assert.Equal("tok-1", trs.GetPushToken());
            }
        }

        [Fact]
        public async Task TcpService_RegistersBeatsAndDeliversASplitPushWhole()
        {
            int httpPort = FreePort();
            var push = new TcpListener(IPAddress.Loopback, 0);
            push.Start();
            int pushPort = ((IPEndPoint)push.LocalEndpoint).Port;
            using (Serve(httpPort, (path, body) => path.EndsWith("TRSRequest")
                ? "{\"retCode\":0,\"ip\":\"127.0.0.1\",\"port\":" + pushPort + ",\"heartbeat\":1}"
                : "{\"retCode\":0,\"token\":\"tok-tcp\"}"))
            {
                HttpConstant.DEFAULT_TRS_URL = "http://127.0.0.1:" + httpPort;
                var trs = TrsService.GetInstance();
                trs.SetDeviceId("dev-tcp");
                Assert.True(trs.QueryTRS());
                Assert.True(trs.QueryTokenApply());

                var got = new List<PushToClientParameter>();
                var service = PushProxyService.GetInstance();
                PushMsgDelegate subscriber = o => { lock (got) got.Add((PushToClientParameter)o); };
                service.PushMsgEvent += subscriber;
                TcpService.GetInstance().ConnectSocket();
                try
                {
                    using (TcpClient peer = await push.AcceptTcpClientAsync())
                    {
                        NetworkStream stream = peer.GetStream();
                        stream.ReadTimeout = 10000;
                        byte[] register = ReadFrame(stream);
                        Assert.Equal(0x40, register[0]);
                        string registerText = Encoding.UTF8.GetString(register);
                        Assert.Contains("dev-tcp", registerText);
                        Assert.Contains("tok-tcp", registerText);
                        stream.Write(new byte[] { 0x41, 0, 4, 0 }, 0, 4);

                        Assert.Equal(0x46, ReadFrame(stream)[0]);
                        stream.Write(new byte[] { 0x47, 0, 3 }, 0, 3);
                        Assert.True(service.IsOnline);

                        byte[] payload = Encoding.UTF8.GetBytes("{\"cmd\":\"101\",\"content\":\"album changed\"}");
                        var frame = new List<byte> { 0x44, 0, 0, 0x02, 2, (byte)'m', (byte)'1', 0, (byte)payload.Length };
                        frame.AddRange(payload);
                        frame[2] = (byte)frame.Count;
                        stream.Write(frame.ToArray(), 0, 10);
                        stream.Flush();
                        await Task.Delay(300);
                        stream.Write(frame.ToArray(), 10, frame.Count - 10);

                        byte[] ack;
                        do { ack = ReadFrame(stream); } while (ack[0] == 0x46);
                        Assert.Equal(new byte[] { 0x45, 0, 8, 0x30, 2, (byte)'m', (byte)'1', 0 }, ack);
                        lock (got)
                        {
                            var message = Assert.Single(got);
                            Assert.Equal("101", message.Cmd);
                            Assert.Equal("album changed", message.Content);
                        }
                    }
                }
                finally
                {
                    service.PushMsgEvent -= subscriber;
                    TcpService.GetInstance().Quit();
                    push.Stop();
                }
            }
        }

        private static byte[] ReadFrame(Stream stream)
        {
            byte[] head = ReadExactly(stream, 3);
            int total = (head[1] << 8) | head[2];
            return head.Concat(ReadExactly(stream, total - 3)).ToArray();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] data = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
                read += n;
            }
            return data;
        }
    }
}
