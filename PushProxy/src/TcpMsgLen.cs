/*
 * Byte widths of the fields in TCP messages exchanged with the server. Most fields are one or two
 * bytes wide, and AGENT_VER is four.
 */
namespace PushProxy
{
    /// <summary>
    /// 与服务器tcp交互报文各字段长度
    /// </summary>
    class TcpMsgLen
    {
        public const byte CMD = 1;

        public const byte TOTAL_LEN = 2;  // unsigned  total_len 占用2字节

        public const byte CONTROL = 1;  // 与服务器心约规定CONTROL也调整为1字节，赋值需注意

        public const byte DEVICE_ID_LEN = 1;

        public const byte NET_TYPE = 1;   // 与服务器约定net_type调整为1字节，赋值需要注意

        public const byte AGENT_VER = 4;

        public const byte CHAN_MODE = 1; // 与服务器约定chan_mode调整为1字节，赋值需要注意

        /// <summary>
        /// The two-byte length fields match the width that ConvertUtils.ShortToBigByteArray
        /// produces.
        /// </summary>
        public const byte PAYLOAD_LEN = 2;

        public const byte MSGID_LEN = 1;

        public const byte COOKIE_LEN = 2;

        public const byte RESULT = 1;

        public const byte TOKEN_LEN = 2;

        /// <summary>
        /// 安全通道长度
        /// </summary>
        public const byte SECURE_DATA_LEN = 2;

        /// <summary>
        /// 加密后数据长度
        /// </summary>
        public const byte ENCRYPT_DATA_LEN = 2;
    }
}
