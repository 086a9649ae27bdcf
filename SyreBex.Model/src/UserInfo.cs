/*
 * Holds user profile data: name, image, info and code strings, plus a list of Device records. Each
 * Device has an alias, several ID strings, login and logout times as strings, a terminal type and
 * a trace ID. deviceType and frequentlyUsed are doubles.
 */
using System.Collections.Generic;

namespace SyreBex.Model
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        public string userName { get; set; }

        public string userImg { get; set; }

        public string info { get; set; }

        public string code { get; set; }

        /// <summary>
        /// 终端列表
        /// </summary>
        public List<Device> deviceList { get; set; }
    }

    public class Device
    {
        public string deviceAliasName { get; set; }

        public string deviceID2 { get; set; }

        public string deviceIDSha { get; set; }
        public string deviceId { get; set; }

        public double deviceType { get; set; }

        public double frequentlyUsed { get; set; }

        public string loginTime { get; set; }
        public string logoutTime { get; set; }

        public string terminalType { get; set; }

        public string traceId { get; set; }
    }
}
