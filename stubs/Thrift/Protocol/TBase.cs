// Stand-in for the Apache Thrift C# library: the interfaces generated structs implement.
namespace Thrift.Protocol
{
    /// <summary>
    /// A struct that can write itself.
    /// </summary>
    public interface TAbstractBase
    {
        void Write(TProtocol oprot);
    }

    /// <summary>
    /// A struct that can write and read itself.
    /// </summary>
    public interface TBase : TAbstractBase
    {
        void Read(TProtocol iprot);
    }
}
