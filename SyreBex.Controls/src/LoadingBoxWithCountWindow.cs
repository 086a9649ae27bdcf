/*
 * Extends the wait window with a counter. The view model is created by name with the total and
 * kept for later updates, and each SetRemainingCount call advances it by one.
 */
namespace SyreBex.Controls
{
    /// <summary>
    /// 带计数的等待框：“当前第几项/总数”，视图模型为 SyreBex.ViewModel.LoadingBoxWindowViewModel（013）
    /// </summary>
    public class LoadingBoxWithCountWindow : LoadingBoxWindow
    {
        private readonly dynamic _viewModel;

        /// <param name="count">总数</param>
        /// <param name="title">标题</param>
        public LoadingBoxWithCountWindow(int count, string title)
        {
            Title = title;
            _viewModel = ViewModelFactory.Create("LoadingBoxWindowViewModel", count);
            DataContext = _viewModel;
            // txtCount comes from the base window's XAML, which the base constructor has already
            // loaded before this body runs.
            txtCount.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 开始处理下一项：计数加一，不超过总数
        /// </summary>
        public void SetRemainingCount()
        {
            if (_viewModel.RemainingCount < _viewModel.TotalCount)
            {
                _viewModel.RemainingCount = _viewModel.RemainingCount + 1;
            }
        }
    }
}
