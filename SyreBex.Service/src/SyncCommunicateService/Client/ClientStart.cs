/*
 * Sends one-way notifications and a few status queries from this service to a local peer over
 * Thrift, using one static socket, binary protocol and generated client shared by every method.
 * Each method opens the socket, makes a single RPC, then closes it, so no connection stays open
 * between calls. Failures are logged and swallowed, so callers never see an exception and only
 * learn of a failure from the error log. The methods differ only in which RPC they call and, for
 * CSharpCallCppLogout, in returning a result.
 */
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using System;
using System.Threading.Tasks;
using Thrift.Protocol;
using Thrift.Transport;

namespace SyncCommunicateService.Client
{
    public class ClientStart
    {
        /// <summary>
        /// Read once, when the class is first used; a later change to ShareData.SyncPort does not
        /// move the socket.
        /// </summary>
        public static int port = ShareData.SyncPort;
        /// <summary>
        /// The socket is built once with the loopback address and reopened by every call, so all
        /// methods reach the same local endpoint.
        /// </summary>
        public static TTransport transport = new TSocket("127.0.0.1", port);
        public static TProtocol protocol = new TBinaryProtocol(transport);
        /// <summary>
        /// Generated Thrift stub; its calls write to the shared protocol and therefore need the
        /// transport to be open first.
        /// </summary>
        public static Client client = new Client(protocol);
        /// <summary>
        /// Keeps the last result of CSharpCallCppLogout across calls; it starts as false.
        /// </summary>
        public static bool hasTask;

        /// <summary>
        /// Same open, call and close sequence as the other methods, but run through Task.Run and
        /// then waited on.
        /// </summary>
        public static void PushAT(string at)
        {

            try
            {

                Task.Run(() =>
                {
                    // This call runs on a pool thread and PushAT waits for it, so the open, call
                    // and close finish before PushAT returns.
                    transport.Open();
                    client.PushAT(at);
                    transport.Close();
                }).Wait();
            }
            catch (Exception ex)
            {
                // Task.Wait wraps a failure in an AggregateException, which this catch still
                // takes; closing here returns the socket to a closed state for the next call.
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        public static void PushSyncRoot(string syncroot)
        {
            try
            {
                transport.Open();
                client.PushSyncRoot(syncroot);
                transport.Close();
            }
            catch (Exception ex)
            {
                // Closing on failure lets the next Open start from a closed socket even if the RPC
                // threw after the connection opened.
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }
        public static void PushIsSwitchOpen(string switchOpen)
        {
            try
            {
                transport.Open();
                client.PushIsSwitchOpen(switchOpen);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }
        public static void PushIsSwitchClosed(string switchClose)
        {
            try
            {
                transport.Open();
                client.PushIsSwitchClosed(switchClose);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }
        public static void PushModifiedSyncRoot(string modifiedSyncRoot)
        {
            try
            {
                transport.Open();
                client.PushModifiedSyncRoot(modifiedSyncRoot);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        public static void PushUserId(string userId)
        {
            try
            {
                transport.Open();
                client.PushUserId(userId);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        public static void PushIsQuit(string isQuit)
        {
            try
            {
                transport.Open();
                client.PushIsQuit(isQuit);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        public static void PushIsLogout(string isLogout)
        {
            try
            {
                transport.Open();
                client.PushIsLogout(isLogout);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Sends a boolean sync-state flag rather than a string, through the same pattern.
        /// </summary>
        public static void CSharpCallCppSyncStatue(bool isDriveSyncOpen)
        {
            try
            {
                transport.Open();
                client.CSharpCallCppSyncStatue(isDriveSyncOpen);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Returns the peer's answer, which is also stored in hasTask.
        /// </summary>
        public static bool CSharpCallCppLogout()
        {
            try
            {
                transport.Open();
                // hasTask is assigned only when the RPC succeeds.
                hasTask = client.CSharpCallCppLogout();
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }

            // After a failed call this returns the value left by the last successful call, or
            // false if none has succeeded yet.
            return hasTask;
        }

        /// <summary>
        /// Forwards the log-switch flag as a boolean, with the same error handling as the string
        /// pushes.
        /// </summary>
        public static void PushLogSwitch(bool isLogSwitchOpen)
        {
            try
            {
                transport.Open();
                client.PushLogSwitch(isLogSwitchOpen);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        public static void PushDeviceToken(string deviceToken)
        {
            try
            {
                transport.Open();
                client.PushDeviceToken(deviceToken);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        public static void PushOMChanged(string OMConfigData)
        {
            try
            {
                transport.Open();
                client.PushOMChanged(OMConfigData);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The argument is passed through unchanged as the single RPC parameter.
        /// </summary>
        public static void PushMessage(string Id)
        {
            try
            {
                transport.Open();
                client.PushMessage(Id);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 推送在线或离线
        /// </summary>
        public static void PushIsOnline(string isOnline)
        {
            try
            {
                transport.Open();
                client.PushIsOnline(isOnline);
                transport.Close();
            }
            catch (Exception ex)
            {
                transport.Close();
                LogHelper.WriteErrorLog(ex);
            }
        }        
    }
}
