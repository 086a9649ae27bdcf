/*
 * Hosts the batch gallery download view. The view model becomes the data context before
 * InitializeComponent, so bindings resolve against it from the start, and its close action closes
 * this window.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// LotsGalleryDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LotsGalleryDownloadWindow : CommonWindow
    {
        private LotsGalleryDownloadWindowViewModel _viewModel;
        public LotsGalleryDownloadWindow()
        {
            this._viewModel = new LotsGalleryDownloadWindowViewModel();
            this.DataContext = _viewModel;
            this._viewModel.CloseWindowAction += CloseWindow;
            this.InitializeComponent();
        }

        private void _viewModel_CreateErrorAction(string errorMessage)
        {
            PopupDialogHelper.MessageError(this, errorMessage);
        }

        private void CloseWindow()
        {
            this.Close();
        }
    }
}
