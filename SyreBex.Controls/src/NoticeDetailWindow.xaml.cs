/*
 * Shows a notice's details, bound to a view model created by name in the constructor. The Goto
 * button's command is read from the view model only on Loaded, and the close button just closes
 * the window.
 */
using System.Windows;

namespace SyreBex.Controls
{
    /// <summary>
    /// 公告详情。视图模型为 SyreBex.ViewModel.NoticeDetailViewModel（013）
    /// </summary>
    public partial class NoticeDetailWindow : CommonWindow
    {
        private readonly dynamic _viewModel;

        public NoticeDetailWindow()
        {
            InitializeComponent();
            _viewModel = ViewModelFactory.Create("NoticeDetailViewModel");
            DataContext = _viewModel;
        }

        /// <summary>
        /// 调用方在构造之后才给出 GotoCommand
        /// </summary>
        private void NoticeDetailWindow_Loaded(object sender, RoutedEventArgs e)
        {
            btnGoto.Command = _viewModel.GotoCommand;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
