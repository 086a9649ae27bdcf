// Stand-in for the Apache Thrift C# library: the abstract protocol the generated code reads and
// writes through, with the nesting-depth guard the generated structs call.
using System;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Encodes Thrift values onto a transport and decodes them from it.
    /// Disposing the protocol closes its transport.
    /// </summary>
    public abstract class TProtocol : IDisposable
    {
        /// <summary>
        /// Deepest struct/container nesting accepted before the data is rejected.
        /// </summary>
        private const int RecursionLimit = 64;

        private int recursionDepth;
        private bool isDisposed;

        protected TProtocol(TTransport trans)
        {
            if (trans == null)
            {
                throw new ArgumentNullException("trans");
            }
            Transport = trans;
        }

        /// <summary>
        /// The transport the bytes go through.
        /// </summary>
        public TTransport Transport { get; private set; }

        /// <summary>
        /// Enters one level of struct or container nesting; throws when the limit is reached.
        /// The depth is left unchanged when it throws.
        /// </summary>
        public void IncrementRecursionDepth()
        {
            if (recursionDepth >= RecursionLimit)
            {
                throw new TProtocolException(TProtocolException.DEPTH_LIMIT, "Depth limit exceeded: " + recursionDepth);
            }
            recursionDepth++;
        }

        /// <summary>
        /// Leaves one level of nesting.
        /// </summary>
        public void DecrementRecursionDepth()
        {
            if (recursionDepth > 0)
            {
                recursionDepth--;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Closes the transport once; repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed && disposing)
            {
                Transport.Dispose();
            }
            isDisposed = true;
        }

        public abstract void WriteMessageBegin(TMessage message);
        public abstract void WriteMessageEnd();
        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteStructEnd();
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldEnd();
        public abstract void WriteFieldStop();
        public abstract void WriteMapBegin(TMap map);
        public abstract void WriteMapEnd();
        public abstract void WriteListBegin(TList list);
        public abstract void WriteListEnd();
        public abstract void WriteSetBegin(TSet set);
        public abstract void WriteSetEnd();
        public abstract void WriteBool(bool b);
        public abstract void WriteByte(sbyte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteDouble(double d);
        public abstract void WriteString(string s);
        public abstract void WriteBinary(byte[] b);

        public abstract TMessage ReadMessageBegin();
        public abstract void ReadMessageEnd();
        public abstract TStruct ReadStructBegin();
        public abstract void ReadStructEnd();
        public abstract TField ReadFieldBegin();
        public abstract void ReadFieldEnd();
        public abstract TMap ReadMapBegin();
        public abstract void ReadMapEnd();
        public abstract TList ReadListBegin();
        public abstract void ReadListEnd();
        public abstract TSet ReadSetBegin();
        public abstract void ReadSetEnd();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract string ReadString();
        public abstract byte[] ReadBinary();
    }
}
