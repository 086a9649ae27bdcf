/*
 * Enumerates page types by implicit value: Home through upgradeSpace are 0 to 8, and the caller
 * values run from Classification (9) to WelcomePage (28), so reordering members changes their
 * numbers.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 页面类型
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// 首页
        /// </summary>
        Home,
        contact,
        notepad,
        AlbumView,
        collectionView,
        recordView,
        mobile,
        loading,
        upgradeSpace,

        #region 调用方使用的取值
        Classification,
        DetailPage,
        LoginView,
        IndexView,
        Welcome,
        ChangePassword,
        NOTEBOOK,
        COLLECTION,
        RADIO,
        PurchaseSpace,
        PCPORTAL,
        UpLoad,
        UpLoadandDown,
        UploadTendence,
        DiskPage,
        CloudView,
        Gallery,
        CustomStatement,
        AlbumPage,
        WelcomePage,
        #endregion
    }
}
