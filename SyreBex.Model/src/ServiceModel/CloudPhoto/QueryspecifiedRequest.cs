using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// Query for specific files; cmd is fixed per request type and is serialized with the body.
    /// </summary>
    public class QueryspecifiedRequest
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.file.queryspecified";

        /// <summary>
        /// 文件信息
        /// </summary>
        public List<AlbumFile> fileList;

        /// <summary>
        /// 缩略图的高度
        /// </summary>
        public int thumbHeight;

        /// <summary>
        /// 缩略图的宽度
        /// </summary>
        public int thumbWidth;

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
