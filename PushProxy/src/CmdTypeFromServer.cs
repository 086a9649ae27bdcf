/*
 * One-byte command codes exchanged with the push server. Each request code is paired with a
 * response code one higher, such as 0x40 and 0x41. The secure-channel transfer code 0x30 has no
 * pair.
 */
namespace PushProxy
{
    class CmdTypeFromServer
    {
        /// <summary>
        /// cmd for secure channel
        /// </summary>
        public const byte CMD_SECUREKEYEXCHANGE_REQ = (byte)0x16;

        public const byte CMD_SECUREKEYEXCHANGE_RSP = (byte)0x17;

        /// <summary>
        /// cmd for encrypt macket
        /// </summary>
        public const byte CMD_SECURECHANNEL_TRANSFER = (byte)0x30;

        public const byte CMD_DEVICE_REG_REQ = (byte)0x40;

        public const byte CMD_DEVICE_REG_RSP = (byte)0x41;

        public const byte CMD_PUSH_HEARTBEAT_REQ = 0x46;

        public const byte CMD_PUSH_HEARTBEAT_RSP = 0x47;

        public const byte CMD_PUSH_REQ = 0x44;

        public const byte CMD_PUSH_RSP = 0x45;

        public const byte CMD_CHECK_CONNECTION_REQ = 0x48;

        public const byte CMD_CHECK_CONNECTION_RSP = 0x49;
    }
}
