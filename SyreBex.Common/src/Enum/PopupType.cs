/*
 * Holds the popup kinds in a nested enum, referenced as PopupType.PopupEnum.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 弹窗
    /// </summary>
    public class PopupType
    {
        /// <summary>
        /// 弹窗类型
        /// </summary>
        public enum PopupEnum
        {
            RecycleSizeTooBig,
            GetLatestVersionFailed,
            LoadError,
            WaitBox,
            TipsSucess,
            TipsFailed,
            ReLogin,
            OpenRecycleBin,
            OpenPurchaseSpaceWindow,
            AccountErrorPopup,
            /// <summary>
            /// Loading, Complete and Error are aliases equal to WaitBox (3), TipsSucess (4) and
            /// TipsFailed (5). ToString on those values may therefore return either name.
            /// </summary>
            Loading = WaitBox,
            Complete = TipsSucess,
            Error = TipsFailed
        }
    }
}
