/*
 * Control-byte values and bit flags. PAYLOAD_ENCODE_TYPE covers bits 0x0C, and the JSON (0) and
 * TLV (0x04) encodings are values inside that mask.
 */
namespace PushProxy
{
    class Control
    {
        public const byte DEVICE_REG_REQ_CONTROL = 0x02;

        public const byte MESSAGE_RSP_CONTROL =  0x30;

        public const byte HAS_GZIP_BIT = 0x01;

        public const byte HAS_PAYLOAD =  0x02;
 
        public const byte HAS_COOKIE = 0x20;

        public const byte HAS_IS_CACHE = 0x10;

        public const byte PAYLOAD_ENCODE_TYPE = 0x0C;

        public const byte PAYLOAD_ENCODE_JSON = 0;

        public const byte PAYLOAD_ENCODETYPE_TLV = 0X04;

        public const byte NO_NORMAL = 0;
    }
}
