namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 本地生成缩略图的结果
    /// </summary>
    public enum CreateThumbResult
    {
        SUCCESS,

        /// <summary>
        /// 缓存盘空间不足
        /// </summary>
        ERROR_NO_ENOUGH_CACHE,

        /// <summary>
        /// 原图不存在
        /// </summary>
        ERROR_ORI_NOT_FOUND
    }
}
