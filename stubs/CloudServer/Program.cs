// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// the command line. Usage: CloudServer.exe <httpPort> [pushPort]  (0 or none picks a free port).
using System;
using System.Threading;

namespace CloudServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int http = 0, push = 0;
            if ((args.Length > 0 && !int.TryParse(args[0], out http)) || (args.Length > 1 && !int.TryParse(args[1], out push)))
            {
                Console.Error.WriteLine("usage: CloudServer.exe <httpPort> [pushPort]");
                return 2;
            }
            var server = new Server();
            if (Environment.GetEnvironmentVariable("CLOUDSERVER_TRACE") == "1") server.Trace = Console.WriteLine;
            server.Start(http, push);
            Console.WriteLine("CloudServer http://127.0.0.1:{0}/ push 127.0.0.1:{1}", server.HttpPort, server.PushPort);
            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
