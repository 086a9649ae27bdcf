namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 进程间通讯
    /// </summary>
    public class IPC
    {
        /// <summary>
        /// 进程间消息类型
        /// </summary>
        public enum IPCMessageType
        {
            HasTranferTask = 2
        }
    }
}
