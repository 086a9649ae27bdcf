/*
 * Hosts a restart-database view model, built with false, as its data context, and exposes that
 * model's close result to the code that opened the window.
 */
using SyreBex.Common;
using SyreBex.Controls;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// RestartDatabaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RestartDatabaseWindow : CommonWindow
    {
        private RestartDatabaseViewModel _viewModel;

        public RestartDatabaseWindow()
        {
            InitializeComponent();
            _viewModel = new RestartDatabaseViewModel(false);
            DataContext = _viewModel;
        }

        /// <summary>
        /// 关闭窗口返回的结果
        /// </summary>
        public bool CloseResult => _viewModel.CloseResut;
    }
}
