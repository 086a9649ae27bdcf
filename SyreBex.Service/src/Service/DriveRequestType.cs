using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// DriveRequestType接口类型
    /// </summary>
    public enum DriveRequestType
    {
        /// <summary>
        /// 上传开始
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DrivePostUploadStart)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        PostUploadStart = 0,

        /// <summary>
        /// 获取上传OBS地址
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DriveGetObsAddress)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/objects/{0}/obsAddress?")]
        GetObsAddress = 1,

        /// <summary>
        /// 创建文件夹
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DriveCreateDir)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files")]
        CreateDictionary = 2,

        /// <summary>
        /// 获取OBS文件列表
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveFilesList)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        GetFilesList = 3,

        /// <summary>
        /// 获取OBS文件详情
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveFileInfo)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        GetFileInfo = 4,

        /// <summary>
        /// 获取OBS下载地址
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveFileDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        GetDownloadAddress = 5,

        /// <summary>
        /// 获取分片下载URL
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveSliceAddress)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        GetSliceAddress = 6,

        /// <summary>
        /// 获取公钥
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDrivePublicKey)]
        [InterfaceDescriptionType(InterfaceAddress = "/common/v1/keys/publicKey?tempKeyEncType=EC_256")]
        GetSyncUserkey = 7,

        /// <summary>
        /// 获取加密密钥信息列表
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveKeyList)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        GetKeyList = 8,

        /// <summary>
        /// 上传完成
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.FileCreateComplete)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files/createComplete?fields=id,fileName,category,mimeType,parentFolder,contentVersion")]
        CreateComplete = 9,
        
        /// <summary>
        /// ObjectCreateComplete接口
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ObjectCreateComplete)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        ObjectCreateComplete = 10,

        /// <summary>
        /// 获取版本号
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DriveGetAbout)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/about?fields=*")]
        GetDataMigratingVersion = 11,

        #region 调用方使用的名称（与上面的成员同值、同地址）

        /// <summary>
        /// 同 GetFilesList
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveFilesList)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        GetFileList = GetFilesList,

        /// <summary>
        /// 同 GetFileInfo
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveFileInfo)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        GetDownloadFile = GetFileInfo,

        /// <summary>
        /// 同 GetDownloadAddress
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveFileDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        文件内文件下载地址 = GetDownloadAddress,

        /// <summary>
        /// 同 GetSliceAddress
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDriveSliceAddress)]
        [InterfaceDescriptionType(InterfaceAddress = "")]
        获取分片下载地址 = GetSliceAddress,

        /// <summary>
        /// 同 CreateDictionary
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DriveCreateDir)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files")]
        CreateFolder = CreateDictionary,

        /// <summary>
        /// 同 GetDataMigratingVersion
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DriveGetAbout)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/about?fields=*")]
        DataMigrating = GetDataMigratingVersion,

        #endregion
    }
}
