// Stand-in for the Apache Thrift C# library: a TCP listening socket. It binds 127.0.0.1 (the
// IPC between the client's processes is loopback only) and starts listening when constructed,
// so a peer can connect as soon as the constructor returns. The address-reuse option is left as
// the runtime sets it (Mono: SO_REUSEADDR only, so a restarted server gets its port back while old
// connections are in TIME_WAIT, and a second listener on the port is still refused).
using System;
using System.Net;
using System.Net.Sockets;

namespace Thrift.Transport
{
    public class TServerSocket : TServerTransport
    {
        private readonly object sync = new object();
        private volatile TcpListener listener;

        public TServerSocket(int port)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            try
            {
                l.Start();
            }
            catch (SocketException ex)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen,
                    "Could not listen on port " + port + ": " + ex.Message, ex);
            }
            listener = l;
        }

        /// <summary>
        /// Already listening since construction; throws NotOpen after <see cref="Close"/>.
        /// </summary>
        public override void Listen()
        {
            lock (sync)
            {
                if (listener == null)
                {
                    throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Server socket closed");
                }
            }
        }

        public override TTransport Accept()
        {
            TcpListener l = listener;
            if (l == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Server socket closed");
            }
            TcpClient accepted;
            try
            {
                accepted = l.AcceptTcpClient();
            }
            catch (Exception ex)
            {
                if (listener == null || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    throw new TTransportException(TTransportException.ExceptionType.Interrupted, "Server socket closed while accepting", ex);
                }
                throw new TTransportException(TTransportException.ExceptionType.Unknown, "Accept failed: " + ex.Message, ex);
            }
            try
            {
                return new TSocket(accepted);
            }
            catch (Exception ex)
            {
                accepted.Close();
                throw new TTransportException(TTransportException.ExceptionType.Unknown, "Accepted connection unusable: " + ex.Message, ex);
            }
        }

        public override void Close()
        {
            lock (sync)
            {
                if (listener != null)
                {
                    listener.Stop();
                    listener = null;
                }
            }
        }
    }
}
