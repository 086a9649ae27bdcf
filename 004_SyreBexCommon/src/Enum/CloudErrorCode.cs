namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 云相册服务错误码
    /// </summary>
    public enum CloudErrorCode
    {
        INVALID_PARAM,
        CANNOT_CREATE_ALBUM_WITH_UNKNOWN_TYPE,
        SUCCESS,
        CANNOT_UPLOAD_FILE_TO_UNKNOWN_TYPE_ALBUM
    }
}
