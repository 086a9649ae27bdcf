namespace SyreBex.Service
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    ///  DriveDownloadAddressResponseModel
    /// </summary>
    public class DriveDownloadAddressResponseModel
    {
        /*小缩略图url*/
        public string smallThumbnailDownloadLink;

        /*文件sha256校验码*/
        public string sha256;

        /// <summary>
        /// Newtonsoft uses field names as JSON names, so renaming a field changes what is read from
        /// the server.
        /// </summary>
        public string downloadURL;

        /*文件的加密信息*/
        public List<EncFekList> encFekList;

        public List<ObjectInfoList> objectInfoList;

        /*大缩略图url*/
        public string thumbnailDownloadLink;

        /*云空间预览cursor*/
        public string recordCursor;
    }

    /// <summary>
    /// 文件的分片信息：objectKeys and synckeys run in file order, one per slice of sliceSize
    /// plain bytes.
    /// </summary>
    public class DriveDownloadAddressObjectInfo
    {
        public List<Attributes> attributes;

        public string objectBucketId;

        public List<string> objectKeys;

        public List<string> synckeys;

        public long sliceSize;

        public string timeStamp;
    }

    /// <summary>
    /// Item type of objectInfoList; read as DriveDownloadAddressObjectInfo.
    /// </summary>
    public class ObjectInfoList : DriveDownloadAddressObjectInfo
    {
    }

    public class EncFekList
    {
        public string encFek;

        /// <summary>
        /// Newtonsoft matches names case-insensitively when reading, so this still binds to
        /// "fekEncType".
        /// </summary>
        public string FekEncType;

        public string keyType;

        public string IV;

        public string keyUuid;
    }

    //SFS 接口结构体
    public class Attributes
    {
        public string name;

        public long length;
    }

    /// <summary>
    /// 下载应答结构体
    /// </summary>
    public class DriveGetSliceAddressResponseModel
    {
        /// <summary>
        /// If the JSON has no headers field, this stays null.
        /// </summary>
        public Dictionary<string, string> headers;

        public string url;
    }

    /// <summary>
    /// 下载分片信息
    /// </summary>
    public class DownloadFragmentInfo
    {
        //分片ID
        public string objectId;
        //加载类型
        public string loadType;
        //分片大小
        public string objectSize;
        //存放分片桶ID
        public string objectBucketId;
        //文件SyncKey
        public string syncKey;
        //创建时间
        public string timeStamp;
    }
}
