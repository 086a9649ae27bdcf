namespace PushProxy
{
    /// <summary>
    /// Result byte in a server reply; zero means success and other values name the failure.
    /// </summary>
    class ProtocolResult
    {
        public const byte OK = 0;

        /// <summary>
        /// 应用不存在
        /// </summary>
        public const byte FAIL_APP_NOT_EXIST = 0x01;

        /// <summary>
        /// 应用推送关闭
        /// </summary>
        public const byte FAIL_APPPUSH_CLOSE = 0x02;
    }
}
