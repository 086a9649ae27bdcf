// Stand-in for the Apache Thrift C# library: the abstract byte transport under a protocol.
using System;

namespace Thrift.Transport
{
    /// <summary>
    /// Carries bytes for a protocol. Writes may be held until <see cref="Flush"/>.
    /// Disposing closes the transport.
    /// </summary>
    public abstract class TTransport : IDisposable
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        /// <summary>
        /// Closes the transport; closing a closed transport does nothing.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Reads up to <paramref name="len"/> bytes; returns 0 at end of stream.
        /// </summary>
        public abstract int Read(byte[] buf, int off, int len);

        public abstract void Write(byte[] buf, int off, int len);

        /// <summary>
        /// Sends everything written so far.
        /// </summary>
        public abstract void Flush();

        /// <summary>
        /// Reads exactly <paramref name="len"/> bytes; throws EndOfFile when the peer closes first.
        /// </summary>
        public int ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int n = Read(buf, off + got, len - got);
                if (n <= 0)
                {
                    throw new TTransportException(TTransportException.ExceptionType.EndOfFile,
                        "Connection closed after " + got + " of " + len + " bytes");
                }
                got += n;
            }
            return got;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }
    }
}
