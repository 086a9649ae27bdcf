namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 空间类型枚举
    /// </summary>
    public enum SpaceNameType
    {
        /// <summary>
        /// 备份空间类型
        /// </summary>
        backup,
        /// <summary>
        /// 云盘空间类型
        /// </summary>
        drive,
        /// <summary>
        /// 家庭空间类型
        /// </summary>
        family,
        /// <summary>
        /// 其他
        /// </summary>
        other,
        /// <summary>
        /// 相册空间类型
        /// </summary>
        photos,
    };
}
