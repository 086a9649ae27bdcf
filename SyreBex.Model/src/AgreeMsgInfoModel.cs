/*
 * Holds one message type and its text as a plain pair. The pair is filled through the constructor
 * and can be read or replaced through properties, and it raises no change notifications.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// 热点消息提示信息 Model
    /// </summary>
    public class AgreeMsgInfoModel
    {
        private string msgType;

        private string msgInfo;

        public string MsgType
        {
            get
            {
                return msgType;
            }
            set
            {
                msgType = value;
            }
        }

        public string MsgInfo
        {
            get
            {
                return msgInfo;
            }
            set
            {
                msgInfo = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="msgType">消息类型</param>
        /// <param name="msgInfo">消息信息</param>
        public AgreeMsgInfoModel(string msgType, string msgInfo)
        {
            // This is the only constructor, so every instance starts with both values supplied,
            // though either may be null.
            this.msgType = msgType;
            this.msgInfo = msgInfo;
        }
    }
}
