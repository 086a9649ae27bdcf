using SyreBex.Common.Enum;
namespace SyreBex.Service
{
    /// <summary>
    /// NSP（文件服务）请求类型；所有请求都发往NSP入口，具体操作（nsp_svc）由请求体决定
    /// </summary>
    public enum NSPRequestType
    {
        //请求类型
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        GETSPACE = 0,

        [BaseUplogType(UpLogType = UpLogType.NspGetUploadAddress)]
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        GETUPLOADADDRESS = 1,

        [BaseUplogType(UpLogType = UpLogType.NspCreateDirectory)]
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        CREATEDICRECTORY = 2,

        /// <summary>
        /// COPY, DELETE and MOVE carry no log category, unlike the other members.
        /// </summary>
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        COPY = 3,

        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        DELETE = 4,

        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        MOVE = 5,

        [BaseUplogType(UpLogType = UpLogType.NspGetAttr)]
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        NSPGETATTR = 6,

        /// <summary>
        /// 同步盘/系统目录文件的列举、属性、删除（操作由请求体决定）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.NspGetAttr)]
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        GET_SYS_DISK_FILES = 7,

        /// <summary>
        /// 查询文件夹内文件信息
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.NspGetAttr)]
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        QueryFolderFilesInfo = 8,

        /// <summary>
        /// 同 CREATEDICRECTORY
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.NspCreateDirectory)]
        [InterfaceDescriptionType(InterfaceAddress = "/rest.php")]
        CreateDir = CREATEDICRECTORY
    }
}
