using SyreBex.Interface;
using SyreBex.Utils;

namespace PushProxy
{
    /// <summary>
    /// Server paths, timeouts and ports for the HTTP and socket channels.
    /// </summary>
    public class HttpConstant
    {
        /// <summary>
        /// https协议头
        /// </summary>
        public const string CONNECT_MODE = "https://";

        /// <summary>
        /// trs请求方法
        /// </summary>
        public const string TRS_PATH = "/TRSServer/v4/TRSRequest";

        /// <summary>
        /// token接口
        /// </summary>
        public const string TOKEN_APPLY_PATH = "/PushTokenServer/v4/pushtoken/apply";

        /// <summary>
        /// token注销
        /// </summary>
        public const string TOKEN_CANCEL_PATH = "/PushTokenServer/v4/pushtoken/cancel";

        /// <summary>
        /// http连接超时时间30s
        /// </summary>
        public const int CONNECT_TIMEOUT = 30000;

        /// <summary>
        /// http读取超时时间30s
        /// </summary>
        public const int READ_TIMEOUT = 30000;

        /// <summary>
        /// belongId默认值
        /// </summary>
        public const string BELONGID_DEFAULT = "-1";

        /// <summary>
        /// trs请求路径
        /// </summary>
        public static string DEFAULT_TRS_URL = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.PUSH, false);

        /// <summary>
        /// 默认端口
        /// </summary>
        public static int DEFAULT_TRS_PORT = 5222;

        /// <summary>
        /// token获取地址
        /// </summary>
        public static string DEFAULT_TOKEN_URL = DEFAULT_TRS_URL;

        /// <summary>
        /// token获取端口
        /// </summary>
        public static int DEFAULT_TOKEN_PORT = DEFAULT_TRS_PORT;

        /// <summary>
        /// push连接代理端口
        /// </summary>
        public const int PUSHSERVER_PROXY_PORT = 5223;
    }
}
