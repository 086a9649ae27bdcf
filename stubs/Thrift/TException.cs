// Stand-in for the Apache Thrift C# library: base class of the library's exceptions.
using System;

namespace Thrift
{
    /// <summary>
    /// Base of every exception the Thrift stand-in throws.
    /// </summary>
    [Serializable]
    public class TException : Exception
    {
        public TException()
        {
        }

        public TException(string message)
            : base(message)
        {
        }

        public TException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
