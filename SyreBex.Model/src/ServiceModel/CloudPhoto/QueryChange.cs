namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 获取全量相片的请求类
    /// </summary>
    public class QueryChange
    {
        /// <summary>
        /// 命令
        /// </summary>
        public string cmd = "cloudphoto.file.querychange";

        /// <summary>
        /// 相册IDs
        /// </summary>
        public string[] albumIds;

        /// <summary>
        /// 请求条数
        /// </summary>
        public int limit;

        /// <summary>
        /// 云空间GUID
        /// </summary>
        public long latestVersion;

        /// <summary>
        /// 标识开始位置
        /// </summary>
        public string cursor;
    }
}
