namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库当前状态 (同义的名字取同一个值: 相簿预览 预览, 连拍详情 连拍预览, 相簿管理 照片列表)
    /// </summary>
    public enum CurrentGalleryStatus
    {
        /// <summary>
        /// 照片列表 (字段的默认值)
        /// </summary>
        相簿管理,
        相簿预览,
        连拍详情,
        All,
        SearchDetail,
        Multichoice,

        #region 同义的取值
        Picture = 相簿预览,
        AlbumDetail = 相簿预览,
        Detail = 相簿预览,
        ContinuousShooting = 连拍详情,
        Continuous = 连拍详情,
        SelectBurst = 连拍详情,
        Normal = 相簿管理,
        #endregion
    }
}
