/*
 * Runs this process's Thrift server on the port in ShareData.MainPort and answers the commands the
 * Drive side sends to it. Start swaps in a free port when the configured one is taken, saves it to
 * the sync settings file, then serves on a pool thread. ReStartServe stops the current transport
 * and server before starting again. IPCProcessorFactory gives every accepted connection a new
 * IPCServer. That works because the handlers keep no per-instance state: everything they touch is
 * static or in ShareData. The ISync handlers map integer command codes to ShareData reads and
 * writes, token lookups, IPCClient reconnects and user-facing notifications.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IPC;
using Newtonsoft.Json;
using SyreBex.Model.ServiceModel;
using SyreBex.Service.Static;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using SyreBex.Utils.SyncDriver;
using Thrift;
using Thrift.Protocol;
using Thrift.Server;
using SyreBex.Common.Enum;
using Thrift.Transport;
using System.Diagnostics;
using System.Windows;

namespace SyreBex.Service.SyncCommunicate
{
    public class IPCServer : Iface,ISync
    {
        /// <summary>
        /// Part of the key hashed in GetSyncSubChannel.
        /// </summary>
        private const string PushProxyAppID = "YOUR_APP_ID";
        /// <summary>
        /// Static, so ReStartServe on any instance stops the single running server. Each Start
        /// replaces both fields.
        /// </summary>
        private static TServerTransport transport;
        private static TThreadPoolServer server;
        private static IPCServer instance = null;
        private static readonly object locker = new object();


        /// <summary>
        /// Double-checked creation: the outer test avoids locking once built, and the inner test
        /// stops two racing threads from both creating one.
        /// </summary>
        public static IPCServer GetInstance()
        {
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new IPCServer();

                    }
                }
            }
            return instance;
        }
      
        public void StartServe()
        {
            Start();
        }
        /// <summary>
        /// Closes the listening transport and stops the server before starting again, so the old
        /// listener is released before the new one binds.
        /// </summary>
        public void ReStartServe()
        {
            if (transport != null)
            {
                transport.Close();
            }
            if (server != null)
            {
                server.Stop();
            }
            Start();
        }
        private void Start()
        {
            try
            {
                // Serve blocks for the life of the server, so it runs on a pool thread and the
                // method returns at once. The catch below sees only errors raised while scheduling
                // the task, not those thrown inside it.
                Task.Run(() => {
                     int port =ShareData.MainPort;

                    // If MainPort is taken, the first available port replaces it. That port is
                    // written to the settings file under MainPort and to ShareData. When the
                    // configured port is free, nothing is written.
                    if (!GetAvailablePortHelper.PortIsAvailable(port))
                    {
                        port = GetAvailablePortHelper.GetFirstAvailablePort();
                        UpdateWriteSyncIni(FileHelper.SettingSyncPath, "MainPort", port.ToString());
                        ShareData.MainPort = port;
                    }

                    transport = new TServerSocket(port);
                    TTransportFactory transFactory = new TTransportFactory();
                    TProtocolFactory ioproFactory = new TBinaryProtocol.Factory();
                    // The processor factory is asked for a processor per accepted connection, so
                    // each client gets its own handler object.
                    server = new TThreadPoolServer(getProcessorFactory(), transport, transFactory, ioproFactory);
                    server.Serve();
                   
                });
            }
            catch (Exception e)
            {
                if (transport != null)
                {
                    transport.Close();
                }
                if (server != null)
                {
                    server.Stop();
                }
                Console.WriteLine(e);
             
            }
        }
        /// <summary>
        /// Writes the key into the SyncSetting section of the given settings file, creating the
        /// helper anew on each call.
        /// </summary>
        private void UpdateWriteSyncIni(string syncSettingPath ,string key,string value)
        {
            SyreBex.Utils.Helpers.IniFileHelper iniFile = new IniFileHelper(syncSettingPath);
            iniFile.IniWriteValue("SyncSetting", key, value);
        }
        private TProcessorFactory getProcessorFactory()
        {
            return new IPCProcessorFactory();
        }

        #region IPCProcessor

        int ISync.ContextMenusCommand(int command, string message)
        {
            return 0;
        }
        int ISync.GetFileState(string message)
        {
            return 0;
        }
        /// <summary>
        /// Answers a string by command code: 0 gives the stored access token, 1 the user id, 4 a
        /// freshly obtained token, and 5 the sync port. Any other code gets an empty string.
        /// </summary>
        string ISync.GetMessageCommand(int command, string message)
        {
            string res = "";
            switch (command)
            {
                case 0:
                    res = ShareData.UserInfo.AT;
                    break;
                case 1:
                    res = ShareData.UserInfo.UserId;
                    break;
                case 4:
                    LogHelper.WriteDebugLog("AccessToken Request");
                    // Exchanges the stored refresh token for a new access token on every request.
                    // A null result leaves res empty, and the log records only whether a token was
                    // sent, never the token itself.
                    ResultAT at = RTChangeAT.GetAT(ShareData.UserInfo.RT);
                    if (at != null)
                        res = at.token;

                    LogHelper.WriteDebugLog("Send accessToken :" + (string.IsNullOrEmpty(res) ? "empty" : "******"));
                    break;
                case 5:
                    int port =ShareData.SyncPort;

                    // Both sides share ShareData.SyncPort, so the port returned here is the one
                    // IPCClient later connects to. Unlike MainPort, the value is written to the
                    // settings file on every request, changed or not.
                    if (!GetAvailablePortHelper.PortIsAvailable(port))
                    {
                        port = GetAvailablePortHelper.GetFirstAvailablePort();
                        ShareData.SyncPort = port;
                    }
                    UpdateWriteSyncIni(FileHelper.SettingSyncPath, "SyncPort", port.ToString());
                    LogHelper.WriteTraceLog("Get SyncPort for DriveServer:"+ port.ToString());
                    res = port.ToString();
                    break;
                default:
                    break;
            }
            return res;
        }
        /// <summary>
        /// Returns an empty list for any code other than 0 and 1.
        /// </summary>
        List<string> ISync.GetMessageListCommand(int command, string message)
        {
            List<string> res = new List<string>();

            switch (command)
            {
                case 0:
                    // The push token is looked up by the SHA-256 of the UTF-8 bytes of
                    // ShareData.MacAddressEncrypt. A null result is sent as an empty string.
                    string model = PushProxy.PushProxyService.GetInstance().GetToken(EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(ShareData.MacAddressEncrypt)));
                    #region Log Switch
                    // The list carries no keys, so each value is identified only by its position.
                    // Code 0 always yields eight entries, in this order.
                    res.Add(ShareData.UserInfo.AT);
                    res.Add(ShareData.UserInfo.UserId);
                    res.Add(model==null?string.Empty:model);
                    res.Add(ShareData.MacAddressEncrypt);
                    res.Add(ShareData.UserPropertiesShow.LogSwitchState.ToString());
                    res.Add(JsonConvert.SerializeObject(ShareData.PcclientProperties));
                    res.Add(GetSyncSubChannel());
                    // The document text is encoded with the system default encoding and sent as a
                    // hex string of those bytes.
                    res.Add(ConvertHelper.ByteToHexString(Encoding.Default.GetBytes(ShareData.SyncDiskDocumentation)));
                    #endregion
                    break;
                case 1:
                    string oMToken = PushProxy.PushProxyService.GetInstance().GetToken(EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(ShareData.MacAddressEncrypt)));
                    res.Add(oMToken == null ? string.Empty : oMToken);
                    res.Add(GetSyncSubChannel());
                    break;
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// Concatenates the BIOS serial number, user id, PushProxyAppID and "Drive", then hashes
        /// the UTF-8 bytes with SHA-256. The result is stored in
        /// ShareData.SyncDriveSubscribeChannelId and returned. With no user info or an empty user
        /// id, or when hashing throws, it returns an empty string and leaves the stored id
        /// unchanged.
        /// </summary>
        string GetSyncSubChannel()
        {
            try
            {
                if(ShareData.UserInfo != null && !string.IsNullOrEmpty(ShareData.UserInfo.UserId)&& !string.IsNullOrEmpty(PushProxyAppID))
                {
                    string key = OSHelper.GetBiosSerialNumber() + ShareData.UserInfo.UserId + PushProxyAppID + "Drive";
                    string SHA256HashString = EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(key));
                    LogHelper.WriteTraceLog("SyncChannelId :" + SHA256HashString);
                    ShareData.SyncDriveSubscribeChannelId = SHA256HashString;
                    return SHA256HashString;
                }
               
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("GetSyncSubChannel:" + ex.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Always restarts the server, whatever the command and status, and always returns false.
        /// </summary>
        bool ISync.KeepServeListener(int command, bool status)
        {
            ReStartServe();
            return false;
        }
        /// <summary>
        /// This side does not accept message or list pushes. Both methods throw
        /// NotSupportedException.
        /// </summary>
        bool ISync.PushMessageCommand(int command, string message)
        {
            throw new NotSupportedException();
        }

        bool ISync.PushMessageListCommand(int command, List<string> messageList)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Codes 2, 3 and 9 store the status flag in ShareData. Codes 7 and 8 act only when the
        /// status is true. Every known code returns true, and unknown codes return false.
        /// </summary>
        bool ISync.PushStatusCommand(int command, bool status)
        {
            switch (command)
            {
                case 2:
                    ShareData.IsDriveTransfering = status;
                    LogHelper.WriteDebugLog("Drive Transfer Status:" + status);
                    return true;
                case 3:
                    ShareData.IsDriveSyncing = status;
                    LogHelper.WriteDebugLog("Drive Sync Status:" + status);
                    return true;
                // With true, rebuilds the outgoing IPCClient connection from scratch. Any
                // exception is logged rather than passed back to the caller.
                case 7:
                    if (status)
                    {

                        try
                        {
                            IPCClient.ResetClient();
                            IPCClient.GetInstance().StartConnectAndListen();
                           
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                    }
                    return true;
                case 8:
                    if (status)
                    {
                        // The 3 s wait and the monitor reset and stop run on a pool thread, so the
                        // caller gets true right away.
                        Task.Run(() =>
                        {
                            System.Threading.Thread.Sleep(3000);
                            SyreBex.Utils.Helpers.MonitorHelper.Instance.MonitorReset(true);
                            SyreBex.Utils.Helpers.MonitorHelper.Instance.StopSyncMonitor();
                        });
                    }
                    return true;
                case 9:
                    ShareData.isRegisteredWithShell = status;
                    return true;
               
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Dispatches codes 1 to 10 to explorer, toast or window actions, passing message through
        /// where the action takes one. Exceptions from these actions are caught and logged, so none
        /// reach the remote caller. Unknown codes do nothing.
        /// </summary>
        public void TransferMessageCommand(int command, string message)
        {
            try
            {
                switch (command)
                {
                    case 1:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "CloseSyncRootWindow");
                        WindowOperaterHelper.OperaterFileExplorerBySyncRootChange();
                        break;
                    case 2:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "SpacePopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.SpacePopToastNotification();
                        break;
                    case 3:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "WillFullPopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.WillFullPopToastNotification(message);
                        break;
                    case 4:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "FileDeepPopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.FileDeepPopToastNotification(message, ShareData.PcclientProperties.MaxPathDepth);
                        break;
                    case 5:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "InsufficientPopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.InsufficientPopToastNotification(message);
                        break;
                    case 6:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "ShowPurchaseSpaceWindow Provider");
                        AppManager.Instance.App.ShowPurchaseSpaceWindow();
                        break;
                    case 7:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "FileIsDownloding Provider");
                        SyncDriveToastNotificationProvider.Instance.FileIsDownlodingtPopToastNotification(message);
                        break;
                    case 8:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "ShowRename Provider");
                        SyncDriveToastNotificationProvider.Instance.RenamePopToastNotification(message);
                        break;
                    case 9:
                        LogHelper.WriteEndTraceLog(ModuleType.None, UpLogType.NoUpload, GetType().Name, "ShowRenames Provider");
                        SyncDriveToastNotificationProvider.Instance.RenamesPopToastNotification(message);
                        break;
                  
                    case 10:
                        // The null-conditional call makes this a no-op when no App is set.
                        SyreBex.Global.AppManager.Instance.App?.OpenDataMigratingWindow();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("GetSyncSubChannel:" + ex.Message);
            }
        }

        /// <summary>
        /// Accepts any status command and does nothing.
        /// </summary>
        public void TransferStatusCommand(int command, bool status)
        {
        }
        #endregion


        /// <summary>
        /// Static, so every connection's factory call appends to the same list. Only transports
        /// that are open when handed to the factory are recorded.
        /// </summary>
        public static List<TTransport> TransportCollection = new List<TTransport>();
    }
    public class IPCProcessorFactory : TProcessorFactory
    {
    
        /// <summary>
        /// Creates a new IPCServer for each connection rather than using the GetInstance singleton.
        /// </summary>
        public TProcessor GetProcessor(TTransport trans, TServer server = null)
        {
            if (trans.IsOpen)
            {
                IPCServer.TransportCollection.Add(trans);
            }
            return new Processor(new IPCServer());
        }
      
    }
}
