using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// Keep paging while hasMore is true; latestVersion is a long.
    /// </summary>
    public class BatchQueryFilesResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 文件列表
        /// </summary>
        public List<FileInfo> fileList;

        /// <summary>
        /// 是否还有更多数据
        /// </summary>
        public bool hasMore;

        /// <summary>
        /// 相册文件数量总和
        /// </summary>
        public int total;

        /// <summary>
        /// 本地画廊的GUID，门神使用，以便更新门神缓存
        /// </summary>
        public long latestVersion;
    }
}
