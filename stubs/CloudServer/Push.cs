// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// the push service: TRS lookup and push token apply/cancel over HTTP, and the TCP push channel.
//
// TCP frame layout (the one PushProxy's TcpService speaks; field widths from PushProxy TcpMsgLen, command
// bytes from CmdTypeFromServer, flag bits from Control, every integer big-endian as PushProxy
// ConvertUtils writes it):
//
//   cmd(1) | total_len(2) | body            total_len = length of the whole frame, the 3 header
//                                           bytes included (a frame without body has total_len 3)
//
//   0x40 device register   client->server  control(1)=0x02 | device_id_len(1) | device_id
//                                           | net_type(1) | agent_ver(4) | chan_mode(1)
//                                           | token_len(2) | token            (strings UTF-8)
//   0x41 register reply    server->client  result(1): 0 ok, 1 app not exist (token unknown),
//                                           2 app push closed (token cancelled)
//   0x46 heartbeat         client->server  no body   (every 60 s, 30 s behind a proxy, HeartBeatConst)
//   0x47 heartbeat reply   server->client  no body
//   0x48 check connection  client->server  no body;  0x49 reply server->client, no body
//   0x44 push message      server->client  control(1) | msgid_len(1) | msgid
//                                           | payload_len(2) | payload      if control & 0x02
//                                           | cookie_len(2) | cookie        if control & 0x20
//        control bits: 0x01 payload gzipped, 0x02 has payload, 0x0C encoding mask (0x00 JSON,
//        0x04 TLV), 0x10 was cached (sent while the device was offline), 0x20 has cookie.
//        The payload is JSON {"cmd":"101","content":"<text>"}: PushToClientParameter's cmd and
//        content. The server gzips payloads over 1 KiB.
//   0x45 push ack          client->server  control(1)=0x30 | msgid_len(1) | msgid | result(1)
//
// Before its first frame a client may send "CONNECT host:port HTTP/1.1 ... \r\n\r\n" (the proxy
// mode of SocketAsyncClient.ConnectByProxy); it is answered "HTTP/1.1 200 Connection established"
// and frames follow. The secure channel (0x16/0x17/0x30) is not used; frames go in clear.
// Messages for a token with no live connection are kept (up to 100) and sent on its register.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public partial class Server
    {
        private TcpListener _pushListener;
        private readonly List<PushConnection> _connections = new List<PushConnection>();
        private readonly Dictionary<string, Queue<KeyValuePair<PushRecord, byte[]>>> _pending = new Dictionary<string, Queue<KeyValuePair<PushRecord, byte[]>>>();
        private int _msgCounter;

        private class PushConnection
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public string DeviceId, Token;
            public bool Registered;
            public readonly object WriteLock = new object();
        }

        #region HTTP: TRS and token

        private void PushHttp(Req r)
        {
            if (r.Path.StartsWith("/TRSServer/"))
            {
                r.Json(new JObject
                {
                    ["result"] = 0, ["retCode"] = 0, ["ip"] = "127.0.0.1", ["port"] = PushPort, ["heartbeat"] = 60, ["belongId"] = "-1",
                    ["serverTime"] = NowMs(), ["trsValid_min"] = 1440,
                });
                return;
            }
            string deviceId = r.Param("deviceId") ?? r.Param("deviceid") ?? r.Param("device_id") ?? r.Header("x-hw-device-id");
            if (r.Path.EndsWith("/apply"))
            {
                if (string.IsNullOrEmpty(deviceId)) { r.Json(new JObject { ["retCode"] = 4, ["retDesc"] = "no device id" }); return; }
                var t = State.PushTokens.Values.FirstOrDefault(x => x.DeviceId == deviceId);
                if (t == null)
                {
                    t = new PushToken { Token = State.NewId("pt"), DeviceId = deviceId, Created = NowMs() };
                    State.PushTokens[t.Token] = t;
                }
                string uid = r.Param("userId") ?? r.Header("userId");
                if (!string.IsNullOrEmpty(uid)) t.UserId = uid;
                r.Json(new JObject { ["retCode"] = 0, ["retDesc"] = "success", ["token"] = t.Token, ["belongId"] = "-1" });
                return;
            }
            // cancel: by token anywhere in the request, else by device id
            string token = r.AllStrings().FirstOrDefault(State.PushTokens.ContainsKey)
                ?? State.PushTokens.Values.Where(x => x.DeviceId == deviceId).Select(x => x.Token).FirstOrDefault();
            if (token == null) { r.Json(new JObject { ["retCode"] = 2, ["retDesc"] = "token not exist" }); return; }
            State.PushTokens.Remove(token);
            _pending.Remove(token);
            lock (_connections) foreach (var c in _connections.Where(c => c.Token == token).ToList()) Drop(c);
            r.Json(new JObject { ["retCode"] = 0, ["retDesc"] = "success" });
        }

        #endregion

        #region TCP

        private void StartPush(int port)
        {
            _pushListener = new TcpListener(IPAddress.Loopback, port);
            _pushListener.Start();
            PushPort = ((IPEndPoint)_pushListener.LocalEndpoint).Port;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = _pushListener.AcceptTcpClient(); }
                    catch { return; }
                    var conn = new PushConnection { Client = c, Stream = c.GetStream() };
                    lock (_connections) _connections.Add(conn);
                    new Thread(() => Serve(conn)) { IsBackground = true, Name = "CloudServer.Push" }.Start();
                }
            }) { IsBackground = true, Name = "CloudServer.PushAccept" }.Start();
        }

        private void StopPush()
        {
            try { _pushListener.Stop(); } catch { }
            lock (_connections) foreach (var c in _connections.ToList()) Drop(c);
        }

        private int PushConnectionCount()
        {
            lock (_connections) return _connections.Count(c => c.Registered);
        }

        private void Drop(PushConnection c)
        {
            lock (_connections) _connections.Remove(c);
            try { c.Client.Close(); } catch { }
        }

        private void Serve(PushConnection c)
        {
            try
            {
                var s = c.Stream;
                var head = ReadExact(s, 3);
                if (Encoding.ASCII.GetString(head) == "CON")
                {
                    // HTTP CONNECT (proxy mode): read to the blank line, say yes, go on with frames
                    var sb = new StringBuilder("CON");
                    while (!sb.ToString().EndsWith("\r\n\r\n")) sb.Append((char)ReadExact(s, 1)[0]);
                    Write(c, Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                    head = ReadExact(s, 3);
                }
                while (true)
                {
                    int total = (head[1] << 8) | head[2];
                    byte[] body = total > 3 ? ReadExact(s, total - 3) : new byte[0];
                    Frame(c, head[0], body);
                    head = ReadExact(s, 3);
                }
            }
            catch (Exception) { }
            finally { Drop(c); }
        }

        private static byte[] ReadExact(Stream s, int n)
        {
            var b = new byte[n];
            int got = 0;
            while (got < n)
            {
                int k = s.Read(b, got, n - got);
                if (k <= 0) throw new EndOfStreamException();
                got += k;
            }
            return b;
        }

        private void Frame(PushConnection c, byte cmd, byte[] b)
        {
            switch (cmd)
            {
                case 0x40:
                    int i = 1;
                    int idLen = b[i++];
                    c.DeviceId = Encoding.UTF8.GetString(b, i, idLen);
                    i += idLen + 1 + 4 + 1;
                    int tokLen = (b[i] << 8) | b[i + 1];
                    c.Token = Encoding.UTF8.GetString(b, i + 2, tokLen);
                    byte result;
                    Queue<KeyValuePair<PushRecord, byte[]>> queued = null;
                    lock (State.Sync)
                    {
                        PushToken t;
                        result = (byte)(!State.PushTokens.TryGetValue(c.Token, out t) ? 1 : 0);
                        if (result == 0 && _pending.TryGetValue(c.Token, out queued)) _pending.Remove(c.Token);
                    }
                    c.Registered = result == 0;
                    Write(c, Pack(0x41, new[] { result }));
                    if (queued != null) foreach (var f in queued) { Write(c, f.Value); lock (State.Sync) f.Key.Delivered = true; }
                    return;
                case 0x46: Write(c, Pack(0x47, new byte[0])); return;
                case 0x48: Write(c, Pack(0x49, new byte[0])); return;
                case 0x45:
                    string msgId = Encoding.UTF8.GetString(b, 2, b[1]);
                    lock (State.Sync)
                        foreach (var rec in State.PushLog.Where(x => x.MsgId == msgId)) { rec.Acked = true; rec.AckResult = b[2 + b[1]]; }
                    return;
            }
        }

        private static byte[] Pack(byte cmd, byte[] body)
        {
            int total = body.Length + 3;
            if (total > 0xFFFF) throw new ArgumentException("frame longer than 65535 bytes");
            return new[] { cmd, (byte)(total >> 8), (byte)total }.Concat(body).ToArray();
        }

        private static byte[] Be16(int n) { return new[] { (byte)(n >> 8), (byte)n }; }

        private void Write(PushConnection c, byte[] frame)
        {
            lock (c.WriteLock) c.Stream.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Pushes {"cmd":cmd,"content":json} to every push token that <paramref name="userOrToken"/>
        /// names: a push token, a push device id, or a user id (tokens bound by userDeviceRegister or
        /// token apply). Returns how many live connections got it now; tokens with no connection get
        /// it when they register.
        /// </summary>
        public int PushMessage(string userOrToken, string cmd, string json)
        {
            lock (State.Sync)
            {
                var tokens = State.PushTokens.Values.Where(t => t.Token == userOrToken || t.DeviceId == userOrToken || t.UserId == userOrToken).Select(t => t.Token).ToList();
                return tokens.Sum(t => SendPush(t, cmd, json));
            }
        }

        /// <summary>Sends (or keeps for later) one message to one token; caller holds State.Sync.</summary>
        private int SendPush(string token, string cmd, string content)
        {
            string msgId = (++_msgCounter).ToString();
            byte[] payload = Encoding.UTF8.GetBytes(new JObject { ["cmd"] = cmd, ["content"] = content ?? "" }.ToString(Newtonsoft.Json.Formatting.None));
            byte control = 0x02;
            if (payload.Length > 1024)
            {
                using (var ms = new MemoryStream())
                {
                    using (var gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(payload, 0, payload.Length);
                    payload = ms.ToArray();
                }
                control |= 0x01;
            }
            byte[] id = Encoding.UTF8.GetBytes(msgId);
            Func<byte, byte[]> frame = ctl => Pack(0x44, new[] { ctl, (byte)id.Length }.Concat(id).Concat(Be16(payload.Length)).Concat(payload).ToArray());
            var rec = new PushRecord { MsgId = msgId, Token = token, Cmd = cmd, Content = content };
            State.PushLog.Add(rec);
            List<PushConnection> live;
            lock (_connections) live = _connections.Where(c => c.Registered && c.Token == token).ToList();
            int sent = 0;
            foreach (var c in live)
            {
                try { Write(c, frame(control)); sent++; }
                catch (Exception) { Drop(c); }
            }
            rec.Delivered = sent > 0;
            if (sent == 0)
            {
                Queue<KeyValuePair<PushRecord, byte[]>> q;
                if (!_pending.TryGetValue(token, out q)) _pending[token] = q = new Queue<KeyValuePair<PushRecord, byte[]>>();
                q.Enqueue(new KeyValuePair<PushRecord, byte[]>(rec, frame((byte)(control | 0x10))));
                while (q.Count > 100) q.Dequeue();
            }
            return sent;
        }

        #endregion
    }
}
