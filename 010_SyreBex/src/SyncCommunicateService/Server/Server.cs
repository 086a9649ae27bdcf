using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils.Helpers;
using System;
using System.Threading.Tasks;
using Thrift.Server;
using Thrift.Transport;

namespace SyncCommunicateService.Server
{
    public class Server
    {
        /// <summary>
        /// The port this older engine service listens on; chosen when it starts, never the main
        /// port IPCServer listens on.
        /// </summary>
        public static int ServerPort { get; private set; }
        private static TServerTransport serverTransport;

        public static void ServerStart()
        {
            try
            {
                // Serve blocks for the life of the server, so it runs on a pool thread and the
                // caller returns at once.
                Task.Run(() =>
                {
                    // MainPort ([SyncSetting], ConfigEntityType.MainPort) is IPCServer's: this service
                    // takes the first other free port and leaves the recorded main port alone.
                    ServerPort = GetAvailablePortHelper.GetFirstAvailablePort();
                    while (ServerPort == SyreBex.Global.ShareData.MainPort)
                    {
                        ServerPort = GetAvailablePortHelper.GetNextAvailablePort();
                    }
                    serverTransport = new TServerSocket(ServerPort);

                    // The processor dispatches each incoming engine call to ServerImpl on worker
                    // threads from the pool.
                    TServer server = new TThreadPoolServer(new Client.Processor(new ServerImpl()), serverTransport);
                    Console.WriteLine(@"Port {0} is receiving message from client.....", ServerPort);
                    server.Serve();

                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
    }
}
