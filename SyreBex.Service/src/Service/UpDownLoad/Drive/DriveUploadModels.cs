namespace SyreBex.Service.UpDownLoad.Drive
{
    using System.Collections.Generic;

    /// <summary>
    /// uploadStart应答：上传方式与分片列表
    /// </summary>
    public class DriveUpStartResponse
    {
        /// <summary>
        /// "client" (slices go up one by one) or "exist" (the server already holds the content).
        /// </summary>
        public string uploadType;

        /// <summary>
        /// One item per slice, in file order. Null for "exist".
        /// </summary>
        public SliceItem[] items;

        /// <summary>
        /// Plain bytes per slice; the last slice holds the rest of the file.
        /// </summary>
        public long sliceSize;

        public string recordCursor;

        /// <summary>
        /// Compared with the stored breakpoint to decide whether a fast upload may resume.
        /// </summary>
        public string version;
    }

    /// <summary>
    /// 分片信息
    /// </summary>
    public class SliceItem
    {
        public string objectId;

        public long length;

        public string synckey;

        public string time;
    }

    /// <summary>
    /// 断点续传信息，以Json保存在UploadTask.OriginalFileLocalPath
    /// </summary>
    public class DriveBreakpointInfo
    {
        public string fileSha256;

        /// <summary>
        /// Number of slices already completed; the next upload starts at this index.
        /// </summary>
        public int alreadyUploadSliceNum;

        public DriveUpStartResponse driveUpStartInfo;

        public string objectBucketId;
    }

    /// <summary>
    /// 上传分片信息（获取OBS地址的查询参数）
    /// </summary>
    public class FragmentInfo
    {
        public string loadType;

        public string objectSize;

        public string syncKey;

        public string timeStamp;

        public string contentMd5;

        public string contentSha256;

        public string objectId;
    }

    /// <summary>
    /// 获取OBS上传地址应答
    /// </summary>
    public class GetObsAddressRespone
    {
        public string url;

        /// <summary>
        /// Headers the PUT to url must carry.
        /// </summary>
        public Dictionary<string, string> headers;

        public string objectBucketId;
    }

    /// <summary>
    /// 分片上传完成请求
    /// </summary>
    public class UploadCompleteRequest
    {
        public string objectBucketId;

        public long objectSize;

        public string timeStamp;

        public string uploadResponseBody;

        public string uploadResponseCode;

        public Dictionary<string, string> uploadResponseHeaders;
    }

    /// <summary>
    /// 分片上传完成应答
    /// </summary>
    public class DriveObjectCreateComplete
    {
        public string objectId;

        public string objectBucketId;

        public string status;
    }

    /// <summary>
    /// 文件创建完成应答
    /// </summary>
    public class DriveCreateCompletResponse
    {
        public string id;

        public string fileName;

        public string category;

        public string mimeType;

        public List<string> parentFolder;

        public string contentVersion;
    }

    /// <summary>
    /// 新建文件夹应答
    /// </summary>
    public class DriveCreateDirResponse
    {
        public string id;

        public string fileName;

        public string mimeType;

        public string category;

        public List<string> parentFolder;
    }

    /// <summary>
    /// Drive错误应答：{"error":{"code":403,"message":..,"errorDetail":[{"reason":..}]}}
    /// </summary>
    public class DriveCreateErrorReponse
    {
        public DriveError error;
    }

    public class DriveError
    {
        public int code;

        public string message;

        public List<DriveErrorDetail> errorDetail;
    }

    public class DriveErrorDetail
    {
        public string reason;

        public string message;
    }
}
