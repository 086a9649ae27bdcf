namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// existAlbumId is filled only when the error says the album already exists, so the caller can
    /// reuse that album.
    /// </summary>
    public class AlbumFailRet
    {
        /// <summary>
        /// 相册ID
        /// </summary>
        public string albumId;

        /// <summary>
        /// 错误码
        /// </summary>
        public string errCode;

        /// <summary>
        /// 错误描述
        /// </summary>
        public string errMsg;

        /// <summary>
        /// 如果是云相册已存在的错误码，会返回已存在的相册ID
        /// </summary>
        public string existAlbumId;
    }

    /// <summary>
    /// Paged query using offset and limit, unlike the cursor-based queries elsewhere.
    /// </summary>
    public class BatchQueryFiles
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.file.batchquery";

        /// <summary>
        /// 相册ID
        /// </summary>
        public string[] albumIds;

        /// <summary>
        /// 缩略图的高度
        /// </summary>
        public int thumbHeight;

        /// <summary>
        /// 缩略图的宽度
        /// </summary>
        public int thumbWidth;

        /// <summary>
        /// 需要返回的条数
        /// </summary>
        public int limit;

        /// <summary>
        /// 返回的起始位置
        /// </summary>
        public int offset;

        /// <summary>
        /// 缩略图的类型
        /// </summary>
        public string thumbType;

        /// <summary>
        /// 缩略图的清晰度
        /// </summary>
        public int quality;

        /// <summary>
        /// 是否需要URL
        /// </summary>
        public bool needUrl;
    }
}
