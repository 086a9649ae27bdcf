/*
 * Starts a Thrift thread-pool server on a background task, backed by ServerImpl, so that the local
 * peer can call into this service. It listens on the configured main port when that port is free.
 * Otherwise it takes the first free port and writes it back to the configuration. ServerStart
 * returns right away while the server keeps serving on a pool thread.
 */
using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils;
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
        /// Static and changed at startup when the configured port is taken, so it holds the port
        /// really in use.
        /// </summary>
        private static int ServerPort = SyreBex.Global.ShareData.MainPort;
        private static TServerTransport serverTransport;

        public static void ServerStart()
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        //如果配置文件指定的端口可用则使用，否则使用第一个可用的端口 
                        if (GetAvailablePortHelper.PortIsAvailable(ServerPort))
                        {
                            serverTransport = new TServerSocket(ServerPort);
                        }
                        else
                        {
                            // With the configured port busy, a free one is taken and saved to the
                            // config file so the peer can find the new port there.
                            ServerPort = GetAvailablePortHelper.GetFirstAvailablePort();
                            serverTransport = new TServerSocket(ServerPort);
                            ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.MainPort, ServerPort);   //C#主动修改配置文件中的端口
                        }

                        // The generated Processor hands each incoming RPC to ServerImpl, and the
                        // pool serves connections on several threads.
                        TServer server = new TThreadPoolServer(new Client.Processor(new ServerImpl()), serverTransport);
                        Console.WriteLine(@"Port {0} is receiving message from client.....", ServerPort);
                        // Serve blocks this pool thread for as long as the server runs.
                        server.Serve();
                    }
                    catch (Exception ex)
                    {
                        // Bind or serve failures end up here and are logged by message only, since
                        // the outer catch cannot see exceptions thrown inside the task.
                        LogHelper.WriteErrorLog(ex.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
    }
}
