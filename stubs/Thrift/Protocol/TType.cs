// Stand-in for the Apache Thrift C# library: the type ids and message types of the wire format.
namespace Thrift.Protocol
{
    /// <summary>
    /// Type id byte written before each field and in container headers.
    /// </summary>
    public enum TType : byte
    {
        Stop = 0,
        Void = 1,
        Bool = 2,
        Byte = 3,
        Double = 4,
        I16 = 6,
        I32 = 8,
        I64 = 10,
        String = 11,
        Struct = 12,
        Map = 13,
        Set = 14,
        List = 15
    }

    /// <summary>
    /// Kind of message, carried in the low byte of the message header.
    /// </summary>
    public enum TMessageType
    {
        Call = 1,
        Reply = 2,
        Exception = 3,
        Oneway = 4
    }
}
