namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 云相册服务错误码 (应答的 code; 相册状态 status 0 为正常): 0 成功, 1 全部失败, 31 部分失败,
    /// 失败项在 failList 中
    /// </summary>
    public enum CloudErrorCode
    {
        SUCCESS = 0,
        INVALID_PARAM = 1,
        CANNOT_CREATE_ALBUM_WITH_UNKNOWN_TYPE = 31,
        // 建相册与改文件的应答用同一个部分失败码(失败项在 failList 中): 一个意思, 所以是别名
        CANNOT_UPLOAD_FILE_TO_UNKNOWN_TYPE_ALBUM = CANNOT_CREATE_ALBUM_WITH_UNKNOWN_TYPE
    }
}
