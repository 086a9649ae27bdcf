using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    /// <summary>
    /// cmd 5 goes with DeleteBackupReq; typeList chooses the data types to delete.
    /// </summary>
    public class DeleteSmsAndCallLogRequest
    {
        /// <summary>
        /// 设备Id
        /// </summary>
        public string devId;

        /// <summary>
        /// 设备类型
        /// </summary>
        public int deviceType;

        /// <summary>
        /// 销毁端数据的类型数组
        /// </summary>
        public List<string> typeList;

        /// <summary>
        /// 命令
        /// </summary>
        public int cmd = 5;

        /// <summary>
        /// 类型字符串
        /// </summary>
        public string info = "DeleteBackupReq";
    }
}
