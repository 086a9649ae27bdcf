/*
 * Carries calls between the cloud platform and the PC client in both directions, plus the login
 * page's authorization code and download progress, completion and error. Portal-to-PC calls pass
 * at most one JSON string. PC-to-portal calls pass any number of arguments.
 */
using System;
using System.Windows;
using SyreBex.Common.Enum;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 云平台调用PC客户端：代理类名、方法名，以及作为唯一参数的 json 串
    /// </summary>
    public class PortalCallPCEventArgs : RoutedEventArgs
    {
        public PortalCallPCEventArgs(string proxy, string methodName)
        {
            Proxy = proxy;
            MethodName = methodName;
            // Starts ArrParams as an empty array, so a call without JSON still yields a non-null
            // list of zero arguments.
            ArrParams = new object[0];
        }

        /// <summary>
        /// Runs the two-argument constructor first, then replaces the empty array with a
        /// one-element array holding jsonParams, even when jsonParams is null.
        /// </summary>
        public PortalCallPCEventArgs(string proxy, string methodName, string jsonParams) : this(proxy, methodName)
        {
            ArrParams = new object[] { jsonParams };
        }

        public string Proxy { get; private set; }

        public string MethodName { get; private set; }

        public object[] ArrParams { get; private set; }
    }

    /// <summary>
    /// PC客户端调用云平台
    /// </summary>
    public class PCCallPortalEventArgs : EventArgs
    {
        /// <summary>
        /// Because of params, a call that passes only moduleType and methodName gets an empty
        /// ArrParams. An explicitly passed null array is stored as null.
        /// </summary>
        public PCCallPortalEventArgs(ModuleType moduleType, string methodName, params object[] arrParams)
        {
            ModuleType = moduleType;
            MethodName = methodName;
            ArrParams = arrParams;
        }

        public ModuleType ModuleType { get; private set; }

        public string MethodName { get; private set; }

        public object[] ArrParams { get; private set; }
    }

    /// <summary>
    /// 登录页返回的授权码
    /// </summary>
    public class GetAuthCodeArgs : EventArgs
    {
        public string AuthCode { get; set; }

        public bool? IsAutoLogin { get; set; }
    }

    /// <summary>
    /// 下载进行中
    /// </summary>
    public class DownloadingArgs : EventArgs
    {
        public string FilePath { get; set; }
    }

    /// <summary>
    /// 下载完成
    /// </summary>
    public class DownLoadedArgs : EventArgs
    {
        public string FilePath { get; set; }
    }

    /// <summary>
    /// 下载出错或取消
    /// </summary>
    public class DownloadErrorArgs : EventArgs
    {
        public bool IsCancel { get; set; }
    }
}
