/*
 * A small modal notice that keeps a static list of open instances, so one messenger message can
 * close the most recently shown one. The static constructor registers that handler once for the
 * type. ShowModal adds the window before blocking, and OnClosing removes it, so the list tracks
 * the dialogs currently shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SyreBex.Common.Mvvm;

namespace SyreBex.Controls
{
    /// <summary>
    /// 轻量提示框（图标、内容、一个按钮）。视图模型为 SyreBex.ViewModel.PopupDialogWindowViewModel（013），
    /// 它以 Messenger 消息 "PopupDialogWindowCloseCommand" 请求关闭，由最后打开的提示框响应
    /// </summary>
    public partial class PopupDialogWindow : CommonWindow
    {
        /// <summary>
        /// Ordered by show time and shared by all instances; nested dialogs stack up here, and the
        /// last entry is the one CloseLast closes.
        /// </summary>
        private static readonly List<PopupDialogWindow> _openWindows = new List<PopupDialogWindow>();

        private readonly dynamic _viewModel;

        static PopupDialogWindow()
        {
            Messenger.Instance().Register("PopupDialogWindowCloseCommand", CloseLast);
        }

        /// <param name="owner">所有者窗口或其中的控件</param>
        /// <param name="message">内容</param>
        /// <param name="image">Hand/Exclamation 为警告图标，Asterisk 为成功图标</param>
        /// <param name="btnContent">按钮文字，null 时为“确定”</param>
        public PopupDialogWindow(DependencyObject owner, string message, MessageBoxImage image, string btnContent)
        {
            InitializeComponent();
            _viewModel = ViewModelFactory.Create("PopupDialogWindowViewModel", string.Empty, message, image, MessageBoxButton.OK);
            DataContext = _viewModel;
            btnOk.Content = btnContent ?? TryFindResource("Button_Confirm");
            SetOwner(owner);
        }

        /// <summary>
        /// 模态显示，返回结果
        /// </summary>
        public MessageBoxResult ShowModal()
        {
            // Added before ShowDialog because ShowDialog does not return until the window has
            // closed.
            _openWindows.Add(this);
            ShowDialog();
            return (MessageBoxResult)_viewModel.Result;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Removing here covers every way the window closes, so a later close message skips a
            // window that is going away.
            _openWindows.Remove(this);
            _viewModel.Close();
        }

        private static void CloseLast()
        {
            // With no dialog open the message is ignored; with two open, only the later one closes
            // and the earlier one stays up.
            if (_openWindows.Count > 0)
            {
                _openWindows[_openWindows.Count - 1].Close();
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
