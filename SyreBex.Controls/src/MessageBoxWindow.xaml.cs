/*
 * Shows a modal message box whose state lives in a view model created by name and reached through
 * dynamic. Callers run Init first, which builds the view model, hooks its CloseWindowAction to
 * Close, sets DataContext and the owner. Optional setters then change the model's buttons, colour,
 * title bar and check box. ShowModal finally blocks in ShowDialog and reads the view model's
 * Result. Every setter dereferences _viewModel, so each one needs Init to have run first.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SyreBex.Common.Enum;

namespace SyreBex.Controls
{
    /// <summary>
    /// 消息框。视图模型为 SyreBex.ViewModel.MessageBoxWindowViewModel（013）：按钮设置 Result 后经 CloseWindowAction 关闭窗口，
    /// 由标题栏或 Esc 以外的方式关闭时由其 Close() 补上默认结果
    /// </summary>
    public partial class MessageBoxWindow : CommonWindow
    {
        /// <summary>
        /// Holds the view model built in Init and stays null until then, which is why
        /// GetNormalCheckBoxValue and OnClosing check for null.
        /// </summary>
        private dynamic _viewModel;

        public MessageBoxWindow()
        {
            InitializeComponent();
        }

        #region 公开方法

        /// <summary>
        /// 模态显示消息框，返回用户的选择
        /// </summary>
        /// <param name="owner">所有者窗口或其中的控件</param>
        /// <param name="message">内容</param>
        /// <param name="caption">标题</param>
        /// <param name="image">图标</param>
        /// <param name="button">按钮组合</param>
        /// <param name="btnOKContent">确定按钮文字</param>
        /// <param name="btnCancelContent">取消按钮文字</param>
        /// <param name="btnCloseVisibility">标题栏关闭按钮</param>
        /// <param name="checkVisibility">“不再提醒”复选框（写入 ShareData.isChooseNotRemind）</param>
        /// <param name="topmost">置顶</param>
        /// <param name="mbs">NoClose 时不显示关闭按钮</param>
        /// <param name="isCancelDefault">回车键对应取消按钮</param>
        /// <param name="showCheckBox">“不再提醒”复选框隐藏时显示普通复选框（GetNormalCheckBoxValue 取值）</param>
        /// <param name="checkContent">复选框文字，null 时为“不再提示”</param>
        public MessageBoxResult Show(DependencyObject owner, string message, string caption, MessageBoxImage image, MessageBoxButton button,
            string btnOKContent, string btnCancelContent, Visibility btnCloseVisibility, Visibility checkVisibility, bool topmost,
            MessageBoxStyle mbs, bool isCancelDefault, bool showCheckBox, string checkContent)
        {
            // Init already sets up the check box without the plain kind; the SetCheckBox call
            // below replaces that binding with the one these arguments ask for.
            Init(owner, message, caption, image, button, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, mbs);
            SetCancelDefault(isCancelDefault);
            SetCheckBox(checkVisibility == Visibility.Visible, showCheckBox, checkContent);
            return ShowModal(topmost);
        }

        /// <summary>
        /// 模态显示警告消息框，确定按钮用 okButtonColor 着色
        /// </summary>
        public MessageBoxResult ShowWrining(DependencyObject owner, string message, string caption, MessageBoxImage image, MessageBoxButton button,
            string btnOKContent, Brush okButtonColor, string btnCancelContent, Visibility btnCloseVisibility, Visibility checkVisibility, bool topmost)
        {
            // Always uses the Default style, so the title bar close button follows
            // btnCloseVisibility as given.
            Init(owner, message, caption, image, button, btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility, MessageBoxStyle.Default);
            SetOkButtonColor(okButtonColor);
            // Passing false for showNormal means only the "do not remind" box can appear in a
            // warning box.
            SetCheckBox(checkVisibility == Visibility.Visible, false, null);
            return ShowModal(topmost);
        }

        /// <summary>
        /// 普通复选框是否勾选
        /// </summary>
        public bool GetNormalCheckBoxValue()
        {
            // Before Init there is no view model, so the answer is false instead of a run-time
            // binding failure.
            return _viewModel != null && (bool)_viewModel.IsNormalChecked;
        }

        #endregion

        #region 供 MessageBoxHelper 使用

        /// <summary>
        /// 创建视图模型并设置所有者
        /// </summary>
        internal void Init(DependencyObject owner, string message, string caption, MessageBoxImage image, MessageBoxButton button,
            string btnOKContent, string btnCancelContent, Visibility btnCloseVisibility, Visibility checkVisibility, MessageBoxStyle mbs)
        {
            // NoClose overrides the caller; for example btnCloseVisibility Visible with NoClose
            // still ends up Collapsed.
            if (mbs == MessageBoxStyle.NoClose)
            {
                btnCloseVisibility = Visibility.Collapsed;
            }
            // A null caption becomes an empty string, and the other arguments are passed
            // positionally to the view model's constructor, so their order must match it.
            _viewModel = ViewModelFactory.Create("MessageBoxWindowViewModel", caption ?? string.Empty, message, image, button,
                btnOKContent, btnCancelContent, btnCloseVisibility, checkVisibility);
            // When the view model raises CloseWindowAction the window closes, which runs OnClosing
            // and so calls the view model's Close.
            _viewModel.CloseWindowAction += new Action(Close);
            DataContext = _viewModel;
            SetOwner(owner);
            // First check box setup from checkVisibility alone; Show and ShowWrining call
            // SetCheckBox again afterwards, and the later call wins.
            SetCheckBox(checkVisibility == Visibility.Visible, false, null);
        }

        /// <summary>
        /// 按显示的按钮覆盖确定/取消按钮的可见性（null 不改）
        /// </summary>
        internal void SetButtonVisibility(Visibility? okBtnVisibility, Visibility? cancelBtnVisibility)
        {
            // Each side changes only when a value is given, so passing null for one keeps its
            // current visibility.
            if (okBtnVisibility.HasValue)
            {
                _viewModel.Model.OkVisibility = okBtnVisibility.Value;
            }
            if (cancelBtnVisibility.HasValue)
            {
                _viewModel.Model.CancelVisibility = cancelBtnVisibility.Value;
            }
        }

        internal void SetOkButtonColor(Brush okButtonColor)
        {
            if (okButtonColor != null)
            {
                _viewModel.Model.OkButtonColor = okButtonColor;
            }
        }

        /// <summary>
        /// 回车键对应取消按钮
        /// </summary>
        internal void SetCancelDefault(bool isCancelDefault)
        {
            _viewModel.Model.IsCancelDefault = isCancelDefault;
        }

        internal void SetTitleBarVisibility(Visibility visibility)
        {
            _viewModel.Model.ShowTitleBar = visibility;
        }

        /// <summary>
        /// 复选框：remind 时绑定“不再提醒”（CloseRemindLater），否则 showNormal 时绑定普通勾选（IsNormalChecked）
        /// </summary>
        internal void SetCheckBox(bool remind, bool showNormal, string checkContent)
        {
            // Visible when either kind is wanted; with remind and showNormal both false it is
            // hidden, yet it still gets a binding below.
            chkBox.Visibility = remind || showNormal ? Visibility.Visible : Visibility.Collapsed;
            // TryFindResource returns null instead of throwing when the key is missing, which
            // leaves the box without text.
            chkBox.Content = checkContent ?? TryFindResource("Prompt_NoLonger");
            // TwoWay writes the user's tick back to the view model. remind takes precedence, so
            // with both flags true the box drives CloseRemindLater and IsNormalChecked keeps its
            // value.
            chkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(remind ? "CloseRemindLater" : "IsNormalChecked") { Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// 模态显示并返回结果
        /// </summary>
        internal MessageBoxResult ShowModal(bool topmost)
        {
            // Set before ShowDialog, which blocks until the window closes; Result is read only
            // after that, so it reflects how the window was closed.
            Topmost = topmost;
            ShowDialog();
            return (MessageBoxResult)_viewModel.Result;
        }

        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // OnClosing runs however the window is closed, so the view model's Close is called
            // each time; the null check covers a window closed before Init.
            _viewModel?.Close();
        }

        /// <summary>
        /// Lets the user drag the window by its title bar; DragMove requires the left button to be
        /// down, which this handler guarantees.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
