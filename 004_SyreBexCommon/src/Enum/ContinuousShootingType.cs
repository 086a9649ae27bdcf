namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 连拍类型
    /// </summary>
    public enum ContinuousShootingType
    {
        BURST_COVER,
        BURST,
        ContinuousItem,
        Detached,
        Cover,
        Single,
        Normal,
        FirstCover,
        ToN,
        ContainerHead,
        Item,
        Parent,
        Bottom,
        CoverItemType,
        CoverType,
        SplitPicType,
        NormalPicType,
        BurstCoverPicType,
        ContinuousShootingChild,
        ContinuousShootingCover,
        T0N = ToN
    }
}
