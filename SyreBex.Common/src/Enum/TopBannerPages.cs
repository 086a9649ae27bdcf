/*
 * Two banner page values: hicloud_entrance is 0 and Main is 1.
 */
namespace SyreBex.Common.Enum
{
    public enum TopBannerPages
    {
        hicloud_entrance,

        #region 调用方使用的取值
        Main,
        #endregion
    }
}
