namespace PushProxy
{
    /// <summary>
    /// Network type codes sent in the one-byte net_type field, so every value must stay below 256.
    /// </summary>
    class NetWorkType
    {

        /// <summary>
        /// 未知网络type
        /// </summary>
        public const int UNKNOWN = 0;

        /// <summary>
        /// gprs网络type
        /// </summary>
        public const int GPRS = 1;

        /// <summary>
        /// 边缘网络
        /// </summary>
        public const int EDGE = 2;

        /// <summary>
        /// umts网络
        /// </summary>
        public const int UMTS = 3;

        /// <summary>
        /// cdma网络
        /// </summary>
        public const int CDMA = 4;

        /// <summary>
        /// EVDO_0网络
        /// </summary>
        public const int EVDO_0 = 5;

        /// <summary>
        /// EVDO_A网络
        /// </summary>
        public const int EVDO_A = 6;

        /// <summary>
        /// 1XRTT网络
        /// </summary>
        public const int OnexRTT = 7;

        /// <summary>
        /// HSDPA网络
        /// </summary>
        public const int HSDPA = 8;

        /// <summary>
        /// HSUPA网络
        /// </summary>
        public const int HSUPA = 9;

        /// <summary>
        /// HSPA网络
        /// </summary>
        public const int HSPA = 10;

        /// <summary>
        /// Highest code; any new value must also fit in one byte.
        /// </summary>
        public const int IDEN = 11;
    }
}
