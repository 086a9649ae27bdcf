namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// lpath is the local path matched back to the uploaded file.
    /// </summary>
    public class SuccessRet
    {
        /// <summary>
        /// 云相册ID
        /// </summary>
        public string uniqueId;

        /// <summary>
        /// 相册ID
        /// </summary>
        public string albumId;

        /// <summary>
        /// 文件名
        /// </summary>
        public string fileName;

        /// <summary>
        /// 相册名
        /// </summary>
        public string albumName;

        /// <summary>
        /// 本地路径
        /// </summary>
        public string lpath;
    }
}
