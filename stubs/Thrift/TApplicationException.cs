// Stand-in for the Apache Thrift C# library: the application-level error a server sends back in
// an Exception-type message (a struct: field 1 message string, field 2 type i32).
using System;
using Thrift.Protocol;

namespace Thrift
{
    /// <summary>
    /// Error reported by the remote side of a call, read from and written to the wire.
    /// </summary>
    [Serializable]
    public class TApplicationException : TException
    {
        /// <summary>
        /// Error kinds; the numbers are the ones that travel in field 2.
        /// </summary>
        public enum ExceptionType
        {
            Unknown = 0,
            UnknownMethod = 1,
            InvalidMessageType = 2,
            WrongMethodName = 3,
            BadSequenceID = 4,
            MissingResult = 5,
            InternalError = 6,
            ProtocolError = 7,
            InvalidTransform = 8,
            InvalidProtocol = 9,
            UnsupportedClientType = 10
        }

        private const short MessageFieldId = 1;
        private const short TypeFieldId = 2;

        public TApplicationException()
        {
        }

        public TApplicationException(ExceptionType type)
        {
            Type = type;
        }

        public TApplicationException(ExceptionType type, string message)
            : base(message)
        {
            Type = type;
        }

        /// <summary>
        /// The kind of error.
        /// </summary>
        public ExceptionType Type { get; private set; }

        /// <summary>
        /// Reads the exception struct that follows an Exception-type message header.
        /// Unknown fields and fields of an unexpected type are skipped.
        /// </summary>
        public static TApplicationException Read(TProtocol iprot)
        {
            string message = null;
            ExceptionType type = ExceptionType.Unknown;

            iprot.ReadStructBegin();
            while (true)
            {
                TField field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop)
                {
                    break;
                }
                if (field.ID == MessageFieldId && field.Type == TType.String)
                {
                    message = iprot.ReadString();
                }
                else if (field.ID == TypeFieldId && field.Type == TType.I32)
                {
                    type = (ExceptionType)iprot.ReadI32();
                }
                else
                {
                    TProtocolUtil.Skip(iprot, field.Type);
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();

            return new TApplicationException(type, message);
        }

        /// <summary>
        /// Writes the exception struct; the caller writes the message header around it.
        /// </summary>
        public void Write(TProtocol oprot)
        {
            oprot.WriteStructBegin(new TStruct("TApplicationException"));
            if (!string.IsNullOrEmpty(Message))
            {
                oprot.WriteFieldBegin(new TField("message", TType.String, MessageFieldId));
                oprot.WriteString(Message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldBegin(new TField("type", TType.I32, TypeFieldId));
            oprot.WriteI32((int)Type);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }
    }
}
