using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 返回实体
    /// </summary>
    public class QueryBriefingResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 文件列表
        /// </summary>
        public HashSet<FileModifyInfo> fileList;

        /// <summary>
        /// 结束的游标
        /// </summary>
        public string cursor;

        /// <summary>
        /// 总条数
        /// </summary>
        public int total;

        /// <summary>
        /// 使用场景:1批量请求
        /// </summary>
        public int usescenario;
    }
}
