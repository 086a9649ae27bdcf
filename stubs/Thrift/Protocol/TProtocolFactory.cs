// Stand-in for the Apache Thrift C# library: makes the protocol a server puts on each connection.
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Wraps a connection's transport in a protocol.
    /// </summary>
    public interface TProtocolFactory
    {
        TProtocol GetProtocol(TTransport trans);
    }
}
