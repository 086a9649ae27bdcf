// Stand-in for the Apache Thrift C# library: the processor contract the generated service code
// implements, and the factory a server asks for one processor per connection.
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;

namespace Thrift
{
    /// <summary>
    /// Handles one call: reads a request message from <paramref name="iprot"/> and writes the reply
    /// to <paramref name="oprot"/>. Returns false when the connection should end.
    /// </summary>
    public interface TProcessor
    {
        bool Process(TProtocol iprot, TProtocol oprot);
    }

    /// <summary>
    /// Gives the processor that serves one accepted connection.
    /// </summary>
    public interface TProcessorFactory
    {
        TProcessor GetProcessor(TTransport trans, TServer server = null);
    }
}
