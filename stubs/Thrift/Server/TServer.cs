// Stand-in for the Apache Thrift C# library: the base of the servers, holding what a server
// needs to serve a connection (processor factory, listening transport, transport and protocol
// factories).
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift.Server
{
    public abstract class TServer
    {
        protected TServer(TProcessorFactory processorFactory, TServerTransport serverTransport,
            TTransportFactory transportFactory, TProtocolFactory protocolFactory)
        {
            ProcessorFactory = processorFactory;
            ServerTransport = serverTransport;
            TransportFactory = transportFactory ?? new TTransportFactory();
            ProtocolFactory = protocolFactory ?? new TBinaryProtocol.Factory();
        }

        protected TProcessorFactory ProcessorFactory { get; private set; }

        protected TServerTransport ServerTransport { get; private set; }

        protected TTransportFactory TransportFactory { get; private set; }

        protected TProtocolFactory ProtocolFactory { get; private set; }

        /// <summary>
        /// Accepts and serves connections until <see cref="Stop"/>; blocks the calling thread.
        /// </summary>
        public abstract void Serve();

        /// <summary>
        /// Stops accepting connections; may be called from any thread, also from inside a call
        /// the server is serving.
        /// </summary>
        public abstract void Stop();
    }
}
