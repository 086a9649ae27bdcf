namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// CPBox文件信息
    /// </summary>
    public class FileModifyInfo
    {
        /// <summary>
        /// 所属相册ID 
        /// </summary>
        public string AlbumId { get; set; }

        /// <summary>
        /// 文件的唯一id，fileid cpid
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// Kept as a string as received; it is not parsed here.
        /// </summary>
        public string Sdsmtime { get; set; }

        /// <summary>  
        /// 文件的创建时间，时间戳
        /// </summary>  
        public long CreateTime { get; set; }
    }
}
