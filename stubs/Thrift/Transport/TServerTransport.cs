// Stand-in for the Apache Thrift C# library: the listening side a server accepts connections from.
namespace Thrift.Transport
{
    public abstract class TServerTransport
    {
        /// <summary>
        /// Starts accepting connections.
        /// </summary>
        public abstract void Listen();

        /// <summary>
        /// Waits for the next connection; throws a <see cref="TTransportException"/> of type
        /// NotOpen or Interrupted once the transport is closed.
        /// </summary>
        public abstract TTransport Accept();

        /// <summary>
        /// Stops listening; a waiting <see cref="Accept"/> returns with an exception.
        /// </summary>
        public abstract void Close();
    }
}
