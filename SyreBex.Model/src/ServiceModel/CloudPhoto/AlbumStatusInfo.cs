namespace SyreBex.Model.ServiceModel.CloudPhoto
{
  /// <summary>
  /// Timestamps are longs; remain is an int.
  /// </summary>
  public  class AlbumStatusInfo:BaseCloudPhotoResponse
    {
        /// <summary>
        /// 相册状态
        /// </summary>
        public int status;

        /// <summary>
        /// 禁用时间戳
        /// </summary>
        public long disableTime;

        /// <summary>
        /// 删除时间戳
        /// </summary>
        public long deleteTime;

        /// <summary>
        /// 剩余有效时间
        /// </summary>
        public int remain;
    }
}
