namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 连拍类型 (数据库 ContinuousType 以整数保存): Normal 非连拍, BURST_COVER / BURST 名为
    /// _BURSTnnn_COVER / _BURSTnnn 但未成组, Parent 有子项的连拍封面, Item 挂在封面下的子项
    /// </summary>
    public enum ContinuousShootingType
    {
        Normal,
        BURST_COVER,
        BURST,
        Parent,
        Item,
        ContainerHead,

        #region 同义的取值
        NormalPicType = Normal,
        BurstCoverPicType = BURST_COVER,
        Single = BURST_COVER,
        SplitPicType = BURST,
        Detached = BURST,
        Cover = Parent,
        CoverItemType = Parent,
        FirstCover = Parent,
        ContinuousShootingCover = Parent,
        ToN = Parent,
        T0N = Parent,
        ContinuousItem = Item,
        CoverType = Item,
        Bottom = Item,
        ContinuousShootingChild = Item,
        #endregion
    }
}
