namespace PushProxy
{
    /// <summary>
    /// Intervals are in milliseconds.
    /// </summary>
    class HeartBeatConst
    {
        /// <summary>
        /// 心跳周期
        /// </summary>
        public const long PROXY_HEARTBEAT_INTERVAL = 30 * 1000;

        /// <summary>
        /// 默认心跳周期
        /// </summary>
        public const long DEFAULT_HEARTBEAT_INTERVAL = 60 * 1000;

        /// <summary>
        /// 没有网络心跳周期
        /// </summary>
        public const long NONETWORK_HEARTBEAT_INTERVAL = 60 * 1000 * 10;

        /// <summary>
        /// 检测通道状态周期
        /// </summary>
        public const long CHECK_CHANNEL_CONNECTION_INTERVAL = 60 * 1000 * 20;
    }
}
