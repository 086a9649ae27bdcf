namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 上传文件类型
    /// </summary>
    public enum UploadFileType
    {
        /// <summary>
        /// 云图库源文件
        /// </summary>
        GalleryFile,
        /// <summary>
        /// 云图库Thumb文件
        /// </summary>
        Thumb,
        /// <summary>
        /// 云图库Lcd文件
        /// </summary>
        LCD
    }
}
