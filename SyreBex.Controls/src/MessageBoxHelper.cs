/*
 * Thin factory for MessageBoxWindow: each call ends up building one new window and calling Init
 * with the text, caption, image, button set and visibilities. It then applies optional extras such
 * as button colour, button visibility, check box, cancel-as-default or title bar, and shows the
 * window. Forms without a caption use the "Prompt_Title" resource, and red buttons use the
 * "WarningBrush" resource. All forms except MessageShowTips end in ShowModal and return its
 * MessageBoxResult; MessageShowTips uses Show and returns the window.
 */
using System.Windows;
using System.Windows.Media;
using SyreBex.Common.Enum;

namespace SyreBex.Controls
{
    /// <summary>
    /// 消息框的各种形式。owner 为所有者窗口或其中的控件；btnCloseVisibility 为标题栏关闭按钮，
    /// checkVisibility 为“不再提醒”复选框（勾选写入 ShareData.isChooseNotRemind）。都模态显示并返回用户的选择，
    /// MessageShowTips 除外
    /// </summary>
    public static class MessageBoxHelper
    {
        #region 错误 / 普通 / 无图标

        /// <summary>
        /// 错误提示：只有确定按钮，btnCancelContent 不为空时再加取消按钮
        /// </summary>
        public static MessageBoxResult MessageError(DependencyObject owner, string text, string btnOKContent, string btnCancelContent = "",
            Visibility btnCloseVisibility = Visibility.Collapsed, Visibility checkVisibility = Visibility.Collapsed, bool topmost = false)
        {
            // The caption is PromptTitle, and ShowMessage picks OK or OKCancel from
            // btnCancelContent, so with the default "" only OK is shown. This overload and
            // ShowWithCheckBox are the only public forms that pass topmost through.
            return ShowMessage(owner, text, PromptTitle, MessageBoxImage.Error, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, topmost);
        }

        /// <summary>
        /// 带标题的错误提示
        /// </summary>
        public static MessageBoxResult MessageError(DependencyObject owner, string text, string caption, string btnOKContent, string btnCancelContent)
        {
            // Same as the first MessageError, but with the caller's caption, no close button, no
            // check box and never topmost.
            return ShowMessage(owner, text, caption, MessageBoxImage.Error, btnOKContent, btnCancelContent, Visibility.Collapsed, Visibility.Collapsed, false);
        }

        /// <summary>
        /// 一般提示（信息图标）
        /// </summary>
        public static MessageBoxResult MessageNormal(DependencyObject owner, string text, string btnOKContent, string btnCancelContent = "",
            Visibility btnCloseVisibility = Visibility.Collapsed)
        {
            // Information icon, check box hidden and topmost false; otherwise the same as
            // MessageError.
            return ShowMessage(owner, text, PromptTitle, MessageBoxImage.Information, btnOKContent, btnCancelContent, btnCloseVisibility, Visibility.Collapsed, false);
        }

        /// <summary>
        /// 无图标提示
        /// </summary>
        public static MessageBoxResult MessageNone(DependencyObject owner, string text, string btnOKContent, string btnCancelContent = "",
            Visibility btnCloseVisibility = Visibility.Collapsed)
        {
            // No icon; otherwise the same as MessageNormal.
            return ShowMessage(owner, text, PromptTitle, MessageBoxImage.None, btnOKContent, btnCancelContent, btnCloseVisibility, Visibility.Collapsed, false);
        }

        /// <summary>
        /// 警告（确定/取消），确定按钮用 okButtonColor 着色
        /// </summary>
        public static MessageBoxResult MessageWarning(DependencyObject owner, string text, string caption, string btnOKContent, string btnCancelContent, Brush okButtonColor)
        {
            // Always OKCancel with a Warning icon; the colour is applied after Init and before
            // showing, and the window is never topmost.
            MessageBoxWindow window = new MessageBoxWindow();
            window.Init(owner, text, caption, MessageBoxImage.Warning, MessageBoxButton.OKCancel, btnOKContent, btnCancelContent, Visibility.Collapsed, Visibility.Collapsed, MessageBoxStyle.Default);
            window.SetOkButtonColor(okButtonColor);
            return window.ShowModal(false);
        }

        #endregion

        #region 确定 / 取消

        /// <summary>
        /// 确定/取消
        /// </summary>
        public static MessageBoxResult MessageOKCancel(DependencyObject owner, string text, string btnOKContent, string btnCancelContent,
            Visibility btnCloseVisibility = Visibility.Collapsed, Visibility checkVisibility = Visibility.Collapsed, MessageBoxStyle mbs = MessageBoxStyle.Default)
        {
            // Adds PromptTitle as the caption and forwards to the captioned overload, with no
            // button-visibility overrides.
            return MessageOKCancel(owner, text, PromptTitle, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, mbs);
        }

        /// <summary>
        /// 带标题的确定/取消；okBtnVisibility、cancelBtnVisibility 给出时覆盖按钮的可见性
        /// </summary>
        public static MessageBoxResult MessageOKCancel(DependencyObject owner, string text, string caption, string btnOKContent, string btnCancelContent,
            Visibility btnCloseVisibility = Visibility.Collapsed, Visibility checkVisibility = Visibility.Collapsed, MessageBoxStyle mbs = MessageBoxStyle.Default,
            Visibility? okBtnVisibility = null, Visibility? cancelBtnVisibility = null)
        {
            // Passes null as okButtonColor, so this form differs from the red one only in that
            // argument.
            return OKCancel(owner, text, caption, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, mbs, okBtnVisibility, cancelBtnVisibility, null);
        }

        /// <summary>
        /// 确定/取消，确定按钮为红色（删除、退出等）
        /// </summary>
        public static MessageBoxResult MessageOKCancelRedButton(DependencyObject owner, string text, string btnOKContent, string btnCancelContent)
        {
            // Uses PromptTitle and the defaults of the captioned overload.
            return MessageOKCancelRedButton(owner, text, PromptTitle, btnOKContent, btnCancelContent);
        }

        /// <summary>
        /// 带标题的确定/取消，确定按钮为红色；okBtnVisibility、cancelBtnVisibility 给出时覆盖按钮的可见性
        /// </summary>
        public static MessageBoxResult MessageOKCancelRedButton(DependencyObject owner, string text, string caption, string btnOKContent, string btnCancelContent,
            Visibility btnCloseVisibility = Visibility.Collapsed, Visibility checkVisibility = Visibility.Collapsed, MessageBoxStyle mbs = MessageBoxStyle.Default,
            Visibility? okBtnVisibility = null, Visibility? cancelBtnVisibility = null)
        {
            // RedBrush is looked up on each call; if "WarningBrush" is missing or is not a Brush,
            // null is passed, just as in the plain form.
            return OKCancel(owner, text, caption, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, mbs, okBtnVisibility, cancelBtnVisibility, RedBrush);
        }

        /// <summary>
        /// 红色确定按钮的确定/取消，带复选框（见 MessageBoxWindow.Show）
        /// </summary>
        public static MessageBoxResult MessageOKCancelSpButton(DependencyObject owner, string text, string caption, string btnOKContent, string btnCancelContent,
            Visibility btnCloseVisibility, Visibility checkVisibility, MessageBoxStyle mbs, bool isCancelDefault, bool showCheckBox, string checkContent)
        {
            MessageBoxWindow window = new MessageBoxWindow();
            // Uses MessageBoxImage.None despite the red button; the check box and cancel-default
            // extras follow.
            window.Init(owner, text, caption, MessageBoxImage.None, MessageBoxButton.OKCancel, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, mbs);
            window.SetOkButtonColor(RedBrush);
            // The first argument is true only when checkVisibility is Visible, so checkVisibility
            // drives both Init and SetCheckBox.
            window.SetCheckBox(checkVisibility == Visibility.Visible, showCheckBox, checkContent);
            window.SetCancelDefault(isCancelDefault);
            return window.ShowModal(false);
        }

        #endregion

        #region 其他形式

        /// <summary>
        /// 非模态的提示，返回窗口（DataContext 为其视图模型）。唯一的按钮以 Cancel 关闭它，调用方据此可再次提示
        /// </summary>
        public static MessageBoxWindow MessageShowTips(DependencyObject owner, string text, string caption, string btnContent, Visibility btnCloseVisibility)
        {
            MessageBoxWindow window = new MessageBoxWindow();
            // The OK text is empty and the only label goes to Cancel; OKCancel is still used so
            // that the Cancel button exists.
            window.Init(owner, text, caption, MessageBoxImage.None, MessageBoxButton.OKCancel, string.Empty, btnContent, btnCloseVisibility, Visibility.Collapsed, MessageBoxStyle.Default);
            // Hides OK; null leaves Cancel as Init set it.
            window.SetButtonVisibility(Visibility.Collapsed, null);
            // Show returns at once, so the caller gets the window while it is still open and must
            // follow its closing itself.
            window.Show();
            return window;
        }

        /// <summary>
        /// 指定按钮组合与图标
        /// </summary>
        public static MessageBoxResult Show(DependencyObject owner, string text, string caption, MessageBoxButton button, MessageBoxImage image,
            string btnOKContent, string btnCancelContent, Visibility btnCloseVisibility = Visibility.Collapsed, Visibility checkVisibility = Visibility.Collapsed)
        {
            MessageBoxWindow window = new MessageBoxWindow();
            window.Init(owner, text, caption, image, button, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, MessageBoxStyle.Default);
            // The style is always Default and topmost is false; no extras are applied.
            return window.ShowModal(false);
        }

        /// <summary>
        /// 带复选框的消息框（见 MessageBoxWindow.Show）；titleBarVisibility 为标题行，isRedOkButton 时确定按钮为红色
        /// </summary>
        public static MessageBoxResult ShowWithCheckBox(DependencyObject owner, string text, string caption, MessageBoxButton button, MessageBoxImage image,
            string btnOKContent, string btnCancelContent, Visibility btnCloseVisibility, Visibility checkVisibility, bool topmost, MessageBoxStyle mbs,
            bool isCancelDefault, bool showCheckBox, string checkContent, Visibility titleBarVisibility, bool isRedOkButton)
        {
            MessageBoxWindow window = new MessageBoxWindow();
            // Unlike Show, the caller chooses the style (mbs) and topmost here.
            window.Init(owner, text, caption, image, button, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, mbs);
            // The title bar is set before the colour, check box and default button; every extra is
            // applied before ShowModal.
            window.SetTitleBarVisibility(titleBarVisibility);
            if (isRedOkButton)
            {
                window.SetOkButtonColor(RedBrush);
            }
            window.SetCheckBox(checkVisibility == Visibility.Visible, showCheckBox, checkContent);
            window.SetCancelDefault(isCancelDefault);
            return window.ShowModal(topmost);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 未给标题的形式所用的标题“提示”
        /// </summary>
        private static string PromptTitle
        {
            // Null when there is no current Application, when the resource is missing or when it
            // is not a string.
            get { return Application.Current?.TryFindResource("Prompt_Title") as string; }
        }

        /// <summary>
        /// 红色按钮
        /// </summary>
        private static Brush RedBrush
        {
            // Null in the same cases as PromptTitle, and that null then reaches SetOkButtonColor.
            get { return Application.Current?.TryFindResource("WarningBrush") as Brush; }
        }

        /// <summary>
        /// 确定，btnCancelContent 不为空时确定/取消
        /// </summary>
        private static MessageBoxResult ShowMessage(DependencyObject owner, string text, string caption, MessageBoxImage image, string btnOKContent, string btnCancelContent,
            Visibility btnCloseVisibility, Visibility checkVisibility, bool topmost)
        {
            // Example: btnCancelContent "" or null gives OK only; "Cancel" gives OKCancel with
            // that text on the second button.
            MessageBoxButton button = string.IsNullOrEmpty(btnCancelContent) ? MessageBoxButton.OK : MessageBoxButton.OKCancel;
            MessageBoxWindow window = new MessageBoxWindow();
            window.Init(owner, text, caption, image, button, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, MessageBoxStyle.Default);
            return window.ShowModal(topmost);
        }

        /// <summary>
        /// Shared tail of both captioned OK/Cancel forms: Init with no icon and OKCancel, then the
        /// optional visibility overrides, then the OK colour, then the modal show.
        /// </summary>
        private static MessageBoxResult OKCancel(DependencyObject owner, string text, string caption, string btnOKContent, string btnCancelContent,
            Visibility btnCloseVisibility, Visibility checkVisibility, MessageBoxStyle mbs, Visibility? okBtnVisibility, Visibility? cancelBtnVisibility, Brush okButtonColor)
        {
            MessageBoxWindow window = new MessageBoxWindow();
            window.Init(owner, text, caption, MessageBoxImage.None, MessageBoxButton.OKCancel, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, mbs);
            window.SetButtonVisibility(okBtnVisibility, cancelBtnVisibility);
            window.SetOkButtonColor(okButtonColor);
            return window.ShowModal(false);
        }

        #endregion
    }
}
