// Stand-in for the Apache Thrift C# library: errors of the byte transport (not open, closed by
// the peer, timed out, interrupted).
using System;

namespace Thrift.Transport
{
    /// <summary>
    /// The connection could not carry the bytes.
    /// </summary>
    [Serializable]
    public class TTransportException : TException
    {
        public enum ExceptionType
        {
            Unknown,
            NotOpen,
            AlreadyOpen,
            TimedOut,
            EndOfFile,
            Interrupted
        }

        public TTransportException(ExceptionType type, string message)
            : base(message)
        {
            Type = type;
        }

        public TTransportException(ExceptionType type, string message, Exception inner)
            : base(message, inner)
        {
            Type = type;
        }

        public ExceptionType Type { get; private set; }
    }
}
