namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileType
    {
        Video,
        Image,
        Photo,
        ContinuousCover,
        Picture,
        Single,
        Normal,
        Unknown,
        BuffImage,
        Invaild,
        Hidden,
        General,
        NONE,
        video = Video,
        IMAGE = Image,
        IMG = Image,
        UNKOWN = Unknown,
        CoverType = ContinuousCover
    }
}
