namespace SyreBex.Model.CBS
{
    /// <summary>
    /// cmd 27 and the info string name the protocol message and must stay paired.
    /// </summary>
    public class BackUpDeleteRequest
    {
        /// <summary>
        /// 发起删除的设备id
        /// </summary>
        public string deviceId;

        /// <summary>
        /// 发起删除的设备类型
        /// </summary>
        public int deviceType;

        /// <summary>
        /// 协议cmd
        /// </summary>
        public int cmd = 27;

        /// <summary>
        /// 协议info
        /// </summary>
        public string info = "DeleteDeviceBackupRecordReq";
    }
}
