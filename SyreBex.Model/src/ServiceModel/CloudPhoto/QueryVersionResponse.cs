namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 查询CloudPhoto版本号返回实体
    /// </summary>
    public class QueryVersionResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 相册版本号
        /// </summary>
        public string albumVersion;

        /// <summary>
        /// 相册列表版本号
        /// </summary>
        public string albumListVersion;

        /// <summary>
        /// 云空间GUID
        /// </summary>
        public long latestVersion;

        /// <summary>
        /// 如下个版本有批量删除，这个字段代表上一次的批量删除的guid
        /// </summary>
        public string clearVersion;

        /// <summary>
        ///  服务器是否有同步点失效
        /// </summary>
        public bool synctokenExpired;

        /// <summary>
        /// 只有synctokenExpired为true时返回同步点
        /// </summary>
        public string synctoken;
    }
}
