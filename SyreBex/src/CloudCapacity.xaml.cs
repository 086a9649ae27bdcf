/*
 * Shows the cloud space panel and refreshes its capacity figures from the main window's view
 * model. The constructor shares the main window index view model's CapacityUsageModel with the
 * cloud control, switches it to the loading state and registers the window with AppManager. On
 * Loaded, a space query is awaited, the cloud data is re-initialized and loading ends;
 * LoadingCapacityCompleted ends loading through the dispatcher when called from elsewhere.
 * Application.Current.MainWindow must have a MainWindowViewModel as its DataContext.
 */
using System.Windows;
using System.Windows.Input;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service.Static;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// CloudCapacity.xaml 的交互逻辑
    /// </summary>
    public partial class CloudCapacity : Window, IPanCapacity
    {
        private CloudSpaceViewModel viewModel { get; set; }

        public CloudCapacity()
        {
            InitializeComponent();
            viewModel = new CloudSpaceViewModel();
            viewModel.CloseWindowAction += _viewModel_CloseWindowAction;
            DataContext = viewModel;
            MainWindowViewModel mainWindowViewModel = (Application.Current.MainWindow.DataContext as MainWindowViewModel);
            mainWindowViewModel.MainWindowIndexControlViewModel.ChangeGradientStopColorAction += cloud.ChangeGradientStopColor;
            mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel.Visibility = Visibility.Collapsed;
            // Hiding the usage and full-status views and showing the loader puts the shared model
            // into its loading state until LoadingCapacityCompleted runs.
            mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel.ShowLoading = Visibility.Visible;
            mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel.FullStatus = Visibility.Collapsed; 
            cloud.DataContext = mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel;
            this.titleBar.MouseDown += TitleBar_MouseDown;
            this.Loaded += CloudCapacity_Load;
            // A forced space query (DataTimingCheck.QuerySpace) ends this window's loading state.
            AppManager.Instance.PanCapacity = this;
        }

        public void LoadingCapacityCompleted()
        {
            Dispatcher.Invoke(() => cloud.LoadingCapacityCompleted());
        }

        /// <summary>
        /// Opens the per-kind space management over the owner (the main window).
        /// </summary>
        private void SpaceManagement_Click(object sender, RoutedEventArgs e)
        {
            // Owner is read before Close so the recycle-bin popup can still be opened on it; if
            // the owner is not an IPopupOperate, nothing opens.
            IPopupOperate popupOperate = Owner as IPopupOperate;
            Close();
            popupOperate?.CreatePopup(PopupType.PopupEnum.OpenRecycleBin);
        }

        private async void CloudCapacity_Load(object sender, RoutedEventArgs e)
        {
            await DataTimingCheck.QuerySpaceAsync();
            MainWindowViewModel _mainWindowViewModel = Application.Current.MainWindow.DataContext as MainWindowViewModel;
            _mainWindowViewModel.MainWindowIndexControlViewModel.ReInitCloudData(false);
            cloud.LoadingCapacityCompleted();
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void _viewModel_CloseWindowAction()
        {
            this.Close();
        }
    }
}
