/*
 * Reclassifies task errors as network disconnects when the machine has no available network.
 */
using SyreBex.Common.Enum;
using System.Net.NetworkInformation;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 网络错误判定帮助类
    /// </summary>
    public class NetErrorHelper
    {
        /// <summary>
        /// 没有可用网络时把任务错误归为断网，否则原样返回
        /// </summary>
        public static TaskException CheckNetError(TaskException exception)
        {
            // With no network interface available, any error, including one of another kind,
            // becomes TaskException.NetDisconnected.
            return NetworkInterface.GetIsNetworkAvailable() ? exception : TaskException.NetDisconnected;
        }
    }
}
