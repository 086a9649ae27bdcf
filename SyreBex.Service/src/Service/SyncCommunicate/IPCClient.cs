/*
 * Keeps one Thrift client connection from this process to the Drive server on the loopback port in
 * ShareData.SyncPort, and sends commands over it. The connection lives in static fields behind one
 * lock. StartConnectAndListen builds it, ResetClient tears it down and clears
 * ShareData.IsSyreBexConnectToDrive, and every public send method checks that flag before sending.
 * When a call on the shared client throws, the send methods reset, reconnect and try once more, so
 * a command is sent at most twice. Message commands 0, 4 and 6 skip the shared client and open
 * their own short-lived socket for a single call.
 */
using System;
using System.Threading.Tasks;
using IPC;
using Thrift.Transport;
using Thrift.Protocol;
using System.Diagnostics;
using System.Threading;
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils;
using SyreBex.Common.Enum;

namespace SyreBex.Service.SyncCommunicate
{
    public class IPCClient
    {

        /// <summary>
        /// ResetClient sets this to null, so the next GetInstance returns a new object. The
        /// connection itself is static, so old and new instances use the same client and socket.
        /// </summary>
        private static IPCClient instance = null;
        /// <summary>
        /// Guards client, tSocket and instance. It also serializes every call on the shared client,
        /// so only one request and reply is in flight on that socket at a time.
        /// </summary>
        private static readonly object locker = new object();

        private IPCClient()
        {

        }
        /// <summary>
        /// Shared by all instances. It is null while disconnected, and StartConnectAndListen builds
        /// a new one only when it is null.
        /// </summary>
        private static IPC.Client client = null;
        private static TSocket tSocket;
        /// <summary>
        /// Clears the connected flag first, so send methods that check it stop using the connection
        /// before it is disposed. When nothing is connected, it only clears the flag and instance,
        /// because each field is null-checked.
        /// </summary>
        public static void ResetClient()
        {
            lock (locker)
            {
                ShareData.IsSyreBexConnectToDrive = false;

                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (tSocket != null)
                {
                    tSocket.Close();
                    tSocket = null;
                }
                instance = null;
            }
        }

        /// <summary>
        /// Double-checked creation. The outer check skips the lock once an instance exists. The
        /// inner check stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static IPCClient GetInstance()
        {
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new IPCClient();

                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Must follow ResetClient when reconnecting. Every retry path in this class calls
        /// ResetClient first, because a new client is only built while the field is null.
        /// </summary>
        public void StartConnectAndListen()
        {
            lock (locker)
            {
                string ip = "127.0.0.1";
                int port = ShareData.SyncPort;
                tSocket = new TSocket(ip, port);
                TProtocol protocol = new TBinaryProtocol(tSocket);
                try
                {
                    // An existing client is kept untouched. Only a cleared client leads to
                    // building a new one and opening the socket.
                    if (client == null)
                    {
                        // The client wraps the protocol before the socket is opened. Open is the
                        // step that throws when nothing is listening on the port.
                        client = new Client(protocol);
                        tSocket.Open();
                        LogHelper.WriteSyncLog("Build connect SyreBex as Client,and Drive as Server Success！Port:" + port.ToString());
                    }
                    // Reached only when Open did not throw, so the send methods treat a true flag
                    // as a live connection.
                    ShareData.IsSyreBexConnectToDrive = true;
                }
                catch (Exception e)
                {
                    // On failure, the connection fields are cleared and the flag set false. Later
                    // sends then only log instead of calling.
                    tSocket.Close();
                    client.Dispose();
                    client = null;
                    tSocket = null;
                    ShareData.IsSyreBexConnectToDrive = false;
                    LogHelper.WriteSyncLog("Build connect SyreBex as Client,and Drive as Server Error！Port:" + port.ToString());
                    LogHelper.WriteErrorLog(e.Message);
                }
            }

        }
        /// <summary>
        /// Runs a Thrift Processor backed by a new IPCServer on a pool thread, reading requests
        /// from and writing replies to the given socket. The loop body breaks at once, so Process
        /// is called at most once, and any exception is only written to the console.
        /// </summary>
        private void StartListern(TSocket tSocket)
        {

            Task.Run(() =>
            {
                Processor processor = new Processor(new IPCServer());
                try
                {
                    while (processor.Process(new TBinaryProtocol(tSocket), new TBinaryProtocol(tSocket)))
                    {
                        break;
                    }
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
            });
        }
        /// <summary>
        /// IPC Message Command
        /// </summary>
        public bool PushMessageCommand(int command,string message)
        {
            // Returns false without sending when the flag says the drive is not connected.
            // Otherwise the result is whatever the chosen path reports, and false after any
            // failure.
            bool res = false;
            if (ShareData.IsSyreBexConnectToDrive)
            {
                switch (command)
                {
                    // Command 4 uses its own socket with a 1000 ms limit, serialized per instance
                    // rather than by the shared lock.
                    case 4:
                        res = PushMessageCommandHandler(command, message);
                        break;
                    // Commands 0 and 6 also use their own socket, but set no timeout on it.
                    case 0:
                    case 6:
                        LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushMessageCommand", command.ToString());
                        res = PushMessageCommandWithNoTimeOut(command, message);
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushMessageCommand", res.ToString());
                        break;
                    default:
                        // Counts retries. For example, if command 3 throws on the first call:
                        // reset and reconnect, num goes from 0 to 1, and the loop sends again. If
                        // that throws too, it reconnects again and then exits with res still
                        // false.
                        int num = 0;
                        while (true)
                        {
                            try
                            {
                                LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushMessageCommand", command.ToString());
                                // The shared client is read and used under the lock, so a
                                // concurrent ResetClient cannot dispose it in the middle of a
                                // call.
                                lock (locker) res = client.PushMessageCommand(command, message);
                                LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushMessageCommand", res.ToString());
                                break;
                            }
                            catch (Exception ex)
                            {

                                LogHelper.WriteErrorLog("errorCommand" + command + ex.Message);
                                // Command 2 is never retried and never triggers a reconnect. It
                                // returns false at the first failure.
                                if (command == 2)
                                {
                                    LogHelper.WriteTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "Get SyncDisk Transfer Information,Catch  Error No Retry.");
                                    return res;
                                }
                                LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushMessageCommand", "Restart IPC Client!");
                                // Reset comes before connect, because StartConnectAndListen reuses
                                // a non-null client instead of building a fresh one.
                                ResetClient();
                                StartConnectAndListen();

                            }
                            // A successful call breaks out earlier, so this test is reached only
                            // after a failure. It ends the loop after the second attempt.
                            if (num >= 1)
                            {
                                break;
                            }
                            num++;
                        }
                        break;

                }
            }
            else
            {
                LogHelper.WriteSyncLog("Not build connect SyreBex as Client,and Drive as Server Error!");
            }
            return res;
        }
        /// <summary>
        /// Opens a new loopback socket for this one call and closes it afterwards. It does not use
        /// the shared client or the lock, so it can run while another thread holds the lock. Any
        /// failure is logged and yields false.
        /// </summary>
        private bool PushMessageCommandWithNoTimeOut(int command,string message)
        {
            bool res = false;
            Thread.Sleep(10);
            TSocket tSocketLoc = new TSocket("127.0.0.1", ShareData.SyncPort);
            IPC.Client clientLoc = new IPC.Client(new TBinaryProtocol(tSocketLoc));
            try
            {
                tSocketLoc.Open();
                res = clientLoc.PushMessageCommand(command, message);
                tSocketLoc.Close();
                clientLoc.Dispose();
            }
            catch (Exception ee)
            {
                tSocketLoc.Close();
                clientLoc.Dispose();
                LogHelper.WriteErrorLog(ee.Message);
            }
            return res;
        }
        /// <summary>
        /// Locks on this instance rather than on the static lock, so command-4 calls on the same
        /// instance run one at a time. An instance created after ResetClient has its own lock.
        /// </summary>
        private bool PushMessageCommandHandler(int command, string message)
        {
            lock (this)
            {
                bool res = false;

                Thread.Sleep(10);

                TSocket tSocketLoc = new TSocket("127.0.0.1", ShareData.SyncPort);
                IPC.Client clientLoc = new IPC.Client(new TBinaryProtocol(tSocketLoc));
                try
                {

                    tSocketLoc.Open();
                    // The 1000 ms limit covers this call's request and reply. If it is exceeded
                    // the call throws and the method returns false.
                    tSocketLoc.Timeout = 1000;
                    res = clientLoc.PushMessageCommand(command, message);
                    tSocketLoc.Close();
                    clientLoc.Dispose();
                }
                catch (Exception ee)
                {
                    tSocketLoc.Close();
                    clientLoc.Dispose();
                    LogHelper.WriteErrorLog(ee.Message);
                }
                return res;
            }
        }
            /// <summary>
            /// IpcStatus Message Command
            /// </summary>
            public bool PushStatusCommand(int command,bool status)
        {
            // Returns true on every path: when not connected, when both attempts fail, and after a
            // reset. The result therefore does not show whether the drive received the status.
            if (ShareData.IsSyreBexConnectToDrive)
            {
                int num = 0;
                while (true)
                {
                    try
                    {
                        LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushStatusCommand", command.ToString());
                        lock (locker) client.PushStatusCommand(command, status);
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushMessageCommand", "True");
                        return true;
                    }
                    catch (Exception ex)
                    {

                        LogHelper.WriteErrorLog("errorCommand" + command + ex.Message);
                        // For commands 5, 0 and 1, a failure only tears the connection down and
                        // returns. There is no reconnect and no second attempt.
                        if (command == 5 || command == 0 || command == 1)
                        {
                            LogHelper.WriteTraceLog("Clost Drive Command:" + command);
                            ResetClient();
                            return true;
                        }
                        else
                        {
                            LogHelper.WriteErrorLog("errorCommand" + command + ex.Message);
                        }
                        // Any other command reconnects and loops for one more attempt.
                        LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "PushStatusCommand", "Restart IPC Client!");
                        ResetClient();
                        StartConnectAndListen();

                    }
                   
                    if (command == 5
                        || command == 0 ||
                        command == 1)
                    {
                        LogHelper.WriteTraceLog("Clost Drive Command:"+command+"Reset Client");
                        if(command == 5)
                        {
                           ResetClient();
                        }
                        return true;
                    }
                    // At most two attempts, as in PushMessageCommand. After the second failure the
                    // method falls through and still returns true.
                    if (num >= 1)
                    {
                        break;
                    }
                    num++;
                }
            }
            else
            {
                LogHelper.WriteSyncLog("PushStatusCommand:"+ command + ",Not build connect SyreBex as Client,and Drive as Server Error!");
            }
            return true;
        }
        /// <summary>
        /// TransferSyreBexMessageCommand
        /// </summary>
        public void TransferMessageCommand(int command,string message)
        {
            // Same retry scheme as the status path: at most two calls, with a reset and reconnect
            // after each failure. Nothing is returned, so a failure shows only in the logs.
            if (ShareData.IsSyreBexConnectToDrive)
            {
                int num = 0;
                while (true)
                {
                    try
                    {
                        LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "TransferMessageCommand", command.ToString());
                        lock (locker) client.TransferMessageCommand(command, message);
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "TransferMessageCommand", "True");
                        break;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("errorCommand" + command + ex.Message);
                        LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "TransferMessageCommand", "Restart IPC Client!");
                        ResetClient();
                        StartConnectAndListen();

                    }

                    if (num >= 1)
                    {
                        break;
                    }
                    num++;
                }
            }
            else
            {
                LogHelper.WriteSyncLog("Not build connect SyreBex as Client,and Drive as Server Error!");
            }

        }

        /// <summary>
        /// TransferStatusSyreBexMesage
        /// </summary>
        public void TransferStatusCommand(int command, bool status)
        {

            // At most two calls on the shared client, with a reset and reconnect after each
            // failure. The outcome shows only in the logs.
            if (ShareData.IsSyreBexConnectToDrive)
            {
                int num = 0;
                while (true)
                {
                    try
                    {
                        LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "TransferStatusCommand", command.ToString());
                        lock (locker) client.TransferStatusCommand(command, status);
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "TransferStatusCommand", "True");
                        break;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("errorCommand" + command + ex.Message);
                        LogHelper.WriteBeginTraceLog(ModuleType.None, UpLogType.BugFix, GetType().Name, "TransferStatusCommand", "Restart IPC Client!");
                        ResetClient();
                        StartConnectAndListen();

                    }

                    if (num >= 1)
                    {
                        break;
                    }
                    num++;
                }
            }
            else
            {
                LogHelper.WriteSyncLog("Not build connect SyreBex as Client,and Drive as Server Error!");
            }
        }

    }
}
