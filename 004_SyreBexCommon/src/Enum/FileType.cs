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
        video = Video,
        CoverType,
        Hidden,
        General,
        NONE,
        IMAGE = Image,
        IMG = Image,
        UNKOWN = Unknown
    }
}
