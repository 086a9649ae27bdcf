/*
 * Each member has an explicit number, so declaration order does not matter; the gallery codes
 * 4100–4102 sit apart from 1–7.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 上云行为类型(BI命令码)
    /// </summary>
    public enum BaseCmd
    {
        Setting = 2,
        Other = 7,
        PCOperate = 1,
        Gallery = 4100,
        GalleryDelete = 4101,
        GalleryOther = 4102,
        DownloadManagement = 3,
        UploadManagement = 4,
        About = 5,
        SpaceManagement = 6
    }
}
