namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// Sizes are longs so large quotas do not overflow an int.
    /// </summary>
    public class QueryUserSpaceResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 已经使用的空间
        /// </summary>
        public long useSpaceSize;

        /// <summary>
        /// 总空间
        /// </summary>
        public long totalSpaceSize;

        /// <summary>
        /// 图库占用空间
        /// </summary>
        public long cloudPhotoSize;

        /// <summary>
        /// 回收站占用空间
        /// </summary>
        public long recyclePhotoSize;
    }
}
