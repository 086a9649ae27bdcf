using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 备份接口类型
    /// </summary>
    public enum CBSType
    {
        /// <summary>
        /// 自动保存计划，获取Dongle Device Id
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        GetCloudBackUpDeviceId = 0,

        /// <summary>
        /// 自动保存计划，获取CloudBackup短信数据
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        GetCloudBackUpSMS = 1,

        /// <summary>
        /// 自动保存计划，获取CloudBackup CallLog数据
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        GetCloudBackUpCallLog = 2,

        /// <summary>
        /// 通用请求（删除短信通话记录、删除备份等，命令在请求体中）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        COMMON_REQUEST = 3,

        /// <summary>
        /// 查询所有设备的备份记录
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        QUERY_ALL_DEVICE_BACKUP_RECORD = 4
    }
}
