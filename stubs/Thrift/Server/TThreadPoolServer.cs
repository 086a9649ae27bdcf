// Stand-in for the Apache Thrift C# library: a server that serves each accepted connection on a
// thread-pool thread, processing one call after another until the peer disconnects.
using System;
using System.Diagnostics;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift.Server
{
    public class TThreadPoolServer : TServer
    {
        /// <summary>
        /// Pool threads kept ready, since every open connection holds one for its lifetime.
        /// </summary>
        private const int MinWorkerThreads = 10;

        private volatile bool stop;

        /// <summary>
        /// Serves every connection with the same processor, binary protocol, no transport wrapping.
        /// </summary>
        public TThreadPoolServer(TProcessor processor, TServerTransport serverTransport)
            : this(new SingletonProcessorFactory(processor), serverTransport, null, null)
        {
        }

        public TThreadPoolServer(TProcessorFactory processorFactory, TServerTransport serverTransport,
            TTransportFactory transportFactory, TProtocolFactory protocolFactory)
            : base(processorFactory, serverTransport, transportFactory, protocolFactory)
        {
            int workers, ports;
            ThreadPool.GetMinThreads(out workers, out ports);
            if (workers < MinWorkerThreads)
            {
                ThreadPool.SetMinThreads(MinWorkerThreads, ports);
            }
        }

        public override void Serve()
        {
            try
            {
                ServerTransport.Listen();
            }
            catch (TTransportException ex)
            {
                Trace.WriteLine("TThreadPoolServer: cannot listen: " + ex.Message);
                return;
            }

            while (!stop)
            {
                TTransport client;
                try
                {
                    client = ServerTransport.Accept();
                }
                catch (TTransportException ex)
                {
                    if (stop
                        || ex.Type == TTransportException.ExceptionType.NotOpen
                        || ex.Type == TTransportException.ExceptionType.Interrupted)
                    {
                        break;
                    }
                    Trace.WriteLine("TThreadPoolServer: accept failed: " + ex.Message);
                    continue;
                }
                ThreadPool.QueueUserWorkItem(state => ServeClient((TTransport)state), client);
            }

            ServerTransport.Close();
        }

        public override void Stop()
        {
            stop = true;
            ServerTransport.Close();
        }

        /// <summary>
        /// Runs the calls of one connection until the peer closes it, the processor returns false
        /// or the server is stopped; the call in progress still gets its reply.
        /// </summary>
        private void ServeClient(TTransport client)
        {
            TTransport inputTransport = null;
            TTransport outputTransport = null;
            try
            {
                TProcessor processor = ProcessorFactory.GetProcessor(client, this);
                inputTransport = TransportFactory.GetTransport(client);
                outputTransport = TransportFactory.GetTransport(client);
                TProtocol inputProtocol = ProtocolFactory.GetProtocol(inputTransport);
                TProtocol outputProtocol = ProtocolFactory.GetProtocol(outputTransport);
                while (!stop && processor.Process(inputProtocol, outputProtocol))
                {
                }
            }
            catch (TTransportException)
            {
                // The peer closed the connection or it broke: the connection simply ends.
            }
            catch (Exception ex)
            {
                Trace.WriteLine("TThreadPoolServer: connection ended by error: " + ex);
            }
            finally
            {
                if (inputTransport != null)
                {
                    inputTransport.Close();
                }
                if (outputTransport != null)
                {
                    outputTransport.Close();
                }
                client.Close();
            }
        }

        private sealed class SingletonProcessorFactory : TProcessorFactory
        {
            private readonly TProcessor processor;

            public SingletonProcessorFactory(TProcessor processor)
            {
                this.processor = processor;
            }

            public TProcessor GetProcessor(TTransport trans, TServer server = null)
            {
                return processor;
            }
        }
    }
}
