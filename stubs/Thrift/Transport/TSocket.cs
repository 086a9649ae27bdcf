// Stand-in for the Apache Thrift C# library: a TCP client transport. Incoming bytes are read
// through a buffer; outgoing bytes are held until Flush and then sent together.
using System;
using System.IO;
using System.Net.Sockets;

namespace Thrift.Transport
{
    /// <summary>
    /// TCP connection to host:port, or a connection a <see cref="TServerSocket"/> accepted.
    /// It can be opened again after <see cref="Close"/>.
    /// </summary>
    public class TSocket : TTransport
    {
        private const int BufferSize = 8192;

        private readonly string host;
        private readonly int port;
        private readonly object closeLock = new object();
        private volatile TcpClient client;
        private volatile Stream input;
        private volatile Stream output;
        private int timeout;

        public TSocket(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        /// <summary>
        /// Wraps a connection accepted by a server socket.
        /// </summary>
        internal TSocket(TcpClient accepted)
        {
            Attach(accepted);
        }

        /// <summary>
        /// Send and receive timeout in milliseconds; 0 waits forever. May be set before or after
        /// <see cref="Open"/>.
        /// </summary>
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value < 0 ? 0 : value;
                TcpClient c = client;
                if (c != null)
                {
                    try
                    {
                        c.ReceiveTimeout = timeout;
                        c.SendTimeout = timeout;
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        public override bool IsOpen
        {
            get
            {
                TcpClient c = client;
                try
                {
                    return c != null && c.Client != null && c.Connected;
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        public override void Open()
        {
            if (IsOpen)
            {
                throw new TTransportException(TTransportException.ExceptionType.AlreadyOpen, "Socket already open");
            }
            if (string.IsNullOrEmpty(host))
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open a socket without a host");
            }
            if (port <= 0 || port > 65535)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open a socket on port " + port);
            }

            Close();
            TcpClient c = new TcpClient();
            try
            {
                // Connect here has no time limit, because Timeout only sets the send and receive
                // timeouts of the attached client; the library's TSocket instead waits at most
                // Timeout for the connection and throws TimedOut when it expires.
                c.Connect(host, port);
            }
            catch (Exception ex)
            {
                c.Close();
                throw new TTransportException(TTransportException.ExceptionType.NotOpen,
                    "Cannot connect to " + host + ":" + port + ": " + ex.Message, ex);
            }
            Attach(c);
        }

        public override void Close()
        {
            lock (closeLock)
            {
                // Bytes not yet flushed are dropped.
                if (client != null)
                {
                    client.Close();
                }
                client = null;
                input = null;
                output = null;
            }
        }

        public override int Read(byte[] buf, int off, int len)
        {
            Stream s = input;
            if (s == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Socket not open");
            }
            try
            {
                return s.Read(buf, off, len);
            }
            catch (Exception ex)
            {
                throw Wrap(ex, "read");
            }
        }

        public override void Write(byte[] buf, int off, int len)
        {
            Stream s = output;
            if (s == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Socket not open");
            }
            try
            {
                s.Write(buf, off, len);
            }
            catch (Exception ex)
            {
                throw Wrap(ex, "write");
            }
        }

        public override void Flush()
        {
            Stream s = output;
            if (s == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Socket not open");
            }
            try
            {
                s.Flush();
            }
            catch (Exception ex)
            {
                throw Wrap(ex, "flush");
            }
        }

        private void Attach(TcpClient c)
        {
            c.NoDelay = true;
            c.ReceiveTimeout = timeout;
            c.SendTimeout = timeout;
            NetworkStream stream = c.GetStream();
            lock (closeLock)
            {
                client = c;
                // Two buffers over the one stream: one only read from, one only written to.
                input = new BufferedStream(stream, BufferSize);
                output = new BufferedStream(stream, BufferSize);
            }
        }

        private static TTransportException Wrap(Exception ex, string operation)
        {
            if (ex is TTransportException)
            {
                return (TTransportException)ex;
            }
            if (ex is ObjectDisposedException || ex is NullReferenceException)
            {
                return new TTransportException(TTransportException.ExceptionType.NotOpen, "Socket closed during " + operation, ex);
            }
            SocketException se = ex as SocketException ?? ex.InnerException as SocketException;
            if (se != null && (se.SocketErrorCode == SocketError.TimedOut || se.SocketErrorCode == SocketError.WouldBlock))
            {
                return new TTransportException(TTransportException.ExceptionType.TimedOut, "Socket " + operation + " timed out", ex);
            }
            if (se != null && se.SocketErrorCode == SocketError.Interrupted)
            {
                return new TTransportException(TTransportException.ExceptionType.Interrupted, "Socket " + operation + " interrupted", ex);
            }
            return new TTransportException(TTransportException.ExceptionType.Unknown, "Socket " + operation + " failed: " + ex.Message, ex);
        }
    }
}
