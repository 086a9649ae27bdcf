// Stand-in for the Apache Thrift C# library: the header values a protocol reads and writes
// (message, struct, field and container headers).
namespace Thrift.Protocol
{
    /// <summary>
    /// Message header: method name, message type and sequence id.
    /// </summary>
    public struct TMessage
    {
        public TMessage(string name, TMessageType type, int seqid)
            : this()
        {
            Name = name;
            Type = type;
            SeqID = seqid;
        }

        public string Name { get; set; }

        public TMessageType Type { get; set; }

        public int SeqID { get; set; }
    }

    /// <summary>
    /// Struct header; the name does not travel in the binary protocol.
    /// </summary>
    public struct TStruct
    {
        public TStruct(string name)
            : this()
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Field header: type and id travel, the name does not.
    /// </summary>
    public struct TField
    {
        public TField(string name, TType type, short id)
            : this()
        {
            Name = name;
            Type = type;
            ID = id;
        }

        public string Name { get; set; }

        public TType Type { get; set; }

        public short ID { get; set; }
    }

    /// <summary>
    /// List header: element type and count.
    /// </summary>
    public struct TList
    {
        public TList(TType elementType, int count)
            : this()
        {
            ElementType = elementType;
            Count = count;
        }

        public TType ElementType { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// Set header: element type and count.
    /// </summary>
    public struct TSet
    {
        public TSet(TType elementType, int count)
            : this()
        {
            ElementType = elementType;
            Count = count;
        }

        public TType ElementType { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// Map header: key type, value type and count.
    /// </summary>
    public struct TMap
    {
        public TMap(TType keyType, TType valueType, int count)
            : this()
        {
            KeyType = keyType;
            ValueType = valueType;
            Count = count;
        }

        public TType KeyType { get; set; }

        public TType ValueType { get; set; }

        public int Count { get; set; }
    }
}
