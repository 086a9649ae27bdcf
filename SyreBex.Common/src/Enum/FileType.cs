/*
 * Video through NONE take 0–10 by position; Single, Invaild and CoverType all equal
 * ContinuousCover, which is 3.
 */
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
        Normal,
        Unknown,
        BuffImage,
        Hidden,
        General,
        NONE,
        video = Video,
        IMAGE = Image,
        IMG = Image,
        UNKOWN = Unknown,
        CoverType = ContinuousCover,
        Invaild = ContinuousCover,
        Single = ContinuousCover
    }
}
