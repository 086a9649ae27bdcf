// Stand-in for the Apache Thrift C# library: the transport factory a server applies to each
// accepted connection; this one hands the connection back unchanged.
namespace Thrift.Transport
{
    public class TTransportFactory
    {
        public virtual TTransport GetTransport(TTransport trans)
        {
            return trans;
        }
    }
}
