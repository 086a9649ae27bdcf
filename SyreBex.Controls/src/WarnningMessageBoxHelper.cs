/*
 * Builds a MessageBoxWindow by calling Init directly and shows it without topmost. It always has
 * the warning icon, no title bar close button and no check box.
 */
using System.Windows;
using SyreBex.Common.Enum;

namespace SyreBex.Controls
{
    /// <summary>
    /// 警告框（同步盘、下载目录等选择不当时）：标题、说明、确定按钮，btnCancelContent 不为空时再加取消按钮
    /// </summary>
    public static class WarnningMessageBoxHelper
    {
        /// <param name="owner">所有者窗口或其中的控件</param>
        /// <param name="title">标题，可为 null</param>
        /// <param name="text">说明</param>
        /// <param name="btnOKContent">确定按钮文字</param>
        /// <param name="btnCancelContent">取消按钮文字</param>
        public static MessageBoxResult Show(DependencyObject owner, string title, string text, string btnOKContent, string btnCancelContent = null)
        {
            // An empty or null cancel text gives OK only; passing "Cancel" gives OKCancel.
            MessageBoxButton button = string.IsNullOrEmpty(btnCancelContent) ? MessageBoxButton.OK : MessageBoxButton.OKCancel;
            MessageBoxWindow window = new MessageBoxWindow();
            window.Init(owner, text, title, MessageBoxImage.Warning, button, btnOKContent, btnCancelContent, Visibility.Collapsed, Visibility.Collapsed, MessageBoxStyle.Default);
            return window.ShowModal(false);
        }
    }
}
