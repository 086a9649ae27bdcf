namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 查询CloudPhoto版本号
    /// </summary>
    public class QueryVersion
    {
        /// <summary>
        /// queryVersion
        /// </summary>
        public string cmd = "cloudphoto.version.query";

        /// <summary>
        /// 0:(全部) 1:（单个相册）
        /// </summary>
        public string versionType = "0";

        /// <summary>
        /// SyncToken
        /// </summary>
        public string synctoken;
    }
}
