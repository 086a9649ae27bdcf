using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// Page through with cursor; total is the overall count, not the page size.
    /// </summary>
    public class QueryChangeResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 文件信息集合
        /// </summary>
        public List<FileInfo> fileList;

        /// <summary>
        /// 标识结束位置
        /// </summary>
        public string cursor;

        /// <summary>
        /// 总条数
        /// </summary>
        public int total;
    }
}
