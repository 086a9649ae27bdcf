/*
 * Two shortcuts that build a PopupDialogWindow and show it modally. They differ only in the icon
 * and in whether the button text can be chosen. Each call creates a new window and blocks until it
 * closes, then returns the view model's result.
 */
using System.Windows;

namespace SyreBex.Controls
{
    /// <summary>
    /// 轻量提示框：错误（警告图标）与一般（成功图标），只有一个按钮
    /// </summary>
    public static class PopupDialogHelper
    {
        /// <summary>
        /// 错误提示
        /// </summary>
        /// <param name="owner">所有者窗口或其中的控件</param>
        /// <param name="message">内容</param>
        /// <param name="btnContent">按钮文字，null 时为“确定”</param>
        public static MessageBoxResult MessageError(DependencyObject owner, string message, string btnContent = null)
        {
            return new PopupDialogWindow(owner, message, MessageBoxImage.Hand, btnContent).ShowModal();
        }

        /// <summary>
        /// 一般提示（成功）
        /// </summary>
        public static MessageBoxResult MessageNormal(DependencyObject owner, string message)
        {
            return new PopupDialogWindow(owner, message, MessageBoxImage.Asterisk, null).ShowModal();
        }
    }
}
