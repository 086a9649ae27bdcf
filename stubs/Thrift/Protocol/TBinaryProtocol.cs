// Stand-in for the Apache Thrift C# library: the binary protocol. Wire format (all integers
// big-endian): message header = i32 (0x80010000 | type), name as string, i32 seqid; field header
// = type byte + i16 id, a 0 byte ends a struct; list/set header = element type byte + i32 count;
// map header = key type byte + value type byte + i32 count; string/binary = i32 length + bytes
// (strings UTF-8); bool = one byte 1/0; double = IEEE 754 bits as i64.
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Binary protocol. Messages are always written in the strict (versioned) form; both the strict
    /// and the old unversioned form are accepted when reading.
    /// </summary>
    public class TBinaryProtocol : TProtocol
    {
        private const uint Version1 = 0x80010000;
        private const uint VersionMask = 0xffff0000;

        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly byte[] scratch = new byte[8];

        public TBinaryProtocol(TTransport trans)
            : base(trans)
        {
        }

        /// <summary>
        /// Makes a binary protocol over each connection's transport.
        /// </summary>
        public class Factory : TProtocolFactory
        {
            public TProtocol GetProtocol(TTransport trans)
            {
                return new TBinaryProtocol(trans);
            }
        }

        #region Write

        public override void WriteMessageBegin(TMessage message)
        {
            WriteI32(unchecked((int)(Version1 | (uint)message.Type)));
            WriteString(message.Name);
            WriteI32(message.SeqID);
        }

        public override void WriteMessageEnd()
        {
        }

        public override void WriteStructBegin(TStruct struc)
        {
        }

        public override void WriteStructEnd()
        {
        }

        public override void WriteFieldBegin(TField field)
        {
            WriteTypeByte(field.Type);
            WriteI16(field.ID);
        }

        public override void WriteFieldEnd()
        {
        }

        public override void WriteFieldStop()
        {
            WriteTypeByte(TType.Stop);
        }

        public override void WriteMapBegin(TMap map)
        {
            WriteTypeByte(map.KeyType);
            WriteTypeByte(map.ValueType);
            WriteI32(map.Count);
        }

        public override void WriteMapEnd()
        {
        }

        public override void WriteListBegin(TList list)
        {
            WriteTypeByte(list.ElementType);
            WriteI32(list.Count);
        }

        public override void WriteListEnd()
        {
        }

        public override void WriteSetBegin(TSet set)
        {
            WriteTypeByte(set.ElementType);
            WriteI32(set.Count);
        }

        public override void WriteSetEnd()
        {
        }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (sbyte)1 : (sbyte)0);
        }

        public override void WriteByte(sbyte b)
        {
            scratch[0] = unchecked((byte)b);
            Transport.Write(scratch, 0, 1);
        }

        public override void WriteI16(short i16)
        {
            WriteBigEndian(i16, 2);
        }

        public override void WriteI32(int i32)
        {
            WriteBigEndian(i32, 4);
        }

        public override void WriteI64(long i64)
        {
            WriteBigEndian(i64, 8);
        }

        public override void WriteDouble(double d)
        {
            WriteI64(BitConverter.DoubleToInt64Bits(d));
        }

        /// <summary>
        /// Writes the UTF-8 bytes with their length; null is written as an empty string.
        /// </summary>
        public override void WriteString(string s)
        {
            // A null string is written here as an empty one, length 0; Thrift's own protocol
            // passes it to Encoding.UTF8.GetBytes, which throws ArgumentNullException.
            WriteBinary(Utf8.GetBytes(s ?? string.Empty));
        }

        public override void WriteBinary(byte[] b)
        {
            // A null array is written here as length 0 with no bytes; Thrift's own protocol reads
            // b.Length at once and throws NullReferenceException.
            if (b == null)
            {
                b = new byte[0];
            }
            WriteI32(b.Length);
            Transport.Write(b, 0, b.Length);
        }

        private void WriteTypeByte(TType type)
        {
            scratch[0] = (byte)type;
            Transport.Write(scratch, 0, 1);
        }

        private void WriteBigEndian(long value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                scratch[i] = unchecked((byte)value);
                value >>= 8;
            }
            Transport.Write(scratch, 0, size);
        }

        #endregion

        #region Read

        public override TMessage ReadMessageBegin()
        {
            int first = ReadI32();
            if (first < 0)
            {
                uint header = unchecked((uint)first);
                if ((header & VersionMask) != Version1)
                {
                    throw new TProtocolException(TProtocolException.BAD_VERSION, "Bad version in message header: 0x" + header.ToString("x8"));
                }
                TMessageType type = (TMessageType)(header & 0xff);
                string name = ReadString();
                int seqid = ReadI32();
                return new TMessage(name, type, seqid);
            }
            else
            {
                // Old unversioned form: the first i32 is the length of the name.
                string name = Utf8.GetString(ReadBytes(first));
                TMessageType type = (TMessageType)ReadByte();
                int seqid = ReadI32();
                return new TMessage(name, type, seqid);
            }
        }

        public override void ReadMessageEnd()
        {
        }

        public override TStruct ReadStructBegin()
        {
            // This stub gives the struct an empty-string name, where Thrift's protocol returns a
            // default TStruct whose Name is null.
            return new TStruct(string.Empty);
        }

        public override void ReadStructEnd()
        {
        }

        public override TField ReadFieldBegin()
        {
            TType type = ReadTypeByte();
            short id = type == TType.Stop ? (short)0 : ReadI16();
            // The field name is an empty string in this stub, where Thrift's protocol leaves Name
            // null on the TField it returns.
            return new TField(string.Empty, type, id);
        }

        public override void ReadFieldEnd()
        {
        }

        public override TMap ReadMapBegin()
        {
            TType keyType = ReadTypeByte();
            TType valueType = ReadTypeByte();
            return new TMap(keyType, valueType, ReadSize());
        }

        public override void ReadMapEnd()
        {
        }

        public override TList ReadListBegin()
        {
            TType elementType = ReadTypeByte();
            return new TList(elementType, ReadSize());
        }

        public override void ReadListEnd()
        {
        }

        public override TSet ReadSetBegin()
        {
            TType elementType = ReadTypeByte();
            return new TSet(elementType, ReadSize());
        }

        public override void ReadSetEnd()
        {
        }

        public override bool ReadBool()
        {
            return ReadByte() != 0;
        }

        public override sbyte ReadByte()
        {
            Transport.ReadAll(scratch, 0, 1);
            return unchecked((sbyte)scratch[0]);
        }

        public override short ReadI16()
        {
            return unchecked((short)ReadBigEndian(2));
        }

        public override int ReadI32()
        {
            return unchecked((int)ReadBigEndian(4));
        }

        public override long ReadI64()
        {
            return ReadBigEndian(8);
        }

        public override double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(ReadI64());
        }

        public override string ReadString()
        {
            return Utf8.GetString(ReadBinary());
        }

        public override byte[] ReadBinary()
        {
            return ReadBytes(ReadSize());
        }

        private TType ReadTypeByte()
        {
            return (TType)unchecked((byte)ReadByte());
        }

        private int ReadSize()
        {
            int size = ReadI32();
            if (size < 0)
            {
                throw new TProtocolException(TProtocolException.NEGATIVE_SIZE, "Negative length: " + size);
            }
            return size;
        }

        private byte[] ReadBytes(int length)
        {
            byte[] buf = new byte[length];
            if (length > 0)
            {
                Transport.ReadAll(buf, 0, length);
            }
            return buf;
        }

        private long ReadBigEndian(int size)
        {
            Transport.ReadAll(scratch, 0, size);
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | scratch[i];
            }
            // Sign-extend the shorter integers.
            int unused = 64 - size * 8;
            return unused == 0 ? value : (value << unused) >> unused;
        }

        #endregion
    }
}
