namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库当前状态
    /// </summary>
    public enum CurrentGalleryStatus
    {
        连拍详情,
        相簿管理,
        相簿预览,
        Picture,
        ContinuousShooting,
        Normal,
        All,
        SelectBurst,
        AlbumDetail,
        SearchDetail,
        Detail,
        Continuous,
        Multichoice
    }
}
