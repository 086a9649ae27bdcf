namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// Returns new expire and interval values for scheduling the next keep-alive.
    /// </summary>
    public class KeepLockResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 过期时间,3600秒
        /// </summary>
        public int expire ;
        /// <summary>
        /// 下次通道保活时间，单位秒，600秒
        /// </summary>
        public int interval;
    }
}
