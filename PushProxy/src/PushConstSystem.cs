/*
 * Sentinel values and integer state codes. InvalidPort and NET_TYPE_NONE are both -1, outside any
 * valid port or network-type value.
 */
namespace PushProxy
{
    class PushConstSystem
    {
        public const string InvalidIP = "";
        public const int InvalidPort = -1;

        public const int NET_TYPE_NONE = -1;

        /// <summary>
        /// 保活通道
        /// </summary>
        public const int KEEP_SOCKET = 1;

        /// <summary>
        /// 推送在线
        /// </summary>

        public const int PUSH_AVILABLE = 2;
    }
}
