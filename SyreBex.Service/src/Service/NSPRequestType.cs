/*
 * Lists the NSP request kinds, each a fixed integer; most carry a BaseUplogType attribute naming
 * their UpLogType, and, unlike the other request enums, none carries an InterfaceDescriptionType
 * address.
 */
using SyreBex.Common.Enum;
namespace SyreBex.Service
{
    /// <summary>
    /// CreateDir shares value 2 with CREATEDICRECTORY, so the two names compare equal.
    /// </summary>
    public enum NSPRequestType
    {
        //请求类型
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        GETSPACE = 0,

        [BaseUplogType(UpLogType = UpLogType.NspGetUploadAddress)]
        GETUPLOADADDRESS = 1,

        [BaseUplogType(UpLogType = UpLogType.NspCreateDirectory)]
        CREATEDICRECTORY = 2,

        /// <summary>
        /// COPY, DELETE and MOVE have no BaseUplogType attribute.
        /// </summary>
        COPY = 3,

        DELETE = 4,

        MOVE = 5,

        [BaseUplogType(UpLogType = UpLogType.NspGetAttr)]
        NSPGETATTR = 6,

        /// <summary>
        /// 同步盘/系统目录文件的列举、属性、删除（操作由请求体决定）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.NspGetAttr)]
        GET_SYS_DISK_FILES = 7,

        /// <summary>
        /// 查询文件夹内文件信息
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.NspGetAttr)]
        QueryFolderFilesInfo = 8,

        /// <summary>
        /// 同 CREATEDICRECTORY
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.NspCreateDirectory)]
        CreateDir = CREATEDICRECTORY
    }
}
