namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// Keep the lock alive every interval seconds, for example 600, so it does not expire after
    /// expire seconds, for example 3600.
    /// </summary>
    public class GetLockResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 锁Token，不中断传输保持唯一
        /// </summary>
        public string syncLockToken;

        /// <summary>
        /// 过期时间,3600秒
        /// </summary>
        public int expire;

        /// <summary>
        /// 下次通道保活时间，单位秒，600秒
        /// </summary>
        public int interval;

        /// <summary>
        /// 相册版本号
        /// </summary>
        public string albumVersion;

        /// <summary>
        /// 相册列表版本号,
        /// </summary>
        public string albumListVersion;

        /// <summary>
        /// 云空间GUID
        /// </summary>
        public long latestVersion;

        /// <summary>
        ///  本地相册数量限制
        /// </summary>
        public int albumLimit;

        /// <summary>
        /// 单个相册下文件数量限制
        /// </summary>
        public int fileLimit;

        /// <summary>
        /// 同步Token，不能为空
        /// </summary>
        public string synctoken;
    }
}
