namespace SyreBex.Model.ServiceModel.CloudPhoto
{
  /// <summary>
  /// Deletes several albums in one request.
  /// </summary>
  public  class DeleteAlbum
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.album.batchdelete";

        /// <summary>
        /// 相册ID的列表
        /// </summary>
        public string[] albumIds;
    }
}
