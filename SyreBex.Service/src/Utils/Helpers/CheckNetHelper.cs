/*
 * Tracks whether the client can reach the device network by combining the local network adapter
 * state with the last reported HTTP and push channel results. OnlineStatus picks its check from
 * the stored result of the previous call: while online it uses the cheap CanConnection, and after
 * a failure it uses RetryConnection, which may probe a URL. SetHttpStatus and SetPushStatus feed
 * the channel flags and log only when a flag changes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.Utils.Helpers
{
    public class CheckNetHelper
    {
        //设备通讯状态
        private bool httpStatus = true;
        private bool pushStatus = true;
        private bool onlineStatus = true;
        //本地设备连接wifi/有线网
        private const int INTERNET_CONNECTION_MODEM = 1;
        private const int INTERNET_CONNECTION_LAN = 2;

        //获取本地 网卡数据
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        //线程安全
        private static readonly object locker = new object();
        /// <summary>
        /// Lazily created singleton; the second null check inside the lock stops two threads from
        /// both creating an instance.
        /// </summary>
        private static CheckNetHelper instance = null;
        public static CheckNetHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new CheckNetHelper();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        ///   三种连接状态
        /// 1.连接正常***************
        /// 2.网卡连接上，设备不能通讯
        /// 3.网卡没连接
        /// </summary>
        public bool OnlineStatus
        {
            get
            {
                // The result is stored back so the next read chooses its path from it: one failure
                // moves later reads to RetryConnection until a retry succeeds.
                if(onlineStatus)
                {
                    onlineStatus= CanConnection();
                    return onlineStatus;
                }
                else
                {
                    onlineStatus=RetryConnection();
                    return onlineStatus;
                }
            }
        }

        /// <summary>
        /// 检测网卡是否连接正常
        /// 上传日志
        /// </summary>
        /// <returns></returns>
        private bool CheckNetworkCardStatus()
        {         
            int dwFlag = 0;
            // On Win32NT the winInet function is called directly; other platforms go through
            // NativeStubs.WinInet with the same arguments.
            if (!(Environment.OSVersion.Platform == PlatformID.Win32NT ? InternetGetConnectedState(ref dwFlag, 0) : NativeStubs.WinInet.InternetGetConnectedState(ref dwFlag, 0)))
            {
                // The no-connection trace is written only when the last stored state was online,
                // so repeated offline checks do not flood the log.
                if (onlineStatus)
                {
                    //设置网络 当前连接状态
                    LogHelper.WriteTraceLog(ModuleType.ModuleNetWork,
                      UpLogType.UpLogTypeBi, GetType().ToString(), "CheckNetworkCardStatus", "LocalConnectionStatus--NoConnection");

                }
                return false;
            }
            else if ((dwFlag & INTERNET_CONNECTION_MODEM) != 0)
            {
                return true;             
            }
            else if ((dwFlag & INTERNET_CONNECTION_LAN) != 0)
            {
                return true;                
            }
            // A connected result with neither the modem bit 1 nor the LAN bit 2 set still counts
            // as offline; for example a dwFlag of 4 returns false.
            return false;
        }
        /// <summary>
        /// 检测Http通信状态
        /// 上传日志
        /// </summary>
        /// <param name="status"></param>
        public void SetHttpStatus(bool status)
        {
            // Logged only on a change, so reporting the same status repeatedly writes nothing.
            if (status != httpStatus)
            {
                httpStatus = status;
                LogHelper.WriteTraceLog(ModuleType.ModuleNetWork,
                    UpLogType.UpLogTypeBi, GetType().ToString(), "SetHttpStatus",
                    new KeyValuePair<string, object>("HttpStatus", status));
            }          
        }
        /// <summary>
        /// 检测Push通信状态
        /// 上传日志
        /// </summary>
        /// <param name="status"></param>
        public void SetPushStatus(bool status)
        {
            if (status != pushStatus)
            {
                pushStatus = status;
                LogHelper.WriteTraceLog(ModuleType.ModuleNetWork,
                    UpLogType.UpLogTypeBi, GetType().ToString(), "SetPushStatus",
                    new KeyValuePair<string, object>("PushStatus", status));
            }
        }


        /// <summary>
        /// 检测是否 能与设备通讯
        /// </summary>
        public  bool CanConnection()
        {
            if (!CheckNetworkCardStatus())
                return false;
            // Either channel working is enough; only when both push and HTTP have failed is the
            // device treated as unreachable.
            if (!pushStatus && !httpStatus)
                return false;
            return true;
        }


        /// <summary>
        /// 重新链接
        /// 发起一个Get请求以确定能连接，防止切换wifi导致通讯错误
        /// </summary>
        /// <returns></returns>
        public bool RetryConnection()
        {
            if (!CheckNetworkCardStatus())
                return false;
            // httpStatus is ignored here; when push is down, a live GET to CheckNetUrl decides
            // instead.
            if (!pushStatus && !CanConnection(ShareData.PcclientProperties.CheckNetUrl))
                return false;
            return true;
        }
        private static bool CanConnection(string Url)
        {
            bool flag = false;
            HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(Url);
            try
            {
                HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                // Only a 200 response counts; any other success code, such as 204, returns false.
                if (HttpWResp.StatusCode == HttpStatusCode.OK)
                {
                    flag = true;
                }
                HttpWResp.Close();
            }
            catch (Exception ex)
            {
                // A WebException can carry an error response, which is closed here before
                // returning false.
                WebException webEx = ex as WebException;
                if (webEx != null && webEx.Response != null)
                {
                    webEx.Response.Close();
                }
                flag = false;
            }
            
            return flag;
        }

    }
}
